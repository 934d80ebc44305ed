/*
 * Provides a property-grid drop-down editor for choosing a node. The form receives both the object
 * being edited and its current choice, and the editor returns the node selected when the drop-down
 * closes.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace PetriNetBase
{
    public class ReferenceNodeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            IWindowsFormsEditorService editorService = provider.GetService(
                typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            // Returns the value unchanged when no drop-down service is available.
            if (editorService == null)
                return value;

            ReferenceNodeEditorForm customUI = new ReferenceNodeEditorForm();
            // The form is told which node owns the property being edited.
            customUI.Instance = (Node)context.Instance;
            if (value != null)
                customUI.EditorValue = (Node)value;
            else
                customUI.EditorValue = null;
            customUI._wfes = editorService;
            editorService.DropDownControl(customUI);

            value = customUI.EditorValue;

            return value;
        }
    }
}

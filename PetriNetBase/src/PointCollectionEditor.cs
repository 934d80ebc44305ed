/*
 * Provides a property-grid drop-down editor for a list of points. It shows an editing form inside
 * the grid's drop-down and returns whatever list the form holds when the drop-down closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;

namespace PetriNetBase
{
    public class PointCollectionEditor : UITypeEditor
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

            // Without the Windows Forms editor service no drop-down can be shown, so the value is
            // returned unchanged.
            if (editorService == null)
                return value;

            PointCollectionEditorForm customUI = new PointCollectionEditorForm();
            if (value != null)
                customUI.EditorValue = (List<Point>)value;

            // The form receives the service so it can close the drop-down itself; DropDownControl
            // blocks until then.
            customUI._wfes = editorService;
            editorService.DropDownControl(customUI);

            value = customUI.EditorValue;

            return value;
        }
    }

}

/*
 * Edits a CapacityInt in the property grid through a modal dialog, where a checkbox chooses
 * unlimited and a numeric box holds the limit. On OK a new CapacityInt is built from the two
 * controls. Cancel, or a missing editor service, returns the old value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PetriNetBase
{
    /// <summary>
    /// Property-grid dialog for the capacity of a place: unlimited or a number.
    /// </summary>
    public class CapacityEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider.GetService(
                typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null)
                return value;

            // A null value, or one that is not a CapacityInt, starts as a new capacity, which is
            // unlimited.
            CapacityInt capacity = value as CapacityInt ?? new CapacityInt();
            CheckBox cbUnlimited = new CheckBox { Text = "Unlimited", Checked = capacity.IsUnlimited };
            // An unlimited capacity shows 1 as the starting limit. Math.Max keeps a negative
            // stored value inside the box's minimum of 0, since an out-of-range Value would throw.
            NumericUpDown nudValue = new NumericUpDown
            {
                Minimum = 0,
                Maximum = int.MaxValue,
                Value = capacity.IsUnlimited ? 1 : Math.Max(0, capacity.Value),
                Enabled = !capacity.IsUnlimited
            };
            cbUnlimited.CheckedChanged += (s, e) => nudValue.Enabled = !cbUnlimited.Checked;
            using (Form form = EditorDialog.Create("Capacity", cbUnlimited, nudValue))
            {
                if (editorService.ShowDialog(form) != DialogResult.OK)
                    return value;
            }
            // A fresh CapacityInt is unlimited, so leaving Value unset keeps it unlimited; only
            // setting Value limits it.
            CapacityInt result = new CapacityInt();
            if (!cbUnlimited.Checked)
                result.Value = (int)nudValue.Value;
            return result;
        }
    }
}

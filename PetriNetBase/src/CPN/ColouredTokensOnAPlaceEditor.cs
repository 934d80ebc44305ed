/*
 * Edits a coloured place's marking in a modal text dialog, with a hint that shows the place's
 * colour set. When the dialog closes with OK, the text is returned as it stands for a string
 * property; otherwise it is parsed against the place's colour set into a token multiset.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using PetriNetBase.CPN.Binding;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// Property-grid dialog for the marking of a coloured place, written as text
    /// (e.g. "2`[1,2]++1`[3,4]" or "all"). Gives back the text, or the parsed multiset for
    /// InitialTokens.
    /// </summary>
    public class ColouredTokensOnAPlaceEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider.GetService(
                typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            ColouredPlace place = context == null ? null : context.Instance as ColouredPlace;
            // When there is no editor service, or the instance is not a single ColouredPlace, the
            // value is handed back without opening a dialog.
            if (editorService == null || place == null)
                return value;

            MultiSet<ColouredDescartesToken> tokens = value as MultiSet<ColouredDescartesToken>;
            // The value may already be a multiset, which is formatted back to text, or a string,
            // which is shown as it is.
            TextBox tbTokens = new TextBox
            {
                Width = 320,
                Text = tokens != null ? Parser.TokensToString(tokens) : value as string
            };
            Label lbHint = new Label
            {
                AutoSize = true,
                Text = "Colour set: " + (place.TokenType == null ? "unknown" : place.TokenType.LongName) + Environment.NewLine
                    + "Example: 2`[1,2]++1`[3,4]  or  all"
            };
            using (Form form = EditorDialog.Create("Initial tokens of " + place.Name, lbHint, tbTokens))
            {
                // Cancel or closing the dialog keeps the old value.
                if (editorService.ShowDialog(form) != DialogResult.OK)
                    return value;
            }
            // Raw text is returned only when the value was not a multiset and the property itself
            // is typed as string.
            if (tokens == null && context.PropertyDescriptor.PropertyType == typeof(string))
                return tbTokens.Text;
            return Parser.ParseInitialTokens(place.TokenType, tbTokens.Text);
        }
    }
}

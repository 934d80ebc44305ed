/*
 * Holds a function template together with where the selection should land, relative to the
 * insertion point, after the template is inserted into a text box.
 */
using MDDAnalysisComponent;
using PDN.Analysis.Common;
using PetriNetBase;
using PetriNetBase.Reward;
using StochasticAnalysisComponent.Windows;
using System.Windows.Forms;

namespace StochasticAnalysisComponent.Controls
{
    class FunctionInfo
    {
        public string FunctionText { get; set; }
        public int SelectionOffset { get; set; }
        public int SelectionLength { get; set; }

        public void Insert(TextBox textBox)
        {
            // Saved before Text is replaced; the template goes in at the caret without replacing
            // any selected text. With the caret at 4, offset 3 and length 2, characters 7 and 8
            // end up selected.
            var selStart = textBox.SelectionStart;

            textBox.Text = textBox.Text.Insert(textBox.SelectionStart, this.FunctionText);
            textBox.SelectionStart = selStart + SelectionOffset;
            textBox.SelectionLength = SelectionLength;
            textBox.Focus();
        }
    }
}

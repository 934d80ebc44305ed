/*
 * Backs the property-grid collection editor for the net's variables. A new item gets the first
 * unused name among x1, x2, … and the first colour set. On commit, the edited array is compared
 * with ColouredNetData.Variables, so dropped variables go through RemoveVariable and new ones
 * through AddVariable.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;

namespace PetriNetBase
{
    /// <summary>
    /// Property-grid editor of the net's variables; a new variable takes the first colour set, and
    /// additions go through ColouredNetData, which rejects a repeated name.
    /// </summary>
    public class VariableCollectionEditor : CollectionEditor
    {
        public VariableCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(Variable);
        }

        protected override object CreateInstance(Type itemType)
        {
            ColouredNetData data = ((PetriNet)Context.Instance).ColouredNetData;
            // Without a colour set a new variable has no type to take, so creating one throws.
            if (data.SingleTokenTypes.Count == 0)
                throw new InvalidOperationException("Please declare a colour set first!");
            int n = data.Variables.Count + 1;
            while (data.Variables.Any(v => v.Name == "x" + n))
                n++;
            return new Variable("x" + n, data.SingleTokenTypes[0]);
        }

        protected override object SetItems(object editValue, object[] value)
        {
            ColouredNetData data = ((PetriNet)Context.Instance).ColouredNetData;
            // The snapshot lets RemoveVariable change the list during the loop. Contains here goes
            // through Variable's Equals, not through reference identity as in the colour-set
            // editor.
            foreach (Variable old in data.Variables.ToList())
            {
                if (!value.Contains(old))
                    data.RemoveVariable(old);
            }
            foreach (Variable variable in value)
            {
                if (!data.Variables.Contains(variable))
                    data.AddVariable(variable);
            }
            return data.Variables;
        }
    }
}

/*
 * Backs the property-grid collection editor for the net's single colour sets. New items are
 * ColouredSingleTokenType instances with unused default names. On commit, the edited array is
 * compared by reference with ColouredNetData's list, so dropped sets go through
 * RemoveSingleTokenType and new ones through AddSingleTokenType.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using PetriNetBase.CPN;

namespace PetriNetBase
{
    /// <summary>
    /// Property-grid editor of the net's single colour sets; additions and removals go through
    /// ColouredNetData, so the places and variables of a removed set are cleaned up.
    /// </summary>
    public class ColouredTokenTypesCollectionEditor : CollectionEditor
    {
        public ColouredTokenTypesCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(ColouredSingleTokenType);
        }

        protected override object CreateInstance(Type itemType)
        {
            ColouredNetData data = ((PetriNet)Context.Instance).ColouredNetData;
            // Naming starts at count + 1 and counts up until neither name is taken. For example,
            // with sets C1 and C2, n starts at 3; if C3 already exists, the new set is C4.
            int n = data.SingleTokenTypes.Count + 1;
            while (data.SingleTokenTypes.Any(t => t.ShortName == "C" + n || t.LongName == "Colour set " + n))
                n++;
            return new ColouredSingleTokenType(1, 3) { ShortName = "C" + n, LongName = "Colour set " + n };
        }

        protected override object SetItems(object editValue, object[] value)
        {
            PetriNet net = (PetriNet)Context.Instance;
            ColouredNetData data = net.ColouredNetData;
            // ToList takes a snapshot because RemoveSingleTokenType changes the list being walked.
            foreach (ColouredSingleTokenType old in data.SingleTokenTypes.ToList())
            {
                if (!value.Any(v => ReferenceEquals(v, old)))
                    data.RemoveSingleTokenType(old);
            }
            foreach (ColouredSingleTokenType type in value)
            {
                if (!data.SingleTokenTypes.Any(t => ReferenceEquals(t, type)))
                    data.AddSingleTokenType(type);
            }
            return net.ColouredTokenTypes;
        }
    }
}

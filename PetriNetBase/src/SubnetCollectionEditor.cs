using System;
using System.ComponentModel.Design;

namespace PetriNetBase
{
    /// <summary>
    /// Shows the subnets in the property grid without changing them: a subnet belongs to its
    /// coarse transition and is added or removed with it.
    /// </summary>
    public class SubnetCollectionEditor : CollectionEditor
    {
        public SubnetCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(PetriNet);
        }

        protected override object CreateInstance(Type itemType)
        {
            throw new InvalidOperationException("A subnet is created with its coarse transition.");
        }

        protected override bool CanRemoveInstance(object value)
        {
            return false;
        }

        protected override object SetItems(object editValue, object[] value)
        {
            return editValue;
        }
    }
}

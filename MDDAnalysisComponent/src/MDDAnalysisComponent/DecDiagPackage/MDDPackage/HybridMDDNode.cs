namespace MDDAnalysisComponent.DecDiagPackage.MDDPackage
{
    /// <summary>
    /// Represents the data node of a mdd node that implements a container with <see cref="MDDLevelNodeContainer"/>.
    /// </summary>
    /// <see cref="MDDLevelNodeContainer"/>
    public class HybridMDDNode<ExtraDataType> : MDDNode, IHybridNodeBase
    {
        public ExtraDataType Extra { get; private set; }
        public HybridMDDNode(ExtraDataType extra)
        {
            Extra = extra;
        }

        /// <summary>
        /// Returns a new instance to be used as the data node type of <see cref="MDDLevelNodeContainer"/>.
        /// </summary>
        /// <param name="myContainer">The container that this node will be part of.</param>
        /// <param name="isZeroNode">If the node is zero node.</param>
        /// <param name="extra">Any meta data that should be assigned to the node </param>
        /// <returns></returns>
        public static HybridMDDNode<ExtraDataType> GetInstance(MDDLevelNodeContainer myContainer, bool isZeroNode, ExtraDataType extra)
        {
            HybridMDDNode<ExtraDataType> hnode = new HybridMDDNode<ExtraDataType>(extra);
            // Extra is already set before Init runs.
            hnode.Init(myContainer, isZeroNode, true);
            return hnode;
        }
        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();

            // A null extra adds nothing, so for example a base hash of 10 with extra hash 3 gives
            // (10 + 3) * 7 = 91. Arithmetic wraps on overflow in the default unchecked context.
            hashCode += Extra == null? 0: Extra.GetHashCode();
            hashCode *= 7;
            return hashCode;
        }
        public override bool Equals(object obj)
        {
            HybridMDDNode<ExtraDataType> node = obj as HybridMDDNode<ExtraDataType>;
            // When this node carries data, any non-hybrid object is rejected before the base
            // comparison runs.
            if (node == null && Extra != null)
            {
                return false;
            }
            if (base.Equals(obj))
            {
                // Equality needs both the base comparison and equal extra data; object.Equals
                // treats two null extras as equal, and a non-hybrid object never compares equal
                // here.
                return node != null && object.Equals(Extra, node.Extra);
            }
            else
            {
                return false;
            }
        }

        public bool HasExtra { get { return Extra != null; } }
    }


}

/*
 * A list of complex reward configurations that also carries its owning net; that reference is not
 * serialized.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PetriNetBase.Reward
{
    [System.Serializable]
    public class ComplexRewardConfigurationCollection : List<ComplexRewardConfiguration>
    {
        [System.NonSerialized]
        private PetriNet net;

        [XmlIgnore]
        public PetriNet Net
        {
            get { return net; }
            set { net = value; }
        }
    }
}

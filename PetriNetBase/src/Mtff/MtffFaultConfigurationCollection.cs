/*
 * A list of fault configurations that also carries its owning net. That reference is left out of
 * binary and XML serialization.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PetriNetBase.Mtff
{
    [System.Serializable]
    public class MtffFaultConfigurationCollection : List<MtffFaultConfiguration>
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

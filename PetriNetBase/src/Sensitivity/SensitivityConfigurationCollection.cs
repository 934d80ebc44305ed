/*
 * A list of sensitivity configurations that also carries its owning net; that reference is skipped
 * by binary and XML serialization.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PetriNetBase.Sensitivity
{
    [System.Serializable]
    public class SensitivityConfigurationCollection : List<SensitivityConfiguration>
    {
        [System.NonSerialized]
        private PetriNet petriNet;

        [XmlIgnore]
        public PetriNet PetriNet
        {
            get { return petriNet; }
            set { petriNet = value; }
        }
    }
}

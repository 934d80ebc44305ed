/*
 * A list of net parameters that keeps its owning net outside serialization and can gather every
 * parameter's default value by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PetriNetBase.Sensitivity
{
    [System.Serializable]
    public class SensitivityNetParameterCollection : List<SensitivityNetParameter>
    {
        [System.NonSerialized]
        private PetriNet petriNet;

        [XmlIgnore]
        public PetriNet PetriNet
        {
            get { return petriNet; }
            set { petriNet = value; }
        }

        public Dictionary<string, double> GetDefaultValues()
        {
            // Keys come from Name, so two parameters with the same name make ToDictionary throw.
            return this.ToDictionary(k => k.Name, v => v.DefaultValue);
        }
    }
}

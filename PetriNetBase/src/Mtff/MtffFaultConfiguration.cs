/*
 * Holds a named list of fault modes. Equals looks only at the configuration name, so two instances
 * with different FaultModes lists still compare equal. The hash is the name's own hash code.
 */
using System.Collections.Generic;

namespace PetriNetBase.Mtff
{
    [System.Serializable]
    public class MtffFaultConfiguration
    {

        /// <summary>
        /// Leaves both ConfigurationName and FaultModes null until they are assigned.
        /// </summary>
        public MtffFaultConfiguration()
        {
        }

        public MtffFaultConfiguration(string configurationName)
        {
            ConfigurationName = configurationName;
            FaultModes = new List<MtffFault>();
        }

        public string ConfigurationName { get; set; }

        public List<MtffFault> FaultModes { get; set; }

        /// <summary>
        /// FaultModes is left out on purpose here, so identity rests on the name alone.
        /// </summary>
        protected bool Equals(MtffFaultConfiguration other)
        {
            return string.Equals(ConfigurationName, other.ConfigurationName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((MtffFaultConfiguration)obj);
        }

        public override int GetHashCode()
        {
            return ConfigurationName.GetHashCode();
        }
    }
}

/*
 * A named set of parameter-name-to-value bindings. Values can be built from a dictionary, read
 * back as one with GetValues, or read and written by name through the indexer. Setting a new name
 * through the indexer adds a binding. Equality needs the same name, the same binding count, and
 * for each binding a value in the other configuration within 1e-20. Name is left null by both
 * constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PetriNetBase.Sensitivity
{
    [Serializable()]
    public class SensitivityConfiguration
    {

        public SensitivityConfiguration()
        {
            ParameterValues = new List<SensitivityParameterBinding>();
        }

        public SensitivityConfiguration(Dictionary<string, double> values)
        {
            // Dictionary keys are unique, so each parameter gets exactly one binding, in the
            // dictionary's enumeration order.
            ParameterValues = values.Select(kv => new SensitivityParameterBinding(kv.Key, kv.Value)).ToList();
        }

        public string Name { get; set; }

        public List<SensitivityParameterBinding> ParameterValues { get; set; }

        #region Equality Checks

        private bool Equals(SensitivityConfiguration other)
        {
            if (Name != other.Name)
                return false;
            if (ParameterValues.Count != other.ParameterValues.Count)
                return false;

            // The indexer throws ArgumentException for a name the other side lacks, and
            // SingleOrDefault throws when the other side binds a name twice; both are caught and
            // count as unequal.
            foreach (var binding in ParameterValues)
            {
                double otherValue = 0.0;
                try
                {
                    otherValue = other[binding.ParameterName];
                }
                catch (Exception)
                {
                    return false;
                }
                // For values near 1 the gap between neighbouring doubles is about 2.2e-16, far
                // above 1e-20, so in practice only identical values pass except for tiny
                // magnitudes.
                if (Math.Abs(otherValue - binding.ParameterValue) > 1e-20d)
                    return false;
            }
            return true;
        }

        #endregion

        public Dictionary<string, double> GetValues()
        {
            // ToDictionary throws if two bindings share a name.
            return ParameterValues.ToDictionary(k => k.ParameterName, v => v.ParameterValue);
        }

        #region Object Equality Checks

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SensitivityConfiguration)obj);
        }
        #endregion

        /// <summary>
        /// Looks up by exact, case-sensitive name; the getter throws ArgumentException for an
        /// unknown name.
        /// </summary>
        public double this[string parameterName]
        {
            get
            {
                // SingleOrDefault throws when a name is bound more than once.
                var ret = ParameterValues.SingleOrDefault(p => p.ParameterName == parameterName);
                if (ret == null)
                    throw new ArgumentException("Parameter binding not found", "parameterName");
                return ret.ParameterValue;
            }
            set
            {
                // An unknown name appends a binding, so setting "k" to 2.5 on an empty list leaves
                // one binding k=2.5; a known name is updated in place.
                var ret = ParameterValues.SingleOrDefault(p => p.ParameterName == parameterName);
                if (ret == null)
                {
                    ParameterValues.Add(new SensitivityParameterBinding(parameterName, value));
                }
                else
                {
                    ret.ParameterValue = value;
                }
            }
        }

        
    }
}

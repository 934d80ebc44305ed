/*
 * A mutable pair of a parameter name and its value. It has no equality override, so
 * SensitivityConfiguration compares bindings through their names and values.
 */
using System;

namespace PetriNetBase.Sensitivity
{
    [Serializable()]
    public class SensitivityParameterBinding
    {
        public SensitivityParameterBinding()
        {
        }

        public SensitivityParameterBinding(string name, double value)
        {
            ParameterName = name;
            ParameterValue = value;
        }

        public string ParameterName { get; set; }

        public double ParameterValue { get; set; }
    }
}

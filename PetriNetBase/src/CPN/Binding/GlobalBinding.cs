using System;
using System.Collections.Generic;
using System.Linq;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// A binding of a transition: the token chosen for each (non-constant) value. Two bindings
    /// are equal when they bind the same values to equal tokens.
    /// </summary>
    [Serializable]
    public class GlobalBinding
    {
        private List<ValueTokenPair> pairs = new List<ValueTokenPair>();

        public void AddValueTokenPair(ValueTokenPair pair)
        {
            pairs.Add(pair);
        }

        /// <summary>
        /// The token bound to the value, or null if the binding does not bind it.
        /// </summary>
        public ColouredSingleToken GetBindedToken(SingleValue value)
        {
            ValueTokenPair pair = pairs.Find(p => p.Value == value);
            return pair == null ? null : pair.TokenValue;
        }

        public ValueTokenPair[] GetAllBinding()
        {
            return pairs.ToArray();
        }

        /// <summary>
        /// E.g. "x=1,y=2".
        /// </summary>
        public string VariableValueString
        {
            get { return string.Join(",", pairs.Select(p => p.Value + "=" + p.TokenValue.ValueString)); }
        }

        public override bool Equals(object obj)
        {
            GlobalBinding other = obj as GlobalBinding;
            if (other == null || other.pairs.Count != pairs.Count)
                return false;
            foreach (ValueTokenPair pair in pairs)
            {
                if (!Equals(other.GetBindedToken(pair.Value), pair.TokenValue))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            foreach (ValueTokenPair pair in pairs)
                hash = unchecked(hash + (pair.Value.GetHashCode() ^ pair.TokenValue.GetHashCode()));
            return hash;
        }

        public override string ToString()
        {
            return VariableValueString;
        }
    }
}

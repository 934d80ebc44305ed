using System;
using System.Linq;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// A token of a product colour set: one single token per dimension. Tokens with equal
    /// components are equal (they are the keys of the place multisets).
    /// </summary>
    [Serializable]
    public class ColouredDescartesToken
    {
        private ColouredDescartesTokenType tokenType;
        private ColouredSingleToken[] components;

        public ColouredDescartesToken(ColouredDescartesTokenType tokenType)
        {
            this.tokenType = tokenType;
            this.components = new ColouredSingleToken[tokenType.Dimension];
        }

        public ColouredDescartesTokenType TokenType
        {
            get { return tokenType; }
        }

        public ColouredSingleToken this[int index]
        {
            get { return components[index]; }
            set { components[index] = value; }
        }

        /// <summary>
        /// The token as written in markings, e.g. "[1,2]"; Parser.ParseDescartesToken reads it back.
        /// </summary>
        public string ValueString
        {
            get
            {
                return Binding.Parser.descartesBracketOpening
                    + string.Join(Binding.Parser.descartesSeparator[0].ToString(),
                        components.Select(c => c == null ? "" : c.ValueString))
                    + Binding.Parser.descartesBracketClosing;
            }
        }

        public override bool Equals(object obj)
        {
            ColouredDescartesToken t = obj as ColouredDescartesToken;
            if (t == null || t.components.Length != components.Length)
                return false;
            for (int i = 0; i < components.Length; i++)
            {
                if (!Equals(components[i], t.components[i]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (ColouredSingleToken c in components)
                hash = unchecked(hash * 31 + (c == null ? 0 : c.GetHashCode()));
            return hash;
        }

        public override string ToString()
        {
            return ValueString;
        }
    }
}

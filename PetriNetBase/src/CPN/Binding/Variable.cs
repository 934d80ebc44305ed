using System;
using System.Linq;
using System.Xml;
using PetriNetBase.PNException;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// Represents a variable in CP-nets. It is defined when declaring a new CP net
    /// and contains its type. It stores the token it's bound to at the moment.
    /// Attention!! One need to reset the binding plausibly.
    /// </summary>
    [Serializable]
    public class Variable : SingleValue, IPNMLWriteable
    {
        private string name;

        /// <summary>
        /// Gets the name of the variable.
        /// </summary>
        /// <value>
        /// The name of the variable.
        /// </value>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// The type of this variable (e.g. for a variable "x" declared as "var x:Int",
        /// the type is "Int").
        /// </summary>
        private ColouredSingleTokenType type;
        private ColouredSingleToken currentValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Variable"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        public Variable (string name, ColouredSingleTokenType type)
        {
            this.name = name;
            this.type = type;
        }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        public override ColouredSingleToken Token
        {
            get
            {
                return currentValue;
            }
            set
            {
                // Null is accepted and unbinds the variable. Otherwise the token's type must equal
                // the declared type.
                if (value != null && !value.TokenType.Equals (type))
                {
                    throw new PNInvalidArgumentException (-1,
                        String.Format ("Type mismatch. Cannot set a value with type {0} to a variable with type {1}",
                        value.TokenType.LongName, Type.LongName));
                }
                currentValue = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [has set].
        /// </summary>
        /// <value>
        /// <c>true</c> if [has set]; otherwise, <c>false</c>.
        /// </value>
        public override bool HasSet
        {
            get
            {
                return (Token != null);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is constant.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is constant; otherwise, <c>false</c>.
        /// </value>
        public override bool IsConstant
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the int value of the variable
        /// (it is assumed that all the values are convertible to int;
        /// i.e. colours set consist of sets of numbers, from 1 to n).
        /// This value is bound to the variable in the Token.Value property.
        /// </summary>
        /// <value>
        /// The int value.
        /// </value>
        public override int IntValue
        {
            get
            {
                // Reading this while unbound dereferences null and throws; check HasSet first.
                return currentValue.Value;
            }
        }

        /// <summary>
        /// Gets the type of the variable.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ColouredSingleTokenType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Unbinds without going through the Token setter's type check.
        /// </summary>
        internal void Reset ()
        {
            currentValue = null;
        }
        #region IPNMLWriteable Members

        public void WritePNML (XmlWriter writer)
        {
            writer.WriteStartElement ("variabledecl");
            // The name is written as both id and name. CreateVariableFromXml reads the variable's
            // name back from id.
            writer.WriteAttributeString ("id", Name);
            writer.WriteAttributeString ("name", Name);
            Type.WritePNMLReference (writer);
            writer.WriteEndElement (); //End Variabledecl
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString ()
        {
            return name;
        }
    }
}

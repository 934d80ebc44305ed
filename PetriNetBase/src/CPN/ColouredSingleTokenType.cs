/*
 * Defines an integer colour set covering minValue..maxValue, with optional text aliases per value.
 * An Ordered flag makes out-of-range values wrap around cyclically. Each instance builds a hidden
 * one-dimensional ColouredDescartesTokenType containing itself, and the name and colour setters
 * copy their values into it. The int indexer maps values to text, and the string indexer and
 * GetValueOfValueString map text back. WritePNML writes the set as a cyclic enumeration with its
 * fill colour and order flag.
 */
using System.Xml;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using Linq = System.Linq;
using PetriNetBase.PNException;

namespace PetriNetBase.CPN
{
    [Serializable]
    public class ColouredSingleTokenType : AbstractTokenType, IPNMLWriteable
    {
        bool ordered = true;
        private int minValue;
        private int maxValue;
        private Dictionary<int, string> valueAliases;

        public ColouredSingleTokenType(int minValue, int maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            // The Descartes type must exist before the name and colour setters run, since they
            // write through to it.
            this.CreateDescartesType();
        }

        private ColouredDescartesTokenType descartesType;
        private void CreateDescartesType()
        {
            this.descartesType = new ColouredDescartesTokenType();
            this.descartesType.AddDimension(this);
            this.descartesType.Hidden = true;
        }

        public ColouredDescartesTokenType DescartesType
        {
            get { return this.descartesType; }
        }

        public int MaxValue
        {
            get { return this.maxValue; }
            // The two setters keep minValue at most maxValue, so order matters: to move 0..3 to
            // 10..12, set MaxValue first; setting MinValue to 10 first throws.
            set
            {
                if (value < this.minValue)
                    throw new ArgumentOutOfRangeException();
                this.maxValue = value;
            }
        }
        public int MinValue
        {
            get { return this.minValue; }
            set
            {
                if (value > this.maxValue)
                    throw new ArgumentOutOfRangeException();
                this.minValue = value;
            }
        }

        /// <summary>
        /// Number of values in the range, for example 4 for 2..5.
        /// </summary>
        public int ValueIntervalLength
        {
            get { return this.maxValue - this.minValue + 1; }
        }

        /// <summary>
        /// Says if this domain has monotone accepting order. 
        /// Applicable mainly with domain of ordered numeric values.
        /// </summary>
        public bool Ordered
        {
            set { this.ordered = value; }
            get { return this.ordered; }
        }


        /// <summary>
        /// Reverse alias lookup: returns the value of the first alias equal to str, or -1 when none
        /// matches or no aliases exist.
        /// </summary>
        public int this[string str]
        {
            get
            {
                if (this.valueAliases != null)
                {
                    foreach (KeyValuePair<int, string> kvp in this.valueAliases)
                    {
                        if (kvp.Value == str) return kvp.Key;
                    }
                }
                return -1;
            }
        }

        public int NormalizeValue(int value)
        {
            // o kolik lze snizit hodnotu pomoci MinValue
            int normalized;
            // Values below the range are first raised by whole interval lengths. With range 2..5
            // (length 4), -3 gives (1 + 5 / 4) * 4 = 8 and becomes 5.
            if ((value - this.minValue) < 0)
            {
                // o kolik chybime pri minValue
                value += (1 + (this.minValue - value) / this.ValueIntervalLength) * this.ValueIntervalLength;
            }
            // The result always lies in minValue..maxValue; with range 2..5, 7 gives (5 % 4) + 2 =
            // 3, and the raised 5 from above stays 5.
            normalized = ((value - this.minValue) % this.ValueIntervalLength) + this.minValue;

            return normalized;
        }
        public string this[int idx]
        {
            get
            {
                // Ordered sets wrap the index first, so with range 2..5 index 7 reads as 3;
                // unordered sets return "error" for indices outside the range.
                if (this.ordered)
                    idx = this.NormalizeValue(idx);
                if (!this.ordered)
                {
                    if (idx < minValue || idx > maxValue)
                        return "error";
                }
                // Returns the alias when one is defined, otherwise the value in decimal.
                if ((this.valueAliases != null) && (this.valueAliases.ContainsKey(idx)))
                    return this.valueAliases[idx];
                else
                    return idx.ToString();
            }
            set
            {
                if (this.ordered)
                    idx = this.NormalizeValue(idx);
                // For an unordered set, an alias for an out-of-range index is silently ignored;
                // ordered sets wrap the index, so it is always stored.
                if ((idx >= this.minValue) && (idx <= this.maxValue))
                {
                    if (this.valueAliases == null)
                        this.valueAliases = new Dictionary<int, string>();
                    if (this.valueAliases.ContainsKey(idx))
                        this.valueAliases[idx] = value;
                    else
                        this.valueAliases.Add(idx, value);
                }
            }
        }

        public override string ToString()
        {
            return this.LongName;
        }


        /// <summary>
        /// Two sets are equal when short name, long name, range and Ordered match; aliases and
        /// colour are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            ColouredSingleTokenType t = obj as ColouredSingleTokenType;
            if (t == null) return false;
            if (t.ShortName == this.ShortName &&
                t.LongName == this.LongName &&
                t.MinValue == this.MinValue &&
                t.MaxValue == this.MaxValue &&
                t.Ordered == this.Ordered
                )
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            return ((this.LongName.GetHashCode() + 31) * this.MaxValue.GetHashCode() + 31) * this.MinValue.GetHashCode();
        }

        /// <summary>
        /// Lazily yields a new token for each value in ascending order.
        /// </summary>
        public IEnumerable<ColouredSingleToken> GetFullDomain()
        {
            for (int i = this.MinValue; i <= this.MaxValue; i++)
            {
                yield return new ColouredSingleToken(this, i);
            }
        }

        public override string LongName
        {
            get
            {
                return base.LongName;
            }
            set
            {
                // Also sets the hidden Descartes type's name so the two stay in step; ShortName
                // and Color below do the same.
                base.LongName = value;
                this.descartesType.LongName = value;
            }
        }

        public override string ShortName
        {
            get
            {
                return base.ShortName;
            }
            set
            {
                base.ShortName = value;
                this.descartesType.ShortName = value;
            }
        }

        public override Color Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                base.Color = value;
                this.descartesType.Color = value;
            }
        }


        /// <summary>
        /// Writes the special color set node of the PNML file.
        /// </summary>
        /// <example>This is a reference section for a User-defined section.
        /// 	<code>&lt;namedsort id="clrid" name="color-name"&gt;
        /// &lt;cyclicenumeration&gt;
        /// 	&lt;feconstant id="constval1" name="constname1"/&gt;
        /// 	&lt;feconstant id="constval2" name="constname2"/&gt;
        /// 	&lt;feconstant id="constval3" name="constname3"/&gt;
        /// 	&lt;positive operator="succ"/&gt;
        /// 	&lt;negative operator="pred"/&gt;
        /// 	&lt;finite/&gt;
        /// &lt;/cyclicenumeration&gt;
        /// &lt;toolspecific&gt;&lt;graphics&gt;&lt;fill color="#8080ff"/&gt;&lt;/graphics&gt;
        /// 	&lt;order ordered="false" /&gt;
        /// &lt;/toolspecific&gt;
        /// 	&lt;/namedsort&gt;</code>
        ///</example>
        ///<param name="writer">Where it will be written.</param>
        public void WritePNML(XmlWriter writer)
        {
            writer.WriteStartElement("namedsort");
            writer.WriteAttributeString("id", ShortName);
            writer.WriteAttributeString("name", LongName);
            writer.WriteStartElement("cyclicenumeration");
            // One feconstant per value, with the number as id and the alias, or the number itself,
            // as name.
            for (int i = this.MinValue; i <= this.MaxValue; i++)
            {
                writer.WriteStartElement("feconstant");
                writer.WriteAttributeString("id", i.ToString());
                writer.WriteAttributeString("name", this[i]);
                writer.WriteEndElement();

            }
            writer.WriteEndElement();
            XmlHelper.WriteToolspecificStart(writer);
            writer.WriteStartElement("graphics");
            writer.WriteStartElement("fill");
            // The fill colour is written as HTML colour text.
            writer.WriteAttributeString("color", ColorTranslator.ToHtml(Color));
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("order");
            // The flag is written as "True" or "False".
            writer.WriteAttributeString("ordered", Ordered.ToString());
            writer.WriteEndElement();

            XmlHelper.WriteToolspecificEnd(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the reference of this colorset to the PNML file.
        /// </summary>
        /// <example>Reference to a colorset in place type:
        /// <code>&lt;type&gt;
        /// &lt;structure&gt;
        /// 	&lt;usersort declaration="ref"/&gt;
        /// &lt;/structure&gt;
        ///&lt;/type&gt;</code></example>
        /// <param name="writer">Where it will be written.</param>
        public void WritePNMLReference(XmlWriter writer)
        {
            writer.WriteStartElement("usersort");
            writer.WriteAttributeString("declaration", ShortName);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike the string indexer, this throws PNInvalidArgumentException instead of returning
        /// -1; when several values share an alias, the first match wins.
        /// </summary>
        public int GetValueOfValueString(string valstr)
        {
            int val;
            try
            {
                // When no alias matches, or no aliases have been defined at all, the catch is
                // reached.
                val = this.valueAliases.Where(x => x.Value == valstr).First().Key;
            }
            catch
            {
                throw new PNInvalidArgumentException(-1, string.Format("Unable to find value {0} in token type {1}.", valstr, this.LongName));
            }
            return val;
        }
    }
}

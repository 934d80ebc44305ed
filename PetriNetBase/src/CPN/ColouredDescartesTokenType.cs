using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// A product colour set: a tuple of single colour sets. Every single set also has a hidden
    /// one-dimensional one, so a place always holds Descartes tokens.
    /// </summary>
    [Serializable]
    public class ColouredDescartesTokenType : AbstractTokenType, IPNMLWriteable
    {
        private List<ColouredSingleTokenType> dimensions = new List<ColouredSingleTokenType>();

        /// <summary>
        /// A hidden type is the wrapper of a single type; its namedsort is the single type's own.
        /// </summary>
        public bool Hidden { get; set; }

        public void AddDimension(ColouredSingleTokenType tokenType)
        {
            dimensions.Add(tokenType);
        }

        public int Dimension
        {
            get { return dimensions.Count; }
        }

        public ColouredSingleTokenType this[int index]
        {
            get { return dimensions[index]; }
        }

        /// <summary>
        /// Every token of the set: the cartesian product of the dimensions' domains, the last
        /// dimension changing fastest.
        /// </summary>
        public IEnumerable<ColouredDescartesToken> GetFullDomain()
        {
            if (Dimension == 0)
                yield break;
            ColouredSingleToken[] current = new ColouredSingleToken[Dimension];
            foreach (ColouredDescartesToken token in FillFrom(0, current))
                yield return token;
        }

        private IEnumerable<ColouredDescartesToken> FillFrom(int dim, ColouredSingleToken[] current)
        {
            foreach (ColouredSingleToken single in dimensions[dim].GetFullDomain())
            {
                current[dim] = single;
                if (dim == Dimension - 1)
                {
                    ColouredDescartesToken token = new ColouredDescartesToken(this);
                    for (int i = 0; i < Dimension; i++)
                        token[i] = current[i];
                    yield return token;
                }
                else
                {
                    foreach (ColouredDescartesToken token in FillFrom(dim + 1, current))
                        yield return token;
                }
            }
        }

        /// <summary>
        /// Writes the productsort declaration, read back by ColouredNetData; a hidden type
        /// writes nothing.
        /// </summary>
        public void WritePNML(XmlWriter writer)
        {
            if (Hidden)
                return;
            writer.WriteStartElement("namedsort");
            writer.WriteAttributeString("id", ShortName);
            writer.WriteAttributeString("name", LongName);
            writer.WriteStartElement("productsort");
            foreach (ColouredSingleTokenType dim in dimensions)
                dim.WritePNMLReference(writer);
            writer.WriteEndElement();
            XmlHelper.WriteToolspecificStart(writer);
            writer.WriteStartElement("graphics");
            writer.WriteStartElement("fill");
            writer.WriteAttributeString("color", ColorTranslator.ToHtml(Color));
            writer.WriteEndElement();
            writer.WriteEndElement();
            XmlHelper.WriteToolspecificEnd(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the reference of this colour set, e.g. in a place's type.
        /// </summary>
        public void WritePNMLReference(XmlWriter writer)
        {
            writer.WriteStartElement("usersort");
            writer.WriteAttributeString("declaration", ShortName);
            writer.WriteEndElement();
        }

        public override string ToString()
        {
            return LongName;
        }
    }
}

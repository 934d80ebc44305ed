using System;
using System.Drawing;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// Names and colour shared by the single and the Descartes (product) colour sets.
    /// </summary>
    [Serializable]
    public abstract class AbstractTokenType
    {
        private string longName;
        private string shortName;
        private Color color = Color.Black;

        /// <summary>
        /// The name shown to the user, e.g. "Integer 1..5".
        /// </summary>
        public virtual string LongName
        {
            get { return longName; }
            set { longName = value; }
        }

        /// <summary>
        /// The id used in PNML declarations and shown beside places.
        /// </summary>
        public virtual string ShortName
        {
            get { return shortName; }
            set { shortName = value; }
        }

        /// <summary>
        /// The colour tokens of this set are drawn in.
        /// </summary>
        public virtual Color Color
        {
            get { return color; }
            set { color = value; }
        }
    }
}

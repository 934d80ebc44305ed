using System;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// Represents a level - local state pair
    /// </summary>
    public class LevelStateIDPair : Tuple<int, int>
    {
        
        /// <summary>
        /// Represents a level - local state pair
        /// </summary>
        /// <param name="level">The level</param>
        /// <param name="localstate">The localstate.</param>
        public LevelStateIDPair(int level, int localstate) : base(level, localstate)
        { }

        /// <summary>
        /// The level
        /// </summary>
        public int Level { get { return Item1; } }
        /// <summary>
        /// The id of the marking
        /// </summary>
        public int LocalStateID { get { return Item2; } }
    }
}

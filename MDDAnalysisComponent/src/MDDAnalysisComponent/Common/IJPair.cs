using System;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// Represents a level - local state pair
    /// </summary>
    public class IJPair : Tuple<int, int>
    {
        public IJPair(int i, int j)
            : base(i, j)
        { }
        
        public int I { get { return Item1; } }
        public int J { get { return Item2; } }
    }
}

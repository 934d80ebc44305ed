/*
 * An exception carrying a message for when a path cannot be generated.
 */
using System;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath
{
    public class UnableToGeneratePathException : Exception
    {
        public UnableToGeneratePathException(string msg) : base(msg) { }
    }
}

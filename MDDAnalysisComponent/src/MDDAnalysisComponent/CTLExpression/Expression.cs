using System.IO;
using System.Threading;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.CTLExpression
{
    /// <summary>
    /// Node of a CTL expression tree. Every node gets its own id, used as the node name when the
    /// tree is drawn with Graphviz (DrawHelper).
    /// </summary>
    public abstract class Expression : IStateExpression
    {
        private static int lastId = 0;

        protected string id;

        protected Expression()
        {
            id = "n" + Interlocked.Increment(ref lastId);
        }

        public string Id
        {
            get { return id; }
        }

        public abstract bool CalculateBool();

        public abstract MDD CalculateMDD();

        public abstract void ClearCaches();

        public abstract void DrawDebugHierarchy(TextWriter twriter);
    }
}

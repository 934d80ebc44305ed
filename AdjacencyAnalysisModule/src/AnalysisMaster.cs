/*
 * Shared settings read by each AnalysisFunction: the grid that receives status rows, the form that
 * creates info forms, and whether tasks get a progress messenger.
 */
using System.Windows.Forms;
using System.Threading;

namespace AdjacencyAnalysisModule
{
    public class AnalysisMaster
    {
        public DataGridView StatusGrid
        {
            get;
            set;
        }

        public ThreadPriority Priority
        {
            get;
            set;
        }

        public AnalysisForm AnalysisForm
        {
            get;
            set;
        }
        
        public bool RefreshProgress
        {
            get;
            set;
        }
    }
}

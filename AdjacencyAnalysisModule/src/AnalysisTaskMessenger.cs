/*
 * Lets an analysis function running in a BackgroundWorker see cancel requests, mark its run as
 * cancelled and report progress.
 */
using System.ComponentModel;

namespace AdjacencyAnalysisModule
{
    public class AnalysisTaskMessenger
    {
        private DoWorkEventArgs e;
        private BackgroundWorker bgw;

        public AnalysisTaskMessenger(DoWorkEventArgs e, BackgroundWorker bgw)
        {
            this.e = e;
            this.bgw = bgw;
        }
        
        public bool CancellationPending
        {
            get
            {
                return bgw.CancellationPending;
            }
        }

        public void CancelTask()
        {
            e.Cancel = true;
        }

        public void ReportProgress(int percentProgress)
        {
            bgw.ReportProgress(percentProgress);
        }

        /// <summary>
        /// Combines both: on a pending cancel it sets e.Cancel and returns false so the caller can
        /// stop; otherwise it reports progress and returns true.
        /// </summary>
        public bool Check(int progress)
        {
            if (bgw.CancellationPending == true)
            {
                CancelTask();
                return false;
            }
            bgw.ReportProgress(progress);
            return true;

        }
    }
}

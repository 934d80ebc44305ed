/*
 * Hosts one workflow run in a window. Start hands factory.Run a reporter bound to the log box and
 * progress bar and a fresh cancellation token, then runs it on a background thread. When Run
 * returns, the worker posts Finished back to the UI thread. The cancellation field doubles as the
 * flag for a run in progress: Start sets it, Finished clears it, and Stop and OnFormClosing test
 * it. Closing during a run is deferred until Finished.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PDN.Analysis.SimpleWorkflowRunner;

namespace StochasticAnalysisComponent.Windows
{
    /// <summary>
    /// Runs a workflow (stochastic analysis or MTFF) on a worker thread. The log and progress bar
    /// are fed by a FormsProgressReporter; Stop cancels the run through its token.
    /// </summary>
    public class RunnerForm : Form
    {
        private readonly IWorkflowFactory factory;
        private readonly TextBox tbLog;
        private readonly ProgressBar progressBar;
        private readonly Button btnStart;
        private readonly Button btnStop;
        private CancellationTokenSource cancellation;
        /// <summary>
        /// Set only by OnFormClosing, so that Finished closes the window after a run that was
        /// stopped by a close request.
        /// </summary>
        private bool closeWhenDone;

        public RunnerForm(IWorkflowFactory factory)
        {
            this.factory = factory;

            tbLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9) };
            progressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = 20 };
            btnStart = new Button { Text = "Start" };
            btnStop = new Button { Text = "Stop", Enabled = false };
            var btnClose = new Button { Text = "Close" };
            btnStart.Click += (s, e) => Start();
            btnStop.Click += (s, e) => Stop();
            btnClose.Click += (s, e) => Close();

            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Height = 35 };
            buttons.Controls.Add(btnClose);
            buttons.Controls.Add(btnStop);
            buttons.Controls.Add(btnStart);

            Text = factory.Name;
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(tbLog);
            Controls.Add(progressBar);
            Controls.Add(buttons);
        }

        public void Start()
        {
            var reporter = new FormsProgressReporter(tbLog, progressBar, factory.Name);
            cancellation = new CancellationTokenSource();
            // The token is copied into a local, so the worker never reads the shared field, which
            // Finished later sets to null.
            var token = cancellation.Token;
            btnStart.Enabled = false;
            btnStop.Enabled = true;
            var worker = new Thread(() =>
            {
                factory.Run(reporter, token);
                // Finished must run on the UI thread, because it changes the buttons and may close
                // the form; BeginInvoke queues it there.
                BeginInvoke((Action)Finished);
            });
            // As a background thread, a worker that is still running does not keep the process
            // alive once the application exits.
            worker.IsBackground = true;
            worker.Start();
        }

        public void Stop()
        {
            // The field is null when no run is active, so Stop before Start or after Finished does
            // nothing.
            if (cancellation != null)
            {
                cancellation.Cancel();
            }
        }

        private void Finished()
        {
            cancellation = null;
            btnStart.Enabled = true;
            btnStop.Enabled = false;
            if (closeWhenDone)
            {
                Close();
            }
        }

        /// <summary>
        /// A running workflow still reports into this window, so closing first cancels it and the
        /// window closes when the worker has ended.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (cancellation != null)
            {
                closeWhenDone = true;
                Stop();
                // Cancelling this close keeps the form and its controls alive while the worker may
                // still report into them. Finished closes the form later.
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}

using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using MDDAnalysisComponent.MeasurementCampaign;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Progress window of a measurement campaign. It shows every run of every job with its result
    /// (the three arrays are shared with the campaign runner, one slot per run) and the level the
    /// running saturation has reached. "Skip" stops the current run, "Abort" stops it and skips
    /// the rest. When a run exceeds the campaign's timeout, Timeout is set, and Skip too when the
    /// campaign says a timeout stops the job. The saturation calls in from worker threads.
    /// </summary>
    public class SaturationProgress : Form
    {
        private Campaign campaign;
        private TimeSpan[] runtimes;
        private Exception[] exceptions;
        private VerificationResult.ResultEnum[] results;

        private volatile bool aborted;
        private volatile bool skip;
        private volatile bool timeout;
        private bool retired;
        private Stopwatch runTime = new Stopwatch();
        private int currentRun = -1;

        private Label lbCurrent;
        private ProgressBar pbLevels;
        private ListView lvRuns;
        private Button btnSkip;
        private Button btnAbort;
        private Button btnClose;
        private Timer timer;

        public SaturationProgress(Campaign campaign, TimeSpan[] runtimes, Exception[] exceptions, VerificationResult.ResultEnum[] results)
        {
            this.campaign = campaign;
            this.runtimes = runtimes;
            this.exceptions = exceptions;
            this.results = results;

            lbCurrent = new Label();
            lbCurrent.AutoSize = true;
            lbCurrent.Location = new Point(12, 9);
            pbLevels = new ProgressBar();
            pbLevels.Location = new Point(12, 30);
            pbLevels.Size = new Size(576, 20);
            pbLevels.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            lvRuns = new ListView();
            lvRuns.View = View.Details;
            lvRuns.FullRowSelect = true;
            lvRuns.Columns.Add("Job", 40);
            lvRuns.Columns.Add("Run", 40);
            lvRuns.Columns.Add("Specification", 220);
            lvRuns.Columns.Add("Result", 90);
            lvRuns.Columns.Add("Runtime (s)", 80);
            lvRuns.Columns.Add("Error", 200);
            lvRuns.Location = new Point(12, 58);
            lvRuns.Size = new Size(576, 250);
            lvRuns.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            btnSkip = new Button();
            btnSkip.Text = "Skip run";
            btnSkip.Location = new Point(12, 316);
            btnSkip.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnSkip.Click += (s, e) => Skip = true;
            btnAbort = new Button();
            btnAbort.Text = "Abort";
            btnAbort.Location = new Point(93, 316);
            btnAbort.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnAbort.Click += (s, e) => { Aborted = true; Skip = true; };
            btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.Enabled = false;
            btnClose.Location = new Point(513, 316);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Click += (s, e) => Close();

            timer = new Timer();
            timer.Interval = 500;
            timer.Tick += timer_Tick;

            this.Text = "Measurement campaign";
            this.ClientSize = new Size(600, 350);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.AddRange(new Control[] { lbCurrent, pbLevels, lvRuns, btnSkip, btnAbort, btnClose });
            this.FormClosing += (s, e) => e.Cancel = !retired && e.CloseReason == CloseReason.UserClosing;
            this.Shown += (s, e) => { timer.Start(); FillReport(); };
        }

        /// <summary>
        /// Set when the user aborts the campaign; the remaining runs are skipped.
        /// </summary>
        public bool Aborted
        {
            get { return aborted; }
            set { aborted = value; }
        }

        /// <summary>
        /// Set when the current run is to stop; the saturation polls it.
        /// </summary>
        public bool Skip
        {
            get { return skip; }
            set { skip = value; }
        }

        /// <summary>
        /// Set when the current run has exceeded the campaign's timeout.
        /// </summary>
        public bool Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        /// <summary>
        /// A saturation run starts over the given number of groups (levels).
        /// </summary>
        public void InitJob(int groupCount)
        {
            OnUIThread(() =>
            {
                pbLevels.Maximum = Math.Max(1, groupCount);
                pbLevels.Value = 0;
            });
        }

        /// <summary>
        /// The running saturation works on the given level.
        /// </summary>
        public void UpdateJob(int level)
        {
            OnUIThread(() => pbLevels.Value = Math.Max(0, Math.Min(level, pbLevels.Maximum)));
        }

        public void UpdateReport()
        {
            OnUIThread(FillReport);
        }

        /// <summary>
        /// The campaign is over: the main window, disabled while the campaign runs, is enabled
        /// again; the window closes when silent, otherwise it stays open with the final
        /// report.
        /// </summary>
        public void Retire(bool silent)
        {
            OnUIThread(() =>
            {
                retired = true;
                timer.Stop();
                runTime.Stop();
                if (MDDAnalysis.OwnerWindow_disgusting_hack != null)
                {
                    MDDAnalysis.OwnerWindow_disgusting_hack.Enabled = true;
                }
                FillReport();
                lbCurrent.Text = "Finished.";
                btnSkip.Enabled = btnAbort.Enabled = false;
                btnClose.Enabled = true;
                if (silent)
                {
                    Close();
                }
            });
        }

        private void OnUIThread(Action action)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            int running = Array.IndexOf(results, VerificationResult.ResultEnum.Running);
            if (running < 0)
            {
                lbCurrent.Text = "";
                return;
            }
            // a run's time counts from the first tick that sees it running
            if (running != currentRun)
            {
                currentRun = running;
                runTime.Restart();
            }
            lbCurrent.Text = string.Format("Run {0} of {1}, {2:0} s", running + 1, results.Length, runTime.Elapsed.TotalSeconds);
            if (campaign.Timeout > 0 && runTime.Elapsed.TotalSeconds > campaign.Timeout && !timeout)
            {
                Timeout = true;
                if (campaign.TimeoutStopsJob)
                {
                    Skip = true;
                }
            }
        }

        private void FillReport()
        {
            lvRuns.BeginUpdate();
            lvRuns.Items.Clear();
            int run = 0;
            for (int i = 0; i < campaign.Jobs.Count; i++)
            {
                Job job = campaign.Jobs[i];
                for (int j = 0; j < job.ExecutionTimes && run < results.Length; j++, run++)
                {
                    lvRuns.Items.Add(new ListViewItem(new string[]
                    {
                        (i + 1).ToString(), (j + 1).ToString(), job.Expression ?? job.Specification, results[run].ToString(),
                        runtimes[run] == TimeSpan.Zero ? "" : runtimes[run].TotalSeconds.ToString("0.000"),
                        exceptions[run] == null ? "" : exceptions[run].Message
                    }));
                }
            }
            lvRuns.EndUpdate();
        }
    }
}

/*
 * Routes an algorithm's progress and log output into a Windows Forms text box and progress bar.
 * Each public reporting method goes through one of three private helpers. When called from a
 * worker thread, a helper marshals itself onto the control's UI thread with Invoke and then
 * updates the control. Start puts the bar into marquee mode, and the percentage, failure,
 * cancellation and completion calls put it back to continuous with a value. GetNew makes a
 * reporter under another name that writes to the same two controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PDN.Analysis.Common.Algorithm;

namespace StochasticAnalysisComponent {
    public class FormsProgressReporter : IProgressReporter {

        private readonly TextBox textBox;
        private readonly ProgressBar progressBar;

        public ReportMessageLevel LogLevel { get; set; }
        public string Name { get; private set; }

        public FormsProgressReporter(TextBox textBox, ProgressBar progressBar, string name = "Algorithm", ReportMessageLevel logLevel = ReportMessageLevel.Info) {
            this.textBox = textBox;
            this.progressBar = progressBar;

            this.Name = name;
            this.LogLevel = logLevel;
        }

        private void SetIndeterminate() {
            if (this.progressBar.InvokeRequired) {
                // Invoke blocks until the UI thread runs the delegate, and the re-entrant call
                // then takes the else branch.
                this.progressBar.Invoke((Action)delegate {
                    this.SetIndeterminate();
                });
            } else {
                this.progressBar.Style = ProgressBarStyle.Marquee;
            }
        }

        private void SetProgress(double percentage) {
            if (this.progressBar.InvokeRequired) {
                this.progressBar.Invoke((Action<double>)delegate (double p) {
                    this.SetProgress(p);
                }, percentage);
            } else {
                // The style is reset to Continuous on every call, so any progress report after
                // Start leaves marquee mode.
                this.progressBar.Style = ProgressBarStyle.Continuous;
                // The percentage is a fraction scaled to the bar's integer value, so 0.42 becomes
                // 42.
                this.progressBar.Value = (int)(percentage * 100.0);
            }
        }

        private void AppendText(string text) {
            if (this.textBox.InvokeRequired) {
                this.textBox.Invoke((Action<string>)delegate (string t) { 
                    this.AppendText(t);
                }, text);
            } else {
                this.textBox.AppendText(text);
            }
        }

        public void Start() {
            this.AppendText(String.Format("{0} STARTED" + Environment.NewLine, this.Name));
            this.SetIndeterminate();
        }

        public void ReportPercentage(double percentage) {
            this.SetProgress(percentage);
        }

        public void ReportMessage(ReportMessageLevel level, string formatString, params object[] formatParams) {
            // Messages ranked below LogLevel are dropped; the comparison uses the enum's
            // underlying values.
            if (level >= this.LogLevel) {
                String message = String.Format(formatString, formatParams);
                // Blank or whitespace-only text writes only a line break, with no level prefix.
                if (!String.IsNullOrWhiteSpace(message)) {
                    this.AppendText(String.Format("{0}\t{1}" + Environment.NewLine, level, message));
                } else {
                    this.AppendText(Environment.NewLine);
                }
            }
        }

        public void ReportFailure(long elapsedMilliseconds) {
            // {1,8} right-aligns the elapsed milliseconds in eight characters, and the doubled
            // line break separates runs in the text box.
            this.AppendText(String.Format("{0} FAILED {1,8}" + Environment.NewLine + Environment.NewLine, this.Name, elapsedMilliseconds));
            this.SetProgress(0.0);
        }

        public void ReportCancellation(long elapsedMilliseconds) {
            this.AppendText(String.Format("{0} CANCELLED {1,8}" + Environment.NewLine + Environment.NewLine, this.Name, elapsedMilliseconds));
            this.SetProgress(0.0);
        }

        public void ReportCompletion(long elapsedMilliseconds) {
            this.AppendText(String.Format("{0} DONE {1,8}" + Environment.NewLine + Environment.NewLine, this.Name, elapsedMilliseconds));
            this.SetProgress(1.0);
        }

        public IProgressReporter GetNew(string name, ReportMessageLevel? logLevel) {
            // A null logLevel makes the new reporter inherit this reporter's current level.
            return new FormsProgressReporter(this.textBox, this.progressBar, name, logLevel != null ? logLevel.GetValueOrDefault() : this.LogLevel);
        }
    }
}

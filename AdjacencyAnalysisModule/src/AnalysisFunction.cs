/*
 * Runs one named analysis in the background and tracks it in a status grid row. StartTask adds the
 * row, creates an info form and starts a BackgroundWorker whose DoWork calls the supplied function
 * with that form. On completion the row is removed, and either the form or an error message is
 * shown. The Running property blocks restarts and disables the button. RefreshTime and
 * RefreshPercent update the row's elapsed-time and percent cells, and StopTask only requests
 * cancellation, which the function sees through its messenger.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Forms;

using PetriNetBase;


namespace AdjacencyAnalysisModule
{
    public class AnalysisFunction
    {
        private string name;
        private string buttontext;
        
        private Button button;
        private BackgroundWorker bgw;

        private bool running;
        private DateTime startTime;

        private BoolFunction boolFunction;

        private DataGridViewRow dgvRow;

        private InfoForm lastInfoForm = null;

        public delegate bool BoolFunction(InfoForm infoForm, AnalysisTaskMessenger messenger);



        /// <summary>
        /// The setter keeps the button disabled while the task runs and stamps the start time used
        /// by RefreshTime.
        /// </summary>
        private bool Running
        {
            get
            {
                return running;
            }
            set
            {
                running = value;
                if (button != null)
                    button.Enabled = !running;
                if (running == true)
                    startTime = DateTime.Now;

            }
        }

        public AnalysisMaster AnalysisMaster
        {
            get;
            set;
        }

        public AnalysisFunction(string name, string buttontext, BoolFunction boolFunction)
        {
            this.name = name;
            this.buttontext = buttontext;
            this.boolFunction = boolFunction;
        }

        internal void AddButton(Control buttonContainer, int width, int height)
        {
            button = new Button();
            button.Width = width;
            button.Height = height;
            button.Text = buttontext;
            button.Click += new EventHandler(OnStartTask);

            buttonContainer.Controls.Add(button);
        }


        private void OnStartTask(object sender, EventArgs e)
        {
            StartTask();
        }

        
        private void OnStopTask(object sender, EventArgs e)
        {
            StopTask();
        }
                



        internal void StartTask()
        {
            if (Running == true) return;

            // Cell order matters: 0 is the name, 1 elapsed time, 2 percent and 3 the stop link;
            // StopTask, RefreshTime and RefreshPercent write to these indexes.
            dgvRow = new DataGridViewRow();
            dgvRow.Cells.Add(new DataGridViewTextBoxCell { Value = name });
            dgvRow.Cells.Add(new DataGridViewTextBoxCell { Value = "0:00:00" });
            dgvRow.Cells.Add(new DataGridViewTextBoxCell { Value = AnalysisMaster.RefreshProgress ? "0 %" : "---" });
            
            DataGridViewLinkCell linkcell = new DataGridViewLinkCell();
            linkcell.Value = "Stop";
            linkcell.Tag = this;
            dgvRow.Cells.Add(linkcell);

            AnalysisMaster.StatusGrid.Rows.Add(dgvRow);

            bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.WorkerSupportsCancellation = true;
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            bgw.ProgressChanged += new ProgressChangedEventHandler(bgw_ProgressChanged);
            bgw.WorkerReportsProgress = true;
            bgw.WorkerSupportsCancellation = true;

            // The info form is created before the worker starts and is passed as its argument, so
            // bgw_DoWork receives it through e.Argument.
            lastInfoForm = AnalysisMaster.AnalysisForm.CreateInfoForm();

            bgw.RunWorkerAsync(lastInfoForm);
            // Set only after the worker has started; the guard at the top then rejects further
            // starts until TaskStopped runs.
            Running = true;
        }

        void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            RefreshPercent(e.ProgressPercentage);
        }

        void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Cancelled is true when the function called CancelTask, and in that case the info
            // form is not shown.
            TaskStopped();
            if (e.Error != null)
               MessageBox.Show(e.Error.Message, name);
            else if (lastInfoForm != null && e.Cancelled == false)
               lastInfoForm.Show();
        }

        private void TaskStopped()
        {
            if (!Running) return;
            Running = false;
            // Any failure while removing the row is swallowed, so dgvRow is still cleared.
            try
            { 
                AnalysisMaster.StatusGrid.Rows.Remove(dgvRow); 
            }
            catch { }
            dgvRow = null;
        }



        void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            InfoForm infoForm = e.Argument as InfoForm;
            if (infoForm == null) throw new Exception("InfoForm is not valid.");

            // Without progress refreshing, the function gets null in place of a messenger; its
            // bool result is not used here.
            if (AnalysisMaster.RefreshProgress == true)
               boolFunction(infoForm, new AnalysisTaskMessenger(e, bgw));
            else
               boolFunction(infoForm, null);
        }


        internal void StopTask()
        {
            // CancelAsync only raises CancellationPending; the row shows "Stopping" until the
            // worker completes and TaskStopped removes it.
            if (!Running && (bgw == null || bgw.IsBusy == false)) return;
            bgw.CancelAsync();
            if (dgvRow != null) dgvRow.Cells[3].Value = "Stopping";
        }

        private string ToTwoDigitNumberString(int number)
        {
            // Pads to two digits: 7 gives "07", 42 gives "42".
            if (number >= 10) return number.ToString();
            else return "0" + number.ToString();
        }

        internal void RefreshTime()
        {
            if (running == false || dgvRow == null) return;
            TimeSpan sinceStart = DateTime.Now - startTime;
            // Hours are not padded: 1 h 5 min 3 s shows as 1:05:03.
            dgvRow.Cells[1].Value = sinceStart.Hours + ":" + ToTwoDigitNumberString(sinceStart.Minutes) + ":" + ToTwoDigitNumberString(sinceStart.Seconds);
        }

        internal void RefreshPercent(int percent)
        {
            if (running == false || dgvRow == null) return;
            dgvRow.Cells[2].Value = percent + " %";
        }
    }
}

/*
 * Edits a measurement campaign for one Petri net model: each Add validates the specification
 * against the model's places, appends a Job to campaign.Jobs and adds one settings line to the
 * read-only script box. The script box and campaign.Jobs are kept in step, so each job matches one
 * script line in the same order. Folder, email, subfolder and timeout controls copy their values
 * into the campaign as they change. Campaigns can be saved and loaded as XML, and Run closes the
 * dialog with OK only when a folder and at least one job are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using PetriNetBase;
using MDDAnalysisComponent.MeasurementCampaign;
using LtlChecker;
using LtlChecker.Expressions;
namespace MDDAnalysisComponent
{
    public partial class MeasurementCampaignForm : Form
    {
        PetriNet model;
        /// <summary>
        /// The model with which the campaign is assembled
        /// </summary>
        public PetriNet Model
        {
            get { return model; }
            // Setting the model also writes its name into the read-only model box and the
            // campaign, so a saved campaign records which model its expressions were written for.
            set
            {
                model = value;
                modelTB.Text = model.Name;
                campaign.ModelName = model.Name;
            }
        }

        Campaign campaign = new Campaign();
        /// <summary>
        /// The measurement campaign to edit
        /// </summary>
        public Campaign Campaign
        {
            get { return campaign; }
            set { campaign = value; }
        }

        public MeasurementCampaignForm(PetriNet model)
        {
            InitializeComponent();

            // The combo box is filled with every enum name, but its text stays editable, which is
            // why IsValidJob parses it again before a job is built.
            algorithmCBX.Items.AddRange(System.Enum.GetNames(typeof(ProductAlgorithm)));
            algorithmCBX.Text = ProductAlgorithm.Generic.ToString();
            // This must come after InitializeComponent, because the Model setter writes into
            // modelTB.
            this.Model = model;
        }

        private void browseBtn_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                folderTB.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            // Validation runs first because CreateJob calls Enum.Parse on the combo text, which
            // would throw on text that is not an enum name.
            if (!IsValidJob())
                return;

            Job job = CreateJob();

            AppendJob(job);
        }

        private void AppendJob(Job job)
        {
            // A line break is added only when the box has text that does not already end in one,
            // so each job takes its own line and an empty box gets no leading blank line.
            if (scriptTB.Text.Length > 0 &&
                !scriptTB.Text.EndsWith(Environment.NewLine) &&
                !scriptTB.Text.EndsWith("\n") &&
                !scriptTB.Text.EndsWith("\r"))
            {
                scriptTB.Text += Environment.NewLine;
            }

            scriptTB.Text += WriteSettings(job);
        }

        private Job CreateJob()
        {           
            SpecificationForm format = SpecificationForm.LTL;
            // The format becomes BA when the text names an existing file (FileInfo accepts any
            // text as a path under Mono); other text stays LTL.
            if (File.Exists(expressionTB.Text))
                format = SpecificationForm.BA;

            // Format and LocalityFactor are stored in the job but are not written to the script
            // line.
            Job job = new Job()
            {
                BenchmarkFilters = benchmarkCB.Checked,
                ExecutionTimes = Convert.ToInt32(timesNUD.Value),
                Specification = expressionTB.Text,
                Format = format,
                Goal = satisfiabiltyRB.Checked ? VerificationGoal.Satisfiability : VerificationGoal.Validity,
                ProductAlgorithm = (ProductAlgorithm)Enum.Parse(typeof(ProductAlgorithm), algorithmCBX.Text),
                LocalityFactor = 1, // Hardwire default locality factor to 1
                OptimizeAutomaton = optAutCB.Checked,
                OptimizeExpression = optExprCB.Checked,
                PrintStatistics = printCB.Checked,
                SaveStatisticts = saveCB.Checked
            };

            // The job is added to the campaign here as well as returned, so callers only need to
            // append its text to keep the two in step.
            campaign.Jobs.Add(job);

            return job;
        }

        private bool IsValidJob()
        {
            if (string.IsNullOrWhiteSpace(expressionTB.Text))
            {
                MessageBox.Show("Empty specification.", "Missing data!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                Enum.Parse(typeof(ProductAlgorithm), algorithmCBX.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid algorithm.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            Expression exp;
            try
            {
                // For validity the negation is parsed instead, e.g. "p" becomes "!(p)"; in either
                // case this only checks that the text parses and that its propositions compile
                // against the model.
                exp = new Expression(satisfiabiltyRB.Checked ? expressionTB.Text : "!(" + expressionTB.Text + ")");
                // Coloured nets compile each proposition against coloured places, other nets
                // against plain places; the constants True and False are skipped because they name
                // no place.
                if (model.GetNetType().HasColouredNode)
                {
                    foreach (AtomicProposition ap in exp.APs)
                    {
                        if (!(ap is True) && !(ap is False))
                            ap.CompileColoured(model.GetColouredPlaces());
                    }
                }
                else
                {
                    foreach (AtomicProposition ap in exp.APs)
                    {
                        if (!(ap is True) && !(ap is False))
                            ap.Compile(model.GetPlaces());
                    }
                }
            }
            catch (Exception ex)
            {
                // A parse or compile failure is tolerated when the text names an existing file, so
                // a file-based specification passes.
                if (!File.Exists(expressionTB.Text))
                {
                    MessageBox.Show("Error parsing LTL expression: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            return true;
        }

        private bool IsValidCampaign()
        {
            // Only presence is checked; whether the folder exists or can be written is not tested.
            if (string.IsNullOrWhiteSpace(folderTB.Text))
            {
                MessageBox.Show("No destination folder set.", "Missing data!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (campaign.Jobs.Count == 0)
            {
                MessageBox.Show("No jobs were specified.", "Missing data!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        private string WriteSettings(Job job)
        {
            StringBuilder sb = new StringBuilder();
            // Builds one line such as
            // {{Specification=[[p]];Check=[[Validity]];OptimizeExpression=[[True]];...;NumberOfRuns=[[1]];}},
            // with booleans and the enum written by their ToString form.
            sb.Append("{{");
            sb.Append("Specification=[[");
            sb.Append(job.Specification);
            sb.Append("]];");
            sb.Append("Check=[[");
            // Check takes its word from the radio buttons' captions rather than from the enum
            // name.
            sb.Append(job.Goal == VerificationGoal.Satisfiability ? satisfiabiltyRB.Text : validityRB.Text);
            sb.Append("]];");
            sb.Append("OptimizeExpression=[[");
            sb.Append(job.OptimizeExpression);
            sb.Append("]];");
            sb.Append("OptimizeAutomaton=[[");
            sb.Append(job.OptimizeAutomaton);
            sb.Append("]];");
            sb.Append("Print=[[");
            sb.Append(job.PrintStatistics);
            sb.Append("]];");
            sb.Append("Save=[[");
            sb.Append(job.SaveStatisticts);
            sb.Append("]];");
            sb.Append("ProductAlgorithm=[[");
            sb.Append(job.ProductAlgorithm);
            sb.Append("]];");
            sb.Append("BenchmarkFilters=[[");
            sb.Append(job.BenchmarkFilters);
            sb.Append("]];");
            sb.Append("NumberOfRuns=[[");
            sb.Append(job.ExecutionTimes);
            sb.Append("]];");
            
            sb.Append("}}");
            return sb.ToString();
        }

        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Clear empties both the script and the job list so that they stay matched.
            if (e.ClickedItem == clearMenuItem)
            {
                scriptTB.Text = "";
                campaign.Jobs.Clear();
            }
            else if (e.ClickedItem == removeMenuItem)
            {
                scriptTB.Text = "";
                // The last job, if any, is removed. The script box is read-only, so it is rebuilt
                // from the remaining jobs.
                if (campaign.Jobs.Count > 0)
                    campaign.Jobs.RemoveAt(campaign.Jobs.Count - 1);

                foreach (Job job in campaign.Jobs)
                {
                    AppendJob(job);
                }

            }
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The whole campaign, jobs included, is written as XML; the script text itself is
                // not saved, since load rebuilds it from the jobs.
                XmlSerializer ser = new XmlSerializer(typeof(Campaign));
                using (Stream stream = saveFileDialog1.OpenFile())
                {
                    ser.Serialize(stream, campaign);
                }
            }
        }

        private void loadBtn_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                XmlSerializer ser = new XmlSerializer(typeof(Campaign));
                using (Stream stream = openFileDialog1.OpenFile())
                {
                    try
                    {
                        // If deserialization fails, a message is shown and the earlier campaign
                        // stays in place; the steps below then run against it.
                        Campaign = (Campaign)ser.Deserialize(stream);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error occured while loading the campaign: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // A campaign from another model is still accepted after a warning and rebound to
                // the current model's name.
                if (campaign.ModelName != model.Name)
                {
                    MessageBox.Show("This campaign was assembled for another model. Expressions may be invalid.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    campaign.ModelName = model.Name;
                }

                // Setting these controls raises their change handlers, which write the same values
                // back into the campaign.
                folderTB.Text = campaign.Destination;
                emailTB.Text = campaign.Email;
                createSubfolderCB.Checked = campaign.CreateSubfolder;
                timeoutNUD.Value = campaign.Timeout;
                scriptTB.Text = "";
                foreach (Job job in campaign.Jobs)
                    AppendJob(job);
            }
        }

        private void runBtn_Click(object sender, EventArgs e)
        {
            // These copies repeat what the change handlers already did, so the campaign holds the
            // current control values before validation.
            campaign.Destination = folderTB.Text;
            campaign.Email = emailTB.Text;
            campaign.CreateSubfolder = createSubfolderCB.Checked;
            campaign.Timeout = Convert.ToInt32(timeoutNUD.Value);

            if (!IsValidCampaign())
                return;

            // Setting DialogResult before closing lets the code that showed the form tell a Run
            // apart from the user closing the window.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void folderTB_TextChanged(object sender, EventArgs e)
        {
            // This and the next three handlers keep the campaign fields in step with each edit, so
            // Save writes the values on screen.
            campaign.Destination = folderTB.Text;
        }

        private void emailTB_TextChanged(object sender, EventArgs e)
        {
            campaign.Email = emailTB.Text;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            campaign.CreateSubfolder = createSubfolderCB.Checked;
        }

        private void timeoutNUD_ValueChanged(object sender, EventArgs e)
        {
            // The designer sets the minimum to zero and caps the maximum, so the value converts to
            // an int without overflow.
            campaign.Timeout = Convert.ToInt32(timeoutNUD.Value);
        }        
    }
}

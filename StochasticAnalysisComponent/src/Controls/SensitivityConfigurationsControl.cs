/*
 * Shows the net's sensitivity configurations in a list and lets the user add, rename, delete and
 * edit them, with the selected configuration's parameter values in a two-column grid. Every edit
 * goes straight into the net's configuration collection. The list holds only a copy of the names
 * and is rebuilt from the collection after each structural change, so list positions and
 * collection positions match. Initialize must run before any user event, since the handlers read
 * the net, the form and the collection it stores. "Use" makes the selection the net's current
 * configuration and hands it to the form's transition rates control for re-evaluation.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PetriNetBase;
using PetriNetBase.Sensitivity;
using StochasticAnalysisComponent.Windows;

namespace StochasticAnalysisComponent.Controls
{
    /// <summary>
    /// Edits the named sets of sensitivity parameter values. "Use" makes the selected set the
    /// net's current configuration and re-evaluates the transition rates with it.
    /// </summary>
    public class SensitivityConfigurationsControl : UserControl, ISettingsControl
    {
        private PetriNet net;
        private RewardAndSensitivitySettingsForm mainForm;
        /// <summary>
        /// Set by Initialize from the net; additions, removals and renames act on this collection
        /// directly.
        /// </summary>
        private SensitivityConfigurationCollection collection;

        private readonly ListBox lbConfigurations;
        private readonly TextBox tbName;
        private readonly DataGridView gridValues;
        private readonly Label lblCurrent;
        private readonly Label lblError;
        private readonly Button btnDelete;
        private readonly Button btnSetName;
        private readonly Button btnUse;

        public SensitivityConfigurationsControl()
        {
            lbConfigurations = new ListBox { Location = new Point(8, 8), Size = new Size(200, 300), IntegralHeight = false };
            var btnAdd = new Button { Name = "btnAddConfiguration", Text = "Add", Location = new Point(8, 315) };
            btnDelete = new Button { Name = "btnDeleteConfiguration", Text = "Delete", Location = new Point(90, 315) };
            tbName = new TextBox { Name = "tbConfigurationName", Location = new Point(270, 8), Width = 280 };
            btnSetName = new Button { Name = "btnSetConfigurationName", Text = "Set Name", Location = new Point(560, 7) };
            // Rows are filled only by ShowCurrent, and users can edit values but cannot add or
            // remove rows, so the rows match the bindings of the selected configuration.
            gridValues = new DataGridView { Name = "gridValues", Location = new Point(218, 40), Size = new Size(417, 200), AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
            gridValues.Columns.Add("Parameter", "Parameter");
            gridValues.Columns.Add("Value", "Value");
            // Parameter names are fixed; only the Value column can be edited, which
            // gridValues_CellEndEdit relies on when it reads cell 1.
            gridValues.Columns[0].ReadOnly = true;
            btnUse = new Button { Name = "btnUseConfiguration", Text = "Use", Location = new Point(560, 250) };
            lblCurrent = new Label { Location = new Point(218, 255), Size = new Size(330, 20) };
            lblError = new Label { ForeColor = Color.Red, Location = new Point(218, 280), Size = new Size(417, 40) };

            lbConfigurations.SelectedIndexChanged += (s, e) => ShowCurrent();
            btnAdd.Click += btnAdd_Click;
            btnDelete.Click += btnDelete_Click;
            btnSetName.Click += btnSetName_Click;
            btnUse.Click += btnUse_Click;
            gridValues.CellEndEdit += gridValues_CellEndEdit;

            Controls.Add(new Label { Text = "Name:", Location = new Point(218, 11), AutoSize = true });
            Controls.AddRange(new Control[] { lbConfigurations, btnAdd, btnDelete, tbName, btnSetName, gridValues, btnUse, lblCurrent, lblError });
        }

        /// <summary>
        /// Null when nothing is selected; otherwise the configuration at the same position as the
        /// list entry.
        /// </summary>
        private SensitivityConfiguration Current
        {
            get { return lbConfigurations.SelectedIndex < 0 ? null : collection[lbConfigurations.SelectedIndex]; }
        }

        public void Initialize(PetriNet net, RewardAndSensitivitySettingsForm mainForm)
        {
            this.net = net;
            this.mainForm = mainForm;
            collection = net.SensitivityConfigurationCollection;
            RefreshConfigurations();
        }

        /// <summary>
        /// Shows the list again, e.g. after the parameters changed.
        /// </summary>
        public void RefreshConfigurations()
        {
            // Read before rebinding, since replacing the data source changes the selection.
            int index = lbConfigurations.SelectedIndex;
            lbConfigurations.DataSource = null;
            lbConfigurations.DataSource = collection.Select(c => c.Name).ToList();
            // Keeps the old position, clamped into range: index 5 with 3 entries gives Min(5, 2) =
            // 2, index -1 with 3 entries gives Max(-1, 0) = 0, and an empty collection gives -1.
            lbConfigurations.SelectedIndex = Math.Min(Math.Max(index, collection.Count > 0 ? 0 : -1), collection.Count - 1);
            // Called directly because setting an unchanged index raises no SelectedIndexChanged,
            // yet the grid and labels must still be reloaded.
            ShowCurrent();
        }

        private void ShowCurrent()
        {
            var current = Current;
            tbName.Text = current == null ? "" : current.Name;
            gridValues.Rows.Clear();
            if (current != null)
            {
                foreach (var binding in current.ParameterValues)
                {
                    // Written in the invariant culture, the same culture gridValues_CellEndEdit
                    // parses with.
                    gridValues.Rows.Add(binding.ParameterName, binding.ParameterValue.ToString(CultureInfo.InvariantCulture));
                }
            }
            // The active configuration may differ from the selected one; with none active the
            // label reads "default values".
            lblCurrent.Text = "Current: " + (net.CurrentSensitivityConfiguration == null ? "default values" : net.CurrentSensitivityConfiguration.Name);
            lblError.Text = "";
            // Disabled with no selection, so the handlers below can use Current without a null
            // check.
            foreach (Control c in new Control[] { tbName, btnDelete, btnSetName, btnUse, gridValues })
            {
                c.Enabled = current != null;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string name = "Configuration1";
            // With Configuration1 and Configuration2 taken, the loop tests both and settles on
            // Configuration3.
            for (int i = 2; collection.Any(c => c.Name == name); i++)
            {
                name = "Configuration" + i;
            }
            collection.Add(new SensitivityConfiguration(net.SensitivityNetParameterCollection.GetDefaultValues()) { Name = name });
            // With the selection cleared, RefreshConfigurations selects the first entry; the line
            // after it then moves the selection to the new last entry, which reloads the grid.
            lbConfigurations.SelectedIndex = -1;
            RefreshConfigurations();
            lbConfigurations.SelectedIndex = collection.Count - 1;
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Deleting the active configuration leaves the net with no current configuration
            // instead of one that is no longer in the collection.
            if (net.CurrentSensitivityConfiguration == Current)
            {
                net.CurrentSensitivityConfiguration = null;
            }
            collection.RemoveAt(lbConfigurations.SelectedIndex);
            RefreshConfigurations();
        }

        private void btnSetName_Click(object sender, EventArgs e)
        {
            string name = tbName.Text.Trim();
            // Current is excluded so a configuration may keep its own name; the comparison is
            // case-sensitive.
            if (name == "" || collection.Any(c => c != Current && c.Name == name))
            {
                lblError.Text = "The name is empty or already taken!";
                return;
            }
            Current.Name = name;
            RefreshConfigurations();
        }

        private void gridValues_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var row = gridValues.Rows[e.RowIndex];
            double value;
            // NumberStyles.Any with the invariant culture accepts "1e3" or "-0.5", and reads a
            // comma as a group separator, so "1,5" becomes 15.
            if (!double.TryParse(Convert.ToString(row.Cells[1].Value), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                lblError.Text = "The value is not a number!";
                // The cell keeps the typed text while the configuration keeps its previous value.
                return;
            }
            lblError.Text = "";
            Current[(string)row.Cells[0].Value] = value;
        }

        private void btnUse_Click(object sender, EventArgs e)
        {
            // Makes the selection active, has the rates control re-evaluate with it, and then
            // refreshes the Current label.
            net.CurrentSensitivityConfiguration = Current;
            mainForm.TransitionRatesControl.CurrentVariableConfigurationChanged(Current);
            ShowCurrent();
        }
    }
}

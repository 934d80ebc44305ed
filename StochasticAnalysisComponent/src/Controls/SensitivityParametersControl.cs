/*
 * Lists the net's sensitivity parameters and edits the selected one's name, description and
 * default value, keeping the rest of the settings form in step. Adding a parameter gives it the
 * value 1 in every configuration; deleting removes its bindings from every configuration and from
 * the rate functions; renaming rewrites those bindings and rate functions to the new name. After
 * each change the list is rebound from the collection, so list and collection positions match, and
 * the form is asked to refresh the rates tab's variable list and the configurations tab.
 * Initialize must run before any user event.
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
    /// Edits the net's sensitivity parameters (name, description, default value). Renaming or
    /// deleting a parameter rewrites the rate functions and the configurations that use it.
    /// </summary>
    public class SensitivityParametersControl : UserControl, ISettingsControl
    {
        private PetriNet net;
        private RewardAndSensitivitySettingsForm mainForm;
        private SensitivityNetParameterCollection collection;

        private readonly ListBox lbParameters;
        private readonly TextBox tbName;
        private readonly TextBox tbDescription;
        private readonly TextBox tbDefault;
        private readonly Label lblError;
        private readonly Button btnApply;
        private readonly Button btnDelete;

        public SensitivityParametersControl()
        {
            lbParameters = new ListBox { Location = new Point(8, 8), Size = new Size(200, 300), IntegralHeight = false };
            var btnAdd = new Button { Name = "btnAddParameter", Text = "Add", Location = new Point(8, 315) };
            btnDelete = new Button { Name = "btnDeleteParameter", Text = "Delete", Location = new Point(90, 315) };
            tbName = new TextBox { Name = "tbParameterName", Location = new Point(310, 8), Width = 250 };
            tbDescription = new TextBox { Name = "tbParameterDescription", Location = new Point(310, 40), Width = 250 };
            tbDefault = new TextBox { Name = "tbParameterDefault", Location = new Point(310, 72), Width = 250 };
            btnApply = new Button { Name = "btnApplyParameter", Text = "Apply", Location = new Point(485, 104) };
            lblError = new Label { ForeColor = Color.Red, Location = new Point(218, 140), Size = new Size(400, 40) };

            lbParameters.SelectedIndexChanged += (s, e) => ShowCurrent();
            btnAdd.Click += btnAdd_Click;
            btnDelete.Click += btnDelete_Click;
            btnApply.Click += btnApply_Click;

            Controls.Add(new Label { Text = "Name:", Location = new Point(218, 11), AutoSize = true });
            Controls.Add(new Label { Text = "Description:", Location = new Point(218, 43), AutoSize = true });
            Controls.Add(new Label { Text = "Default value:", Location = new Point(218, 75), AutoSize = true });
            Controls.AddRange(new Control[] { lbParameters, btnAdd, btnDelete, tbName, tbDescription, tbDefault, btnApply, lblError });
        }

        private SensitivityNetParameter Current
        {
            // Null when nothing is selected; otherwise the parameter at the same position as the
            // list entry.
            get { return lbParameters.SelectedIndex < 0 ? null : collection[lbParameters.SelectedIndex]; }
        }

        public void Initialize(PetriNet net, RewardAndSensitivitySettingsForm mainForm)
        {
            this.net = net;
            this.mainForm = mainForm;
            collection = net.SensitivityNetParameterCollection;
            // Selects the first parameter, or nothing when the collection is empty.
            RebindList(collection.Count > 0 ? 0 : -1);
        }

        /// <summary>
        /// Does no clamping: callers must pass a value from -1 to Count - 1.
        /// </summary>
        private void RebindList(int index)
        {
            lbParameters.DataSource = null;
            lbParameters.DataSource = collection.Select(p => p.Name).ToList();
            lbParameters.SelectedIndex = index;
            ShowCurrent();
        }

        private void ShowCurrent()
        {
            var current = Current;
            tbName.Text = current == null ? "" : current.Name;
            tbDescription.Text = current == null ? "" : current.Description;
            // Shown in the invariant culture, the same culture btnApply_Click parses with.
            tbDefault.Text = current == null ? "" : current.DefaultValue.ToString(CultureInfo.InvariantCulture);
            lblError.Text = "";
            // Disabled with no selection, so the Apply and Delete handlers can use Current without
            // a null check.
            foreach (Control c in new Control[] { tbName, tbDescription, tbDefault, btnApply, btnDelete })
            {
                c.Enabled = current != null;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string name = "p1";
            // With p1 and p3 taken, the loop rejects p1, then tries p2 and stops there.
            for (int i = 2; collection.Any(p => p.Name == name); i++)
            {
                name = "p" + i;
            }
            collection.Add(new SensitivityNetParameter { Name = name, Description = "", DefaultValue = 1 });
            // Each configuration gets a binding for the new parameter, set to the same value 1 as
            // its default.
            foreach (var configuration in net.SensitivityConfigurationCollection)
            {
                configuration[name] = 1;
            }
            RebindList(collection.Count - 1);
            mainForm.RefreshControl(ControlToUpdate.SensitivityVariables);
            mainForm.RefreshControl(ControlToUpdate.SensitivityConfigurations);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            var parameter = Current;
            // Read before removal, to select a neighbouring entry afterwards.
            int index = lbParameters.SelectedIndex;
            collection.Remove(parameter);
            foreach (var configuration in net.SensitivityConfigurationCollection)
            {
                // parameter still refers to the removed object, so its name serves to drop the
                // bindings and the rate-function uses.
                configuration.ParameterValues.RemoveAll(b => b.ParameterName == parameter.Name);
            }
            mainForm.TransitionRatesControl.DeleteVariableFromRateFunctions(parameter.Name);
            // Deleting the last of three (index 2) selects Min(2, 1) = 1; deleting the only
            // parameter gives -1, an empty selection.
            RebindList(Math.Min(index, collection.Count - 1));
            mainForm.RefreshControl(ControlToUpdate.SensitivityVariables);
            mainForm.RefreshControl(ControlToUpdate.SensitivityConfigurations);
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            var parameter = Current;
            string name = tbName.Text.Trim();
            double value;
            // Both checks run before anything is written, so rejected input leaves the parameter
            // unchanged.
            if (!double.TryParse(tbDefault.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                lblError.Text = "The default value is not a number!";
                return;
            }
            // The parameter itself is excluded, so applying with an unchanged name passes; the
            // comparison is case-sensitive.
            if (name == "" || collection.Any(p => p != parameter && p.Name == name))
            {
                lblError.Text = "The name is empty or already taken!";
                return;
            }
            string oldName = parameter.Name;
            parameter.Name = name;
            parameter.Description = tbDescription.Text;
            parameter.DefaultValue = value;
            if (oldName != name)
            {
                // Renames the bindings in every configuration that used the old name, keeping
                // their values.
                foreach (var binding in net.SensitivityConfigurationCollection.SelectMany(c => c.ParameterValues).Where(b => b.ParameterName == oldName))
                {
                    binding.ParameterName = name;
                }
                mainForm.TransitionRatesControl.RenameVariablesInRateFunctions(oldName, name);
            }
            // Re-evaluates the rates with the active configuration, since the name or the default
            // may have changed.
            mainForm.TransitionRatesControl.CurrentVariableConfigurationChanged(net.CurrentSensitivityConfiguration);
            // The argument is read before RebindList clears the data source, so the same parameter
            // stays selected.
            RebindList(lbParameters.SelectedIndex);
            mainForm.RefreshControl(ControlToUpdate.SensitivityVariables);
            mainForm.RefreshControl(ControlToUpdate.SensitivityConfigurations);
        }
    }
}

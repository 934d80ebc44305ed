/*
 * Edits the state reward configurations of a Petri net: a list box picks the current
 * configuration, and two tables show its CTL-based rewards and its place-rate and
 * transition-impulse rewards. Each definition has a row object that owns its controls and is
 * cached per configuration name in two dictionaries. GenerateTables rebuilds both tables from
 * those lists for the current configuration. Every handler updates the row, the model object in
 * the configuration and the sets of available and used element names together. Initialize must run
 * before Start, which builds the row caches and then binds the list; the binding flag mutes list
 * and name events while the list is rebound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using MDDAnalysisComponent;
using PetriNetBase;
using PetriNetBase.Reward;
using StochasticAnalysisComponent.Windows;

namespace StochasticAnalysisComponent.Controls {
	public partial class RewardConfigurationsControl : UserControl {
		/// <summary>
		/// One CTL reward row of five controls. Every control's Tag points back to the row, so a
		/// shared handler can recover the row from the clicked sender. Guid is the Guid of the
		/// matching CtlReward and is how handlers find that reward in the model.
		/// </summary>
		private class CtlDefinitionRow {
			private readonly EventHandler ctlEditHandler;
			private readonly EventHandler expressionEditHandler;
			private readonly EventHandler removeHandler;
			/// <summary>
			/// Shared by all CTL rows, so tab indexes keep rising across every row created; the
			/// designer's controls use small indexes, so new controls tab after them.
			/// </summary>
			private static int tabCount = 1000;

			public CtlDefinitionRow(Guid guid, EventHandler ctlEditHandler, EventHandler expressionEditHandler, EventHandler removeHandler, string ctlText = "", string expressionText = "") {
				this.ctlEditHandler = ctlEditHandler;
				this.expressionEditHandler = expressionEditHandler;
				this.removeHandler = removeHandler;
				Guid = guid;
				CtlTextBox = GetTextBox(ctlText);
				CtlEditButton = GetEditButton(ctlEditHandler);
				ExpressionTextBox = GetTextBox(expressionText);
				ExpressionEditButton = GetEditButton(expressionEditHandler);
				RemoveButton = GetRemoveButton();
			}

			private Button GetRemoveButton() {
				var button = new Button {
					Size = new Size(23, 23),
					TabIndex = tabCount++,
					Text = "-",
					UseVisualStyleBackColor = true,
					Tag = this
				};
				button.Click += removeHandler;
				return button;
			}

			private Button GetEditButton(EventHandler handler) {
				var button = new Button {
					Size = new Size(25, 23),
					TabIndex = tabCount++,
					Text = "...",
					UseVisualStyleBackColor = true,
					Tag = this
				};
				button.Click += handler;
				return button;
			}

			private TextBox GetTextBox(string text) {
				return new TextBox {
					Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right),
					ReadOnly = true,
					TabIndex = tabCount++,
					Text = text,
					Tag = this
				};
			}

			public Guid Guid { get; private set; }
			public TextBox CtlTextBox { get; private set; }
			public Button CtlEditButton { get; private set; }
			public TextBox ExpressionTextBox { get; private set; }
			public Button ExpressionEditButton { get; private set; }
			public Button RemoveButton { get; private set; }

			/// <summary>
			/// Detaches the handlers attached at construction. It does not dispose or remove the
			/// controls, which GenerateTables drops from the table on its next rebuild.
			/// </summary>
			public void CleanUp() {
				CtlEditButton.Click -= ctlEditHandler;
				ExpressionEditButton.Click -= expressionEditHandler;
				RemoveButton.Click -= removeHandler;
			}

			/// <summary>
			/// Rows compare by Guid, so List.Remove in the handlers finds the row by its Guid.
			/// </summary>
			protected bool Equals(CtlDefinitionRow other) {
				return Guid.Equals(other.Guid);
			}

			public override bool Equals(object obj) {
				if (ReferenceEquals(null, obj)) return false;
				if (ReferenceEquals(this, obj)) return true;
				if (obj.GetType() != GetType()) return false;
				return Equals((CtlDefinitionRow) obj);
			}

			public override int GetHashCode() {
				return Guid.GetHashCode();
			}
		}


		/// <summary>
		/// One place or transition reward row. Its Guid is new for each row and is not tied to the
		/// model; handlers find the model reward by the text in ElementNameTextBox instead. Which
		/// model list a row edits depends only on the handlers passed in.
		/// </summary>
		private class ElementDefinitionRow {
			private readonly EventHandler editHandler;
			private readonly EventHandler removeHandler;
			/// <summary>
			/// A separate counter from the CTL rows, also starting at 1000; the two tables sit in
			/// different panels.
			/// </summary>
			private static int tabCount = 1000;

			public ElementDefinitionRow(EventHandler editHandler, EventHandler removeHandler, string elementName = "", string scaleFactor = "") {
				this.editHandler = editHandler;
				this.removeHandler = removeHandler;
				Guid = Guid.NewGuid();
				ElementNameTextBox = GetTextBox(elementName);
				ScaleFactorTextBox = GetTextBox(scaleFactor);
				EditButton = GetEditButton();
				RemoveButton = GetRemoveButton();
			}

			public Guid Guid { get; private set; }
			public TextBox ElementNameTextBox { get; private set; }
			public TextBox ScaleFactorTextBox { get; private set; }
			public Button EditButton { get; private set; }
			public Button RemoveButton { get; private set; }

			private TextBox GetTextBox(string text) {
				return new TextBox {
					Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right),
					ReadOnly = true,
					TabIndex = tabCount++,
					Text = text,
					Tag = this
				};
			}

			private Button GetRemoveButton() {
				var button = new Button {
					Size = new Size(23, 23),
					TabIndex = tabCount++,
					Text = "-",
					UseVisualStyleBackColor = true,
					Tag = this
				};
				button.Click += removeHandler;
				return button;
			}

			private Button GetEditButton() {
				var button = new Button {
					Size = new Size(25, 23),
					TabIndex = tabCount++ ,
					Text = "...",
					UseVisualStyleBackColor = true,
					Tag = this
				};
				button.Click += editHandler;
				return button;
			}

			public void CleanUp() {
				EditButton.Click -= editHandler;
				RemoveButton.Click -= removeHandler;
			}

			protected bool Equals(ElementDefinitionRow other) {
				return Guid.Equals(other.Guid);
			}

			public override bool Equals(object obj) {
				if (ReferenceEquals(null, obj)) return false;
				if (ReferenceEquals(this, obj)) return true;
				if (obj.GetType() != GetType()) return false;
				return Equals((ElementDefinitionRow) obj);
			}

			public override int GetHashCode() {
				return Guid.GetHashCode();
			}
		}

		/// <summary>
		/// Its ComplexRewardConfigurationControl is told about every add, remove and rename so that
		/// complex reward expressions stay in step.
		/// </summary>
		private RewardAndSensitivitySettingsForm mainSettings;

		private StateRewardConfigurationCollection collection;
		/// <summary>
		/// The configuration shown in the tables, or null when none is selected. Handlers that use
		/// current.ConfigurationName as a key rely on the buttons that reach them being disabled
		/// while it is null.
		/// </summary>
		private StateRewardConfiguration current;
		/// <summary>
		/// True while RebindList resets the list box, so the SelectedIndexChanged and TextChanged
		/// handlers ignore the events it raises.
		/// </summary>
		private bool binding;
		private bool generating;
		private PetriNet net;
		/// <summary>
		/// Hierarchical names of places not yet used by the current configuration. This set and the
		/// three below are recomputed by SetAvailableElements on every GenerateTables call.
		/// </summary>
		private HashSet<string> availablePlaces;
		private HashSet<string> availableTransitions;
		private HashSet<string> usedPlaces;
		private HashSet<string> usedTransitions;

		/// <summary>
		/// Keyed by configuration name. Every configuration in the collection must have an entry
		/// here, or GenerateTables throws KeyNotFoundException, and a rename must move the entry.
		/// </summary>
		private readonly Dictionary<string, List<CtlDefinitionRow>> ctlDefinitions;
		private readonly Dictionary<string, List<ElementDefinitionRow>> elementDefinitions;

		public RewardConfigurationsControl() {
			InitializeComponent();

			// Right padding equal to a scroll bar's width keeps the AutoScroll bar from covering
			// the last column of each table.
			int padding = SystemInformation.VerticalScrollBarWidth;
			tlpCtlDefinitions.Padding = new Padding(0, 0, padding, 0);
			tlpElementDefinitions.Padding = new Padding(0, 0, padding, 0);
			ctlDefinitions = new Dictionary<string, List<CtlDefinitionRow>>();
			elementDefinitions = new Dictionary<string, List<ElementDefinitionRow>>();
		}

		/// <summary>
		/// Stores the net and form and selects the first configuration, or none if the collection
		/// is empty. Passing null to SetAvailableElements marks every place and transition as
		/// available. The button states set here are overwritten by RebindList when Start runs.
		/// </summary>
		public void Initialize(RewardAndSensitivitySettingsForm mainForm, PetriNet petriNet) {
			net = petriNet;
			mainSettings = mainForm;
			collection = petriNet.StateRewardConfigurationCollection;
			SetAvailableElements(null);
			current = collection.Count > 0 ? collection[0] : null;
			btnAddPlace.Enabled = availablePlaces.Count > 0;
			btnAddTransition.Enabled = availableTransitions.Count > 0;
		}

		private void RebindList() {
			binding = true;
			// -1 when nothing is selected or current is no longer in the collection; the list box
			// then shows no selection and the editing buttons are disabled.
			int index = current == null ? -1 : collection.IndexOf(current);
			bool enabled = index >= 0;
			// A fresh copy makes the list box re-read the collection. Under Mono the same collection
			// keeps its old position, out of range once an item was removed.
			lbRewardConfigurations.DataSource = null;
			lbRewardConfigurations.DataSource = collection.ToList();
			lbRewardConfigurations.DisplayMember = "ConfigurationName";
			// Setting SelectedIndex raises SelectedIndexChanged, which binding makes the handler
			// ignore, so current is not replaced here.
			lbRewardConfigurations.SelectedIndex = index;
			btnRemoveReward.Enabled = enabled;
			btnAddCtl.Enabled = enabled;
			btnAddPlace.Enabled = enabled && availablePlaces.Count > 0;
			btnAddTransition.Enabled = enabled & availableTransitions.Count > 0;
			binding = false;
		}

		/// <summary>
		/// Clears both tables and refills them from the cached rows of current. The rows' controls
		/// are reused, not recreated, so their text and handlers survive the rebuild. When current
		/// is null only the name controls are reset.
		/// </summary>
		private void GenerateTables() {
			generating = true;
			// Recomputes the available and used sets from the model, so manual updates made to
			// them by handlers are replaced here whenever tables are rebuilt.
			SetAvailableElements(current);
			tlpCtlDefinitions.SuspendLayout();
			tlpCtlDefinitions.RowStyles.Clear();
			tlpCtlDefinitions.RowCount = 0;
			tlpCtlDefinitions.Controls.Clear();
			tlpCtlDefinitions.ResumeLayout(true);
			tlpElementDefinitions.SuspendLayout();
			tlpElementDefinitions.RowStyles.Clear();
			tlpElementDefinitions.RowCount = 0;
			tlpElementDefinitions.Controls.Clear();
			tlpElementDefinitions.ResumeLayout(true);
			if (current == null) {
				lblConfigName.Text = "Select a configuration";
				tbConfigName.Text = "";
				tbConfigName.Enabled = false;
				btnSetName.Enabled = false;
				lblConfigNameError.Visible = false;
				generating = false;
				return;
			}
			lblConfigName.Text = current.ConfigurationName;
			// When the text changes this raises TextChanged, which runs CheckName and updates the
			// error label and the Rename button.
			tbConfigName.Text = current.ConfigurationName;
			tbConfigName.Enabled = true;
			tlpCtlDefinitions.SuspendLayout();
			tlpElementDefinitions.SuspendLayout();
			// Row i of the table holds the i-th definition, so the table order follows the list
			// order. For example, with two CTL rows, rows 0 and 1 hold them and row 2 gets the
			// empty label below.
			var ctls = ctlDefinitions[current.ConfigurationName];
			for (int i = 0; i < ctls.Count; i++) {
				tlpCtlDefinitions.RowStyles.Add(new RowStyle(SizeType.AutoSize));
				tlpCtlDefinitions.Controls.Add(ctls[i].CtlTextBox, 0, i);
				tlpCtlDefinitions.Controls.Add(ctls[i].CtlEditButton, 1, i);
				tlpCtlDefinitions.Controls.Add(ctls[i].ExpressionTextBox, 2, i);
				tlpCtlDefinitions.Controls.Add(ctls[i].ExpressionEditButton, 3, i);
				tlpCtlDefinitions.Controls.Add(ctls[i].RemoveButton, 4, i);
			}
			tlpCtlDefinitions.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			// An empty Label fills one extra AutoSize row after the last definition.
			tlpCtlDefinitions.Controls.Add(new Label(), 0, ctls.Count);

			var elements = elementDefinitions[current.ConfigurationName];
			for (int i = 0; i < elements.Count; i++) {
				tlpElementDefinitions.RowStyles.Add(new RowStyle(SizeType.AutoSize));
				tlpElementDefinitions.Controls.Add(elements[i].ElementNameTextBox, 0, i);
				tlpElementDefinitions.Controls.Add(elements[i].ScaleFactorTextBox, 1, i);
				tlpElementDefinitions.Controls.Add(elements[i].EditButton, 2, i);
				tlpElementDefinitions.Controls.Add(elements[i].RemoveButton, 3, i);
			}
			tlpElementDefinitions.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tlpElementDefinitions.Controls.Add(new Label(), 0, elements.Count);
			tlpCtlDefinitions.ResumeLayout(true);
			tlpElementDefinitions.ResumeLayout(true);

			generating = false;
		}

		/// <summary>
		/// Builds the row cache for every configuration already in the net. Dictionary.Add throws
		/// if two configurations share a name or if this runs twice, so Start should be called
		/// once.
		/// </summary>
		private void CreateExistingConfigParts() {
			foreach (var stateRewardConfig in collection) {
				ctlDefinitions.Add(stateRewardConfig.ConfigurationName, new List<CtlDefinitionRow>());
				var ctlRows = ctlDefinitions[stateRewardConfig.ConfigurationName];
				foreach (var ctlReward in stateRewardConfig.CtlBasedRewards) {
					var newRow = new CtlDefinitionRow(ctlReward.Guid, CtlEditHandler, ExpressionEditHandler, CtlRemoveHandler, ctlReward.CtlExpression, ctlReward.RewardExpression);

					ctlRows.Add(newRow);
				}

				elementDefinitions.Add(stateRewardConfig.ConfigurationName, new List<ElementDefinitionRow>());
				var eleRows = elementDefinitions[stateRewardConfig.ConfigurationName];

				// Place rows come first and then transition rows in the same list; each row's
				// handlers decide which model list it edits. Scale factors are written with the
				// invariant culture so the later invariant double.Parse reads them back, for
				// example 0.5 stays "0.5".
				eleRows.AddRange((from placeRateReward in stateRewardConfig.PlaceRateRewards
								  select
									  new ElementDefinitionRow(PlaceEditHandler, PlaceRemoveHandler,
										  placeRateReward.ElementName, placeRateReward.ScaleFactor.ToString(CultureInfo.InvariantCulture))));

				eleRows.AddRange((from transitionReward in stateRewardConfig.TransitionImpulseRewards
								  select
									  new ElementDefinitionRow(TransitionEditHandler, TransitionRemoveHandler,
										  transitionReward.ElementName, transitionReward.ScaleFactor.ToString(CultureInfo.InvariantCulture))));
			}
		}

		/// <summary>
		/// Starts from all non-visual places and all transitions by hierarchical name, then moves
		/// each name that config already rewards from the available set to the used set. With null
		/// config, nothing is used.
		/// </summary>
		private void SetAvailableElements(StateRewardConfiguration config) {
			availablePlaces = new HashSet<string>(net.GetNonVisualPlaces().Select(p => p.HierarchicalName));
			availableTransitions = new HashSet<string>(net.GetTransitions().Select(t => t.HierarchicalName));
			usedPlaces = new HashSet<string>();
			usedTransitions = new HashSet<string>();
			if (config == null) {
				return;
			}
			foreach (SimpleReward n in config.PlaceRateRewards) {
				availablePlaces.Remove(n.ElementName);
				usedPlaces.Add(n.ElementName);
			}
			foreach (SimpleReward n in config.TransitionImpulseRewards) {
				availableTransitions.Remove(n.ElementName);
				usedTransitions.Add(n.ElementName);
			}
		}

		/// <summary>
		/// Row caches must exist before GenerateTables reads them, and RebindList then sets the
		/// list selection and button states.
		/// </summary>
		public void Start() {
			CreateExistingConfigParts();
			GenerateTables();
			RebindList();
		}

		/// <summary>
		/// Picks the first free name across both state and event configurations. For example, if
		/// "StateRewardConfiguration1" and "StateRewardConfiguration2" are taken, the loop tries 2,
		/// then 3, and stops at "StateRewardConfiguration3".
		/// </summary>
		private void btnAddReward_Click(object sender, EventArgs e) {
			string name = "StateRewardConfiguration1";
			int index = 2;
			while (collection.Any(c => c.ConfigurationName == name) || net.EventRewardConfigurationCollection.Any(c => c.ConfigurationName == name)) {
				name = "StateRewardConfiguration" + index++;
			}
			current = new StateRewardConfiguration(name);
			collection.Add(current);
			ctlDefinitions.Add(name, new List<CtlDefinitionRow>());
			elementDefinitions.Add(name, new List<ElementDefinitionRow>());

			// The complex reward control gets the union of state and event configurations, so it
			// sees every name that CheckName also guards.
			mainSettings.ComplexRewardConfigurationControl.RefreshRewardConfigs(
				collection.Union<RewardBase>(net.EventRewardConfigurationCollection));

			GenerateTables();
			RebindList();
		}

		/// <summary>
		/// Removes current and selects the configuration that takes its place. For example,
		/// removing index 2 of three selects index 1; removing index 1 of three keeps index 1, now
		/// the former third item; removing the only one gives -1 and no selection.
		/// </summary>
		private void btnRemoveReward_Click(object sender, EventArgs e) {
			int oldIndex = collection.IndexOf(current);
			// Must be worked out before RemoveAt, since Count shrinks afterwards.
			int newIndex = oldIndex == collection.Count - 1 ? oldIndex - 1 : oldIndex;
			collection.RemoveAt(oldIndex);
			// Handlers are detached before the cached rows are dropped along with the dictionary
			// entries.
			foreach (CtlDefinitionRow row in ctlDefinitions[current.ConfigurationName]) {
				row.CleanUp();
			}
			foreach (ElementDefinitionRow row in elementDefinitions[current.ConfigurationName]) {
				row.CleanUp();
			}
			ctlDefinitions.Remove(current.ConfigurationName);
			elementDefinitions.Remove(current.ConfigurationName);
			// Kept so the old name can still be passed on after current has moved to the new
			// selection.
			StateRewardConfiguration oldCurrent = current;
			current = newIndex >= 0 ? collection[newIndex] : null;
			mainSettings.ComplexRewardConfigurationControl.RefreshRewardConfigs(
				collection.Union<RewardBase>(net.EventRewardConfigurationCollection));
			mainSettings.ComplexRewardConfigurationControl.RemoveRewardConfigFromExpressions(oldCurrent.ConfigurationName);
			GenerateTables();
			RebindList();
		}

		/// <summary>
		/// Opens the CTL dialog and then the reward expression dialog. Cancelling either one adds
		/// nothing. The new row takes the reward's Guid, which links the row to the model entry.
		/// </summary>
		private void btnAddCtl_Click(object sender, EventArgs e) {
			var ctlForm = new FormCTLExpression {
				PetriNet = net,
				StartPosition = FormStartPosition.CenterParent
			};
			DialogResult ctlResult = ctlForm.ShowDialog(this);
			if (ctlResult != DialogResult.OK) {
				return;
			}
			var rewardForm = new RewardExpressionEditorForm(net, "");
			DialogResult rewardResult = rewardForm.ShowDialog(this);
			if (rewardResult != DialogResult.OK) {
				return;
			}
			var ctlRows = ctlDefinitions[current.ConfigurationName];
			var reward = new CtlReward {
				CtlExpression = ctlForm.Expression,
				RewardExpression = rewardForm.Expression
			};
			current.CtlBasedRewards.Add(reward);
			ctlRows.Add(new CtlDefinitionRow(reward.Guid, CtlEditHandler, ExpressionEditHandler, CtlRemoveHandler, ctlForm.Expression, rewardForm.Expression));
			GenerateTables();
		}

		/// <summary>
		/// Removes both the row and the CtlReward with the same Guid. Single throws if no reward or
		/// more than one has that Guid.
		/// </summary>
		private void CtlRemoveHandler(object sender, EventArgs eventArgs) {
			var ctlRow = (CtlDefinitionRow)((Button)sender).Tag;
			ctlRow.CleanUp();
			ctlDefinitions[current.ConfigurationName].Remove(ctlRow);
			current.CtlBasedRewards.Remove(current.CtlBasedRewards.Single(r => r.Guid == ctlRow.Guid));
			GenerateTables();
		}

		/// <summary>
		/// Changes the text box in place and the matching model reward, so no table rebuild is
		/// needed.
		/// </summary>
		private void ExpressionEditHandler(object sender, EventArgs eventArgs) {
			var ctlRow = (CtlDefinitionRow)((Button)sender).Tag;
			var rewardForm = new RewardExpressionEditorForm(net, ctlRow.ExpressionTextBox.Text);
			DialogResult rewardResult = rewardForm.ShowDialog(this);
			if (rewardResult != DialogResult.OK) {
				return;
			}
			ctlRow.ExpressionTextBox.Text = rewardForm.Expression;
			current.CtlBasedRewards.Single(r => r.Guid == ctlRow.Guid).RewardExpression = rewardForm.Expression;
		}

		/// <summary>
		/// Opens the CTL dialog preloaded with the row's expression and writes the result to both
		/// the text box and the model reward.
		/// </summary>
		private void CtlEditHandler(object sender, EventArgs eventArgs) {
			var ctlRow = (CtlDefinitionRow)((Button)sender).Tag;
			var ctlForm = new FormCTLExpression {
				PetriNet = net,
				Expression = ctlRow.CtlTextBox.Text,
				StartPosition = FormStartPosition.CenterParent
			};
			DialogResult ctlResult = ctlForm.ShowDialog(this);
			if (ctlResult != DialogResult.OK) {
				return;
			}
			ctlRow.CtlTextBox.Text = ctlForm.Expression;
			current.CtlBasedRewards.Single(r => r.Guid == ctlRow.Guid).CtlExpression = ctlForm.Expression;
		}

		/// <summary>
		/// The dialog offers only unused places. The place is found by hierarchical name to store
		/// its Id with the reward. double.Parse throws FormatException if the multiplier text does
		/// not parse.
		/// </summary>
		private void btnAddPlace_Click(object sender, EventArgs e) {
			var form = new ElementRewardEditorForm(availablePlaces.ToList(), "", "");
			DialogResult result = form.ShowDialog(this);
			if (result == DialogResult.OK) {
				var elementRows = elementDefinitions[current.ConfigurationName];
				var place = net.GetNonVisualPlaces().First(p => p.HierarchicalName == form.SelectedElement);
				var newRow = new ElementDefinitionRow(PlaceEditHandler, PlaceRemoveHandler, form.SelectedElement, form.SetMultiplier);
				elementRows.Add(newRow);
				availablePlaces.Remove(form.SelectedElement);
				usedPlaces.Add(form.SelectedElement);
				current.PlaceRateRewards.Add(new SimpleReward {
					ElementId = place.Id, ElementName = form.SelectedElement,
					ScaleFactor = double.Parse(form.SetMultiplier, NumberStyles.Any, CultureInfo.InvariantCulture)
				});
				GenerateTables();
				btnAddPlace.Enabled = availablePlaces.Count > 0;
			}
		}

		/// <summary>
		/// Finds the model reward by the row's element name; Single needs exactly one match, and
		/// the checks on available names keep a place used once per configuration.
		/// </summary>
		private void PlaceRemoveHandler(object sender, EventArgs eventArgs) {
			var def = (ElementDefinitionRow)((Button)sender).Tag;
			def.CleanUp();
			elementDefinitions[current.ConfigurationName].Remove(def);
			current.PlaceRateRewards.Remove(current.PlaceRateRewards.Single(r => r.ElementName == def.ElementNameTextBox.Text));
			usedPlaces.Remove(def.ElementNameTextBox.Text);
			availablePlaces.Add(def.ElementNameTextBox.Text);
			btnAddPlace.Enabled = availablePlaces.Count > 0;
			GenerateTables();
		}

		/// <summary>
		/// The choices are the unused places plus the row's own place, so the user may keep the
		/// current element and change only the factor.
		/// </summary>
		private void PlaceEditHandler(object sender, EventArgs eventArgs) {
			var def = (ElementDefinitionRow)((Button)sender).Tag;
			var places = new HashSet<string>(availablePlaces);
			places.Add(def.ElementNameTextBox.Text);
			var form = new ElementRewardEditorForm(places.ToList(), def.ElementNameTextBox.Text, def.ScaleFactorTextBox.Text);
			DialogResult result = form.ShowDialog(this);
			if (result != DialogResult.OK) {
				return;
			}

			string old = def.ElementNameTextBox.Text;
			string newName = form.SelectedElement;
			def.ElementNameTextBox.Text = form.SelectedElement;
			def.ScaleFactorTextBox.Text = form.SetMultiplier;
			SimpleReward reward = current.PlaceRateRewards.First(r => r.ElementName == old);
			reward.ElementName = newName;
			reward.ElementId = net.GetNonVisualPlaces().First(p => p.HierarchicalName == newName).Id;
			reward.ScaleFactor = double.Parse(form.SetMultiplier, NumberStyles.Any, CultureInfo.InvariantCulture);
			// The order makes keeping the same element work: with old and newName both "P1", P1 is
			// first made available, then removed again and marked used. No GenerateTables runs
			// here, so these manual updates are what keep the sets right.
			usedPlaces.Remove(old);
			availablePlaces.Add(old);
			availablePlaces.Remove(newName);
			usedPlaces.Add(newName);
		}

		/// <summary>
		/// Same as adding a place, but against transitions and TransitionImpulseRewards.
		/// </summary>
		private void btnAddTransition_Click(object sender, EventArgs e) {
			var form = new ElementRewardEditorForm(availableTransitions.ToList(), "", "");
			DialogResult result = form.ShowDialog(this);
			if (result == DialogResult.OK) {
				var elementRows = elementDefinitions[current.ConfigurationName];
				var transition = net.GetTransitions().First(t => t.HierarchicalName == form.SelectedElement);
				elementRows.Add(new ElementDefinitionRow(TransitionEditHandler, TransitionRemoveHandler, form.SelectedElement, form.SetMultiplier));
				availableTransitions.Remove(form.SelectedElement);
				usedTransitions.Add(form.SelectedElement);
				current.TransitionImpulseRewards.Add(new SimpleReward {
					ElementId = transition.Id, ElementName = form.SelectedElement,
					ScaleFactor = double.Parse(form.SetMultiplier, NumberStyles.Any, CultureInfo.InvariantCulture)
				});
				GenerateTables();
				btnAddTransition.Enabled = availableTransitions.Count > 0;
			}
		}

		/// <summary>
		/// Mirrors PlaceRemoveHandler for transitions; the row's name selects the single matching
		/// impulse reward.
		/// </summary>
		private void TransitionRemoveHandler(object sender, EventArgs eventArgs) {
			var def = (ElementDefinitionRow)((Button)sender).Tag;
			def.CleanUp();
			elementDefinitions[current.ConfigurationName].Remove(def);
			current.TransitionImpulseRewards.Remove(current.TransitionImpulseRewards.Single(r => r.ElementName == def.ElementNameTextBox.Text));
			usedTransitions.Remove(def.ElementNameTextBox.Text);
			availableTransitions.Add(def.ElementNameTextBox.Text);
			btnAddTransition.Enabled = availableTransitions.Count > 0;
			GenerateTables();
		}

		/// <summary>
		/// Mirrors PlaceEditHandler: the row's own transition is added to the choices, and the sets
		/// are updated in the same order so an unchanged name stays used.
		/// </summary>
		private void TransitionEditHandler(object sender, EventArgs eventArgs) {
			var def = (ElementDefinitionRow)((Button)sender).Tag;
			var transitions = new HashSet<string>(availableTransitions);
			transitions.Add(def.ElementNameTextBox.Text);
			var form = new ElementRewardEditorForm(transitions.ToList(), def.ElementNameTextBox.Text, def.ScaleFactorTextBox.Text);
			DialogResult result = form.ShowDialog(this);
			if (result != DialogResult.OK) {
				return;
			}
			string old = def.ElementNameTextBox.Text;
			string newName = form.SelectedElement;
			def.ElementNameTextBox.Text = form.SelectedElement;
			def.ScaleFactorTextBox.Text = form.SetMultiplier;
			SimpleReward reward = current.TransitionImpulseRewards.First(r => r.ElementName == old);
			reward.ElementName = newName;
			reward.ElementId = net.GetTransitions().First(t => t.HierarchicalName == newName).Id;
			reward.ScaleFactor = double.Parse(form.SetMultiplier, NumberStyles.Any, CultureInfo.InvariantCulture);
			usedTransitions.Remove(old);
			availableTransitions.Add(old);
			availableTransitions.Remove(newName);
			usedTransitions.Add(newName);
		}
		
		/// <summary>
		/// The list box's data is a copy of the collection in the same order, so the selected index
		/// indexes the collection directly.
		/// </summary>
		private void lbRewardConfigurations_SelectedIndexChanged(object sender, EventArgs e) {
			if (binding) {
				return;
			}
			int index = lbRewardConfigurations.SelectedIndex;
			current = index == -1 ? null : collection[index];
			btnRemoveReward.Enabled = current != null;
			GenerateTables();
			// Set after GenerateTables because that call recomputes the available sets for the new
			// current.
			btnAddPlace.Enabled = current != null && availablePlaces.Count > 0;
			btnAddTransition.Enabled = current != null && availableTransitions.Count > 0;
		}

		/// <summary>
		/// Renames current after CheckName accepts the text. An unchanged name returns early,
		/// before the dictionary moves, because removing and re-adding the same key would be
		/// pointless.
		/// </summary>
		private void btnSetName_Click(object sender, EventArgs e) {
			if (!CheckName(tbConfigName.Text)) {
				return;
			}
			string oldName = current.ConfigurationName;
			if (oldName == tbConfigName.Text) {
				return;
			}
			// Both row caches move to the new key, or later lookups by current.ConfigurationName
			// would fail.
			var ctls = ctlDefinitions[oldName];
			ctlDefinitions.Remove(oldName);
			ctlDefinitions.Add(tbConfigName.Text, ctls);
			var eles = elementDefinitions[oldName];
			elementDefinitions.Remove(oldName);
			elementDefinitions.Add(tbConfigName.Text, eles);
			current.ConfigurationName = tbConfigName.Text;
			mainSettings.ComplexRewardConfigurationControl.RenameConfigurationInRewads(oldName, current.ConfigurationName);
			mainSettings.ComplexRewardConfigurationControl.RefreshRewardConfigs(
				collection.Union<RewardBase>(net.EventRewardConfigurationCollection));
			
			// Rebinding makes the list box show the new display name.
			RebindList();
		}

		/// <summary>
		/// A name passes when no other state configuration and no event configuration uses it.
		/// Current is excluded, so its own name passes. The result also drives the error label and
		/// the Rename button.
		/// </summary>
		private bool CheckName(string name) {
			bool ok = collection.Count(r => !r.Equals(current) && r.ConfigurationName == name) == 0;
			ok &= net.EventRewardConfigurationCollection.Count(r => r.ConfigurationName == name) == 0;
			lblConfigNameError.Visible = !ok;
			btnSetName.Enabled = ok;
			return ok;
		}

		private void tbConfigName_TextChanged(object sender, EventArgs e) {
			if (binding) {
				return;
			}
			CheckName(tbConfigName.Text);
		}
	}
}

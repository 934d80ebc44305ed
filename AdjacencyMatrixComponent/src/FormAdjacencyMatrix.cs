/*
 * Builds a read-only grid of a Petri net's places against its transitions, where each cell holds
 * the summed weights of transition-to-place edges minus place-to-transition edges. The net must be
 * assigned through PetriNetToAnalyze before the form loads, since every fill reads it. Loading,
 * the Transpose button and the property combo each rebuild the whole grid through FillGrid, which
 * reads the transponed flag and the combo selection to choose orientation and labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PetriNetBase;

namespace AdjacencyMatrixComponent
{
	public partial class FormAdjacencyMatrix : Form
	{
		/// <summary>
		/// When true, places become columns and transitions become rows; only the Transpose button
		/// toggles it.
		/// </summary>
		private bool transponed = false;

		private PetriNet pn;

		public PetriNet PetriNetToAnalyze
		{
			set { pn = value; }
		}

		public FormAdjacencyMatrix()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Walks every element and nets the weights of edges between this pair: place-to-transition
		/// subtracts and transition-to-place adds. Example: P→T weight 2 and T→P weight 1 give -1,
		/// and a pair with no edges gives 0.
		/// </summary>
		private int EdgeWeightsSum(Place place, Transition transition)
		{
			int ret = 0;

			foreach (Element e in pn.Elements)
			{
				if (e is Edge)
				{
					Edge edge = e as Edge;

					if (edge.Source == place && edge.Target == transition)
					{
						ret -= edge.Weight;
					}

					if (edge.Target == place && edge.Source == transition)
					{
						ret += edge.Weight;
					}
				}
			}

			return ret;
		}

		private void FillGrid()
		{
			try
			{
				List<Place> places = new List<Place>();
				List<Transition> transitions = new List<Transition>();

				// Row 0 and column 0 serve as headers because the grid's own headers are hidden,
				// so every matrix index is offset by one.
				dgAdjacencyMatrix.Columns.Clear();
				dgAdjacencyMatrix.Columns.Add("", "");
				dgAdjacencyMatrix.Rows.Add();

				dgAdjacencyMatrix.Rows[0].DefaultCellStyle.BackColor = SystemColors.Control;
				DataGridViewCellStyle cs = new DataGridViewCellStyle();
				cs.BackColor = SystemColors.Control;
				cs.Alignment = DataGridViewContentAlignment.MiddleCenter;
				dgAdjacencyMatrix.Columns[0].DefaultCellStyle = cs;

				dgAdjacencyMatrix.Rows[0].Cells[0].Value = " ";

				// One element kind supplies the columns and the other the rows, in element order;
				// the places and transitions lists keep that same order, so list index i maps to
				// grid index i + 1.
				if (!transponed)
				{
					foreach (Element e in pn.Elements)
					{
						if (e is Transition)
						{
							Transition t = e as Transition;
							transitions.Add(t);

							if (dgAdjacencyMatrix.Columns.Count == 0)
							{
								dgAdjacencyMatrix.Columns.Add("", "");
								dgAdjacencyMatrix.Rows[0].Cells[1].Value =
									cbShownProperty.SelectedIndex == 0 ? t.Id : t.Name;
							}
							else
							{
								dgAdjacencyMatrix.Columns.Add("", "");
								dgAdjacencyMatrix.Rows[0].Cells[dgAdjacencyMatrix.Columns.Count - 1].Value =
									cbShownProperty.SelectedIndex == 0 ? t.Id : t.Name;
							}

							dgAdjacencyMatrix.Columns[dgAdjacencyMatrix.Columns.Count - 1].DefaultCellStyle.Alignment =
								DataGridViewContentAlignment.MiddleCenter;
						}
					}

					foreach (Element e in pn.Elements)
					{
						if (e is Place)
						{
							Place p = e as Place;
							places.Add(p);

							dgAdjacencyMatrix.Rows.Add();
							dgAdjacencyMatrix.Rows[dgAdjacencyMatrix.Rows.Count - 1].Cells[0].Value =
								cbShownProperty.SelectedIndex == 0 ? p.Id : p.Name;
						}
					}
				}
				else
				{
					foreach (Element e in pn.Elements)
					{
						if (e is Place)
						{
							Place p = e as Place;
							places.Add(p);

							if (dgAdjacencyMatrix.Columns.Count == 0)
							{
								dgAdjacencyMatrix.Columns.Add("", "");
								dgAdjacencyMatrix.Rows[0].Cells[1].Value =
									cbShownProperty.SelectedIndex == 0 ? p.Id : p.Name;
							}
							else
							{
								dgAdjacencyMatrix.Columns.Add("", "");
								dgAdjacencyMatrix.Rows[0].Cells[dgAdjacencyMatrix.Columns.Count - 1].Value =
									cbShownProperty.SelectedIndex == 0 ? p.Id : p.Name;
							}

							dgAdjacencyMatrix.Columns[dgAdjacencyMatrix.Columns.Count - 1].DefaultCellStyle.Alignment =
								DataGridViewContentAlignment.MiddleCenter;
						}
					}

					foreach (Element e in pn.Elements)
					{
						if (e is Transition)
						{
							Transition t = e as Transition;
							transitions.Add(t);

							dgAdjacencyMatrix.Rows.Add();
							dgAdjacencyMatrix.Rows[dgAdjacencyMatrix.Rows.Count - 1].Cells[0].Value =
								cbShownProperty.SelectedIndex == 0 ? t.Id : t.Name;
						}
					}
				}

				// Each edge's cell gets the full pair total from EdgeWeightsSum, so parallel or
				// opposite edges between one pair rewrite the same value instead of adding up. An
				// edge whose source is not a Place is read as transition-to-place.
				foreach (Element e in pn.Elements)
				{
					if (e is Edge)
					{
						Edge edge = e as Edge;

						int rowindex = -1;
						int cellindex = -1;

						if (edge.Source is Place)
						{
							Place place = edge.Source as Place;
							for (int i = 0; i < places.Count; i++)
							{
								if (places[i] == place)
								{
									rowindex = i;
									break;
								}
							}
							Transition tran = edge.Target as Transition;
							for (int i = 0; i < transitions.Count; i++)
							{
								if (transitions[i] == tran)
								{
									cellindex = i;
									break;
								}
							}

							// Transposing only swaps the row and cell indices; the value keeps the
							// place's point of view.
							if (!transponed)
							{
								dgAdjacencyMatrix.Rows[rowindex + 1].Cells[cellindex + 1].Value =
									EdgeWeightsSum(places[rowindex], transitions[cellindex]);
							}
							else
							{
								dgAdjacencyMatrix.Rows[cellindex + 1].Cells[rowindex + 1].Value =
									EdgeWeightsSum(places[rowindex], transitions[cellindex]);
							}
						}
						else
						{
							Place place = edge.Target as Place;
							for (int i = 0; i < places.Count; i++)
							{
								if (places[i] == place)
								{
									rowindex = i;
									break;
								}
							}
							Transition tran = edge.Source as Transition;
							for (int i = 0; i < transitions.Count; i++)
							{
								if (transitions[i] == tran)
								{
									cellindex = i;
									break;
								}
							}

							if (!transponed)
							{
								dgAdjacencyMatrix.Rows[rowindex + 1].Cells[cellindex + 1].Value =
									EdgeWeightsSum(places[rowindex], transitions[cellindex]);
							}
							else
							{
								dgAdjacencyMatrix.Rows[cellindex + 1].Cells[rowindex + 1].Value =
									EdgeWeightsSum(places[rowindex], transitions[cellindex]);
							}
						}
					}
				}

				//MAXIMÁLIS CELLASZÉLESSÉG KISZÁMÍTÁSA
				float cwmax = Single.MinValue;
				Graphics g = Graphics.FromHwnd(Handle);
				float cw;

				foreach (DataGridViewRow row in dgAdjacencyMatrix.Rows)
				{
					foreach (DataGridViewCell cell in row.Cells)
					{
						// Cells that no edge touched are still null here and become the text 0, so
						// every cell has text to measure.
						if (cell.Value == null) { cell.Value = "0"; }

						cw = g.MeasureString(cell.Value.ToString(), dgAdjacencyMatrix.Font).Width;
						if (cw > cwmax) { cwmax = cw; }
					}
				}
				g.Dispose();

				// Every column gets the widest measured text plus 5 pixels, so all columns share
				// one width.
				int cwmaxint = (int)cwmax + 5;
				foreach (DataGridViewColumn col in dgAdjacencyMatrix.Columns)
				{
					col.Width = cwmaxint;
				}
			}
			catch (Exception hiba)
			{
				// Any exception during the fill is shown by its message, and the grid stays as far
				// as it was built.
				MessageBox.Show(hiba.Message);
			}
		}

		private void FormAdjacencyMatrix_Load(object sender, EventArgs e)
		{
			// Setting the index raises SelectedIndexChanged, which also calls FillGrid; index 0
			// labels by Id, any other index by Name.
			cbShownProperty.SelectedIndex = 0;
			FillGrid();
		}

		private void btnTranspose_Click(object sender, EventArgs e)
		{
			transponed = !transponed;
			FillGrid();
		}

		private void cbShownProperty_SelectedIndexChanged(object sender, EventArgs e)
		{
			FillGrid();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}

/*
 * Drop-down control for editing an edge's intermediate points. OnLoad wraps each point of
 * EditorValue in a PointWrapper; the list box shows them as "(x, y)" and a property grid edits the
 * selected one. Add, Remove and grid edits all rebuild the rows through RefreshList, so rows and
 * wrappers stay matched by index. OK converts the wrappers into a new List<Point> in EditorValue
 * and closes the drop-down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PetriNetBase
{
    /// <summary>
    /// Drop-down of PointCollectionEditor: the intermediate points of an edge, each edited
    /// through a PointWrapper. OK hands back a new list.
    /// </summary>
    public class PointCollectionEditorForm : UserControl
    {
        public List<Point> EditorValue;
        public IWindowsFormsEditorService _wfes;

        private ListBox lbPoints = new ListBox { Width = 220, Height = 100 };
        private PropertyGrid pgPoint = new PropertyGrid { Width = 220, Height = 120, ToolbarVisible = false, HelpVisible = false };
        private List<PointWrapper> points = new List<PointWrapper>();

        public PointCollectionEditorForm()
        {
            Button btnAdd = new Button { Text = "Add" };
            Button btnRemove = new Button { Text = "Remove" };
            Button btnOK = new Button { Text = "OK" };
            btnAdd.Click += (s, e) =>
            {
                // A new point copies the last one, or is (0, 0) for an empty list, and becomes the
                // selected point.
                points.Add(new PointWrapper { Coordinate = points.Count > 0 ? points[points.Count - 1].Coordinate : Point.Empty });
                RefreshList(points.Count - 1);
            };
            btnRemove.Click += (s, e) =>
            {
                if (lbPoints.SelectedIndex < 0)
                    return;
                points.RemoveAt(lbPoints.SelectedIndex);
                // After RemoveAt the list box still shows the old rows, so SelectedIndex is still
                // the removed position. Math.Min moves the selection to the new last point, or to
                // -1 when none remain.
                RefreshList(Math.Min(lbPoints.SelectedIndex, points.Count - 1));
            };
            btnOK.Click += (s, e) =>
            {
                EditorValue = points.ConvertAll(p => p.Coordinate);
                if (_wfes != null)
                    _wfes.CloseDropDown();
            };
            lbPoints.SelectedIndexChanged += (s, e) =>
                pgPoint.SelectedObject = lbPoints.SelectedIndex < 0 ? null : points[lbPoints.SelectedIndex];
            // The row text is rebuilt because the grid edits the wrapper, not the shown string.
            pgPoint.PropertyValueChanged += (s, e) => RefreshList(lbPoints.SelectedIndex);

            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btnAdd, btnRemove, btnOK });
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            panel.Controls.AddRange(new Control[] { lbPoints, pgPoint, buttons });
            Controls.Add(panel);
            AutoSize = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (EditorValue != null)
                points = EditorValue.ConvertAll(p => new PointWrapper { Coordinate = p });
            RefreshList(points.Count > 0 ? 0 : -1);
        }

        private void RefreshList(int selected)
        {
            lbPoints.Items.Clear();
            foreach (PointWrapper p in points)
                lbPoints.Items.Add(string.Format("({0}, {1})", p.Coordinate.X, p.Coordinate.Y));
            lbPoints.SelectedIndex = selected;
            pgPoint.SelectedObject = selected < 0 ? null : points[selected];
        }
    }
}

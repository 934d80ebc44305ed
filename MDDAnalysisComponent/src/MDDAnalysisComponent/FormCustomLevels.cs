/*
 * Lets the user build an ordered leveling by hand. Places selected in the left list become a new
 * level, and removing a selected level returns its places. All state lives in places and levels,
 * and every change to either goes through RefreshLists, which rebuilds both lists from them and
 * decides whether OK is enabled. The static LoadLeveling builds the same list-of-levels shape from
 * a JSON file instead, matching names against a given place list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using PetriNetBase;

namespace MDDAnalysisComponent
{
    /// <summary>
    /// Dialog grouping the places into levels by hand: the selected places become the next level.
    /// OK is allowed once every place is on a level.
    /// </summary>
    public class FormCustomLevels : Form
    {
        private List<PlaceNode> places = new List<PlaceNode>();
        /// <summary>
        /// Each inner list is one level, in creation order, and a place counts as assigned when any
        /// level contains it.
        /// </summary>
        private List<List<PlaceNode>> levels = new List<List<PlaceNode>>();

        private ListBox lbPlaces;
        private ListBox lbLevels;
        private Button btnOK;

        public FormCustomLevels()
        {
            Label lbPlacesCaption = new Label();
            lbPlacesCaption.Text = "Places without a level:";
            lbPlacesCaption.AutoSize = true;
            lbPlacesCaption.Location = new Point(12, 9);
            lbPlaces = new ListBox();
            lbPlaces.Name = "lbPlaces";
            lbPlaces.SelectionMode = SelectionMode.MultiExtended;
            lbPlaces.Location = new Point(12, 28);
            lbPlaces.Size = new Size(180, 260);
            // The list holds the PlaceNode objects themselves and shows their Name, so AddLevel
            // can cast SelectedItems back to PlaceNode.
            lbPlaces.DisplayMember = "Name";

            Button btnAdd = new Button();
            btnAdd.Text = "Add level >";
            btnAdd.Location = new Point(200, 100);
            btnAdd.Width = 90;
            btnAdd.Click += (s, e) => AddLevel();
            Button btnRemove = new Button();
            btnRemove.Text = "< Remove";
            btnRemove.Location = new Point(200, 132);
            btnRemove.Width = 90;
            btnRemove.Click += (s, e) => RemoveLevel();

            Label lbLevelsCaption = new Label();
            lbLevelsCaption.Text = "Levels:";
            lbLevelsCaption.AutoSize = true;
            lbLevelsCaption.Location = new Point(298, 9);
            lbLevels = new ListBox();
            lbLevels.Location = new Point(298, 28);
            lbLevels.Size = new Size(260, 260);

            btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(402, 300);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(483, 300);

            this.Text = "Custom levels";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(570, 335);
            this.CancelButton = btnCancel;
            this.Controls.AddRange(new Control[] { lbPlacesCaption, lbPlaces, btnAdd, btnRemove, lbLevelsCaption, lbLevels, btnOK, btnCancel });
            // This runs after btnOK is created because RefreshLists sets its Enabled state. With
            // no places yet, OK starts disabled.
            RefreshLists();
        }

        /// <summary>
        /// The places to put on levels.
        /// </summary>
        public List<PlaceNode> Places
        {
            get { return places; }
            set
            {
                // Any levels made so far are discarded, so the dialog restarts with every place of
                // the new list unassigned.
                places = value;
                levels = new List<List<PlaceNode>>();
                RefreshLists();
            }
        }

        /// <summary>
        /// The levels in the order they were made, each with its places.
        /// </summary>
        public List<List<PlaceNode>> Result
        {
            // This returns the live list, not a copy, so levels added or removed later in the
            // dialog show up in it.
            get { return levels; }
        }

        /// <summary>
        /// Reads a JSON leveling ([["p1","p2"],["p3"]], see "Export JSON leveling"): an array of levels, each an array of place names. Every name
        /// must match a place of the list by its name, otherwise the file is rejected.
        /// </summary>
        public static List<List<PlaceNode>> LoadLeveling(List<PlaceNode> places, string path)
        {
            List<List<string>> names;
            using (FileStream fs = File.OpenRead(path))
            {
                names = (List<List<string>>)new DataContractJsonSerializer(typeof(List<List<string>>)).ReadObject(fs);
            }
            List<List<PlaceNode>> result = new List<List<PlaceNode>>();
            // Each level is built from its names on their own, so the result keeps the file's
            // level order, and an empty inner array becomes an empty level.
            foreach (List<string> level in names)
            {
                List<PlaceNode> placesOfLevel = new List<PlaceNode>();
                foreach (string name in level)
                {
                    // Names are matched by exact string equality on Name. When several places
                    // share a name, the first one in places is taken.
                    PlaceNode place = places.FirstOrDefault(p => p.Name == name);
                    if (place == null)
                    {
                        throw new ArgumentException("Unknown place in leveling " + path + ": " + name);
                    }
                    placesOfLevel.Add(place);
                }
                result.Add(placesOfLevel);
            }
            return result;
        }

        private void RefreshLists()
        {
            lbPlaces.Items.Clear();
            // Places already on some level are left out, so the unassigned places keep their order
            // from places.
            foreach (PlaceNode p in places.Where(p => !levels.Any(l => l.Contains(p))))
            {
                lbPlaces.Items.Add(p);
            }
            lbLevels.Items.Clear();
            for (int i = 0; i < levels.Count; i++)
            {
                // The text numbers levels from 1, as in "2: p3, p4". Each level's index in levels
                // matches its index in lbLevels, which RemoveLevel relies on.
                lbLevels.Items.Add((i + 1) + ": " + string.Join(", ", levels[i].Select(p => p.Name)));
            }
            // OK needs at least one level and no unassigned place. With an empty place list no
            // level can be made, so OK stays disabled.
            btnOK.Enabled = levels.Count > 0 && lbPlaces.Items.Count == 0;
        }

        private void AddLevel()
        {
            if (lbPlaces.SelectedItems.Count == 0)
            {
                return;
            }
            // The selected places form the level in list order. RefreshLists then drops them from
            // lbPlaces, so the dialog cannot put one place on two levels.
            levels.Add(lbPlaces.SelectedItems.Cast<PlaceNode>().ToList());
            RefreshLists();
        }

        private void RemoveLevel()
        {
            if (lbLevels.SelectedIndex < 0)
            {
                return;
            }
            // After the refresh, the places of the removed level are listed as unassigned again,
            // at their original positions.
            levels.RemoveAt(lbLevels.SelectedIndex);
            RefreshLists();
        }
    }
}

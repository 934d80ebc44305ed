/*
 * Exports a Petri net to a plain-text .pnt file chosen through a save dialog. Analyze resets the
 * shared numbering state and passes the root net to SaveToPnt. SaveToPnt numbers places from 0
 * through the recursive FillPlaces and transitions from 1 through FillTransitions. It then builds
 * three sections from the placenrs and transnrs dictionaries: per-place markings with PRE/POST
 * text, a place table and a transition table, each followed by an "@" line. Names go through
 * SafeString, so every name column is exactly 16 characters, and any exception during a run is
 * shown in a message box instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PetriNetBase;
using System.Windows.Forms;
using System.IO;

namespace PntExportComponent
{
    [ToolVersion("1.0")]
    [MenuItemName(".pnt export")]
    [MenuGroupName("Export")]
    [AddinAuthor("Sample Author")]
    [IncludeInPublicRelease(true)]
    public partial class PntExport : IPetriNetAnalyzer
    {
        /// <summary>
        /// Maps each exported place to its number and to the PRE and POST text written in the first
        /// section; transnrs holds the numbers for transitions.
        /// </summary>
        private Dictionary<Place, PlaceStruct> placenrs = new Dictionary<Place, PlaceStruct>();
        private Dictionary<Transition, int> transnrs = new Dictionary<Transition, int>();
        /// <summary>
        /// Running counter shared by the Fill methods; SaveToPnt sets its start value before each
        /// pass.
        /// </summary>
        private int nextID;

        private string CR = Environment.NewLine.ToString();
        /// <summary>
        /// Reset at the start of each Analyze run and checked after the save step; each flag that
        /// is true produces one message box.
        /// </summary>
        private bool inhibitorWarning = false;
        private bool distributionWarning = false;

        #region analize
        public void Analyze(PetriNet pn, IWin32Window owner)
        {
            try
            {

                // These dictionaries and warning flags are instance fields reused across runs, so
                // they are reset first; otherwise places, transitions and warnings from an earlier
                // export would come back.
                placenrs.Clear();
                transnrs.Clear();
                inhibitorWarning = false;
                distributionWarning = false;

                var f = new SaveFileDialog();
                f.Filter = "PNT files (*.pnt)|*.pnt";
                f.RestoreDirectory = true;

                DialogResult res = f.ShowDialog();

                if (res == DialogResult.OK)
                {
                    // Only the root net is passed; FillPlaces walks its nested subnets itself.
                    SaveToPnt(f.FileName, pn.GetRootNet());
                }
                if (inhibitorWarning)
                {
                    MessageBox.Show("This net contains inhibitor edge. These edges won't be exported.");
                }

                if (distributionWarning)
                {
                    MessageBox.Show("This net contains distributions. These distributions won't be exported.");
                }
            }

            catch (Exception e)
            {
                MessageBox.Show("[.pnt exporter] Error occured: " + e.Message);
            }
        }

        /// <summary>
        /// Produces a fixed-width 16-character field: longer names are cut, shorter ones are padded
        /// with spaces, and any character other than a letter, digit, space or underscore becomes
        /// '_'. Replace changes every occurrence of that character at once, so "a-b-c" becomes
        /// "a_b_c" followed by 11 spaces.
        /// </summary>
        private string SafeString(string str)
        {
            while (str.Length > 16)
            {
                str = str.Substring(0, 16);
            }

            while (str.Length < 16)
            {
                str += " ";
            }

            for (int i = 0; i < 16; i++)
            {
                if (!" abcdefghijklmonpqrstuvwxyzABCDEFGHIJKLMONPQRSTUVWXYZ0123456789_".Contains(str[i]))
                {
                    str = str.Replace(str[i], '_');
                }
            }

            return str;
        }

        private void SaveToPnt(string filename, PetriNet pn)
        {
            // We fill the first line
            var line1 = "1:" + SafeString(pn.Name);
            var line2 = "P   M   PRE,POST  NETZ " + line1;




            //places PRE,POST
            nextID = 0;
            FillPlaces(pn);

            // Transitions are numbered from 1, while places start at 0.
            nextID = 1;
            FillTransitions(pn);


            //( PRE, POST )
            var line3 = "";

            foreach (var p in placenrs)
            {
                var tmp = "  ";
                // For example, place 0 holding 2 tokens with PRE "1" and an empty POST gives "  0
                // 2    1"; the comma is added only when POST is not empty.
                tmp = tmp + p.Value.ID.ToString() + " ";
                tmp += p.Key.InitialTokenCount.ToString();
                tmp += "    ";
                tmp += p.Value.PRE.Trim();

                if (p.Value.POST != "")
                {
                    tmp += ", ";
                    tmp += p.Value.POST.Trim();
                }

                line3 += tmp + CR;
            }


            var line4 = "place nr.             name capacity time";
            //places part:
            foreach (var p in placenrs)
            {
                var tmp = CR + "       ";
                tmp += p.Value.ID.ToString();
                tmp += ": ";
                tmp += SafeString(p.Key.Name);
                tmp += "      ";

                string capacity;
                // Unlimited capacity is written as "oo"; a finite capacity gets a leading space,
                // so 5 is written as " 5".
                if (p.Key.Capacity.IsUnlimited)
                {
                    capacity = "oo";
                }
                else capacity = " " + p.Key.Capacity.Value.ToString();

                tmp += capacity;
                tmp += "    0"; //time aka delay

                line4 += tmp;
            }


            var line5 = "trans nr.             name priority time";
            //transitions part:
            foreach (var t in transnrs)
            {
                var tmp = CR + "       ";
                tmp += t.Value.ToString();
                tmp += ": ";
                tmp += SafeString(t.Key.Name);
                tmp += "      ";
                tmp += t.Key.Priority.ToString();
                tmp += "    0"; //time aka delay

                line5 += tmp;
            }

            //Now we have all
            TextWriter tw = new StreamWriter(filename);
            tw.WriteLine(line2);
            // Write is used rather than WriteLine because every entry in line3 already ends with
            // CR.
            tw.Write(line3);
            tw.WriteLine("@");
            tw.WriteLine(line4);
            tw.WriteLine("@");
            tw.WriteLine(line5);
            tw.WriteLine("@");

            tw.Close();
            tw.Dispose();
        }

        private void FillPlaces(PetriNet net)
        {
            foreach (var e in net.Elements)
            {
                var p = e as Place;

                //place belongs to this PN
                if (p != null)
                {
                    var pl = p as Place;

                    //Don't count with references
                    if (!pl.HasParentReference())
                    {
                        //Insert new item to hashtable if it isn't here yet
                        if (! placenrs.ContainsKey(pl))
                        {
                            placenrs.Add(pl, new PlaceStruct() { ID = nextID, POST = "", PRE = "" });
                        }
                        // The counter advances for every non-reference place, even one already in
                        // the dictionary, so such a place still uses up a number; reference places
                        // use none.
                        nextID++;
                    }

                }
            }


            // Subnets are visited after the net's own elements, so nested places get higher
            // numbers: A and B in the root with C in a subnet become 0, 1 and 2.
            foreach (var subnet in net.Subnets)
            {
                FillPlaces(subnet);
            }
        }
        #endregion

        /// <summary>
        /// Per-place record: ID is the exported number, and PRE and POST hold the text written
        /// after the marking in the first section; both start empty.
        /// </summary>
        private struct PlaceStruct
        {
            public int ID { get; set; }
            public string PRE { get; set; }
            public string POST { get; set; }
        }
    }
}

/*
 * Finds P- and T-invariants of a Petri net from the matrix that AdjacencyMatrixBuilder produces,
 * which has one row per transition and one column per place. Analyze must run first: it stores the
 * root net, the matrix in am, and the index-to-node dictionaries that every later method reads.
 * The Martinez-Silva routines remove one column at a time by adding positive multiples of row
 * pairs whose entries in that column have opposite signs, and track which original rows went into
 * each surviving row. The Cayir-Ucer routines bring a double copy to upper triangular form while
 * an identity matrix records the row operations, then print its rows past the rank. The calculator
 * classes supply the arithmetic that the generic matrix types use.
 */
using System;

using System.IO;


using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Diagnostics;

using PetriNetBase;
using PetriTool;

namespace AdjacencyAnalysisModule
{
    class MathHelper
    {
        /// <summary>
        /// Returns the least common multiple by raising whichever running multiple is smaller until
        /// the two meet; both arguments must be positive, because a zero never advances its
        /// multiple and the loop would not end.
        /// </summary>
        public static short LKKT(short m, short n)
        {
            short a = m, b = n;
            // For m=4, n=6: a=4<6 gives a=8; 8>6 gives b=12; 8<12 gives a=12; the values are
            // equal, so 12 is returned.
            while (a != b)
                if (a < b)
                    a += m;
                else if (a > b)
                    b += n;
            return a;
        }
    }

    /// <summary>
    /// Plain double arithmetic for matrices instantiated with DoubleCalculator; Eq and IsZero
    /// compare exactly, with no tolerance.
    /// </summary>
    public class DoubleCalculator : ICalculator<double>
    {
        public double Add(double val1, double val2) { return val1 + val2; }
        public double Subtract(double val1, double val2) { return val1 - val2; }
        public double Multiple(double val1, double val2) { return val1 * val2; }
        public double Divide(double val1, double val2) { return val1 / val2; }
        public double Reciprocal(double val) { return 1 / val; }
        public double Negate(double val) { return -val; }
        public bool Eq(double val1, double val2) { return val1 == val2; }
        public bool IsZero(double val) { return val == 0; }
    }

    /// <summary>
    /// Short arithmetic for the integer matrices; each result is cast back to short, so a sum or
    /// product beyond the short range wraps around instead of throwing.
    /// </summary>
    public class ShortCalculator : ICalculator<short>
    {
        public short Add(short val1, short val2) { return (short)(val1 + val2); }
        public short Subtract(short val1, short val2) { return (short)(val1 - val2); }
        public short Multiple(short val1, short val2) { return (short)(val1 * val2); }
        public short Divide(short val1, short val2) { return (short)(val1 / val2); }
        /// <summary>
        /// The division is done in double and then truncated, so 1 and -1 map to themselves and any
        /// value whose magnitude is above 1 gives 0.
        /// </summary>
        public short Reciprocal(short val) { return (short)(1d / val); }
        public short Negate(short val) { return (short)(-val); }
        public bool Eq(short val1, short val2) { return val1 == val2; }
        public bool IsZero(short val) { return val == 0; }
    }

    /// <summary>
    /// These attributes are the metadata the host reads to place the tool under the Analysis menu
    /// group.
    /// </summary>
    [MenuItemName("Invariant analysis")]
    [AddinAuthor("Alex Sample")]
    [ToolVersion("1.2")]
    [MenuGroupName("Analysis")]

    public class AdjacencyAnalysis : IPetriNetAnalyzer
    {
        bool DEBUG = true;
        public bool Debug
        {
            get { return DEBUG; }
            set { DEBUG = value; }
        }

        private AnalysisForm form;

        /// <summary>
        /// Integer matrix with one row per transition and one column per place; set by Analyze and
        /// cloned by every calculation, so the calculations never modify it.
        /// </summary>
        private AdjacencyMatrix<short, ShortCalculator> am;

        /// <summary>
        /// Átmenetek indexe közti hozzárendelés
        /// </summary>
        private Dictionary<int, Transition> transitionIDdict;
        public Dictionary<int, Transition> TransitionIDdict { get { return transitionIDdict; } }

        /// <summary>
        /// Helyek indexe közti hozzárendelés
        /// </summary>
        private Dictionary<int, Place> placeIDdict;
        public Dictionary<int, Place> PlaceIDdict { get { return placeIDdict; } }

        /// <summary>
        /// A Petrihálóból előállított szomszédossági mátrix
        /// </summary>
        public AdjacencyMatrix<short, ShortCalculator> AdjacencyMatrix
        {
            get
            {
                // Returns a copy, so callers cannot change the matrix that later calculations
                // start from.
                return am.Clone();
            }
        }

        private PetriNet petrinet;

        /// <summary>
        /// Stays null when the owner passed to Analyze is not a FormChild; it is passed on to
        /// ShowInvariants windows as NetOwner.
        /// </summary>
        FormChild ownerform = null;

        public void Analyze(PetriNet pn, IWin32Window owner)
        {
            Analyze(pn, owner, true);
        }

        /// <summary>
        /// Builds the matrix for the root net; when visible it also registers the two
        /// Martinez-Silva functions on a new AnalysisForm and shows it modally, so the calculation
        /// methods then run from that dialog.
        /// </summary>
        public void Analyze(PetriNet pn, IWin32Window owner, bool visible)
        {
            ownerform = owner as FormChild;
            pn = pn.GetRootNet();
            petrinet = pn;
            // When not visible, a bare form is still created, so the overloads that default to
            // form as parent have an object to invoke on.
            if (visible)
            {
                form = new AnalysisForm();
                form.Parent = this;
                form.AddFunction(new AnalysisFunction("Martinez-Silva for P-invariants", "Run Martinez-Silva for P-invariants",
                    MartinezSilvaP));
                form.AddFunction(new AnalysisFunction("Martinez-Silva for T-invariants", "Run Martinez-Silva for T-invariants",
                    MartinezSilvaT));
            }
            else
            {
                form = new AnalysisForm();
            }

            AdjacencyMatrixBuilder amb = new AdjacencyMatrixBuilder();
            try
            {
                // The dictionaries are copied only after the build succeeds; if it throws, am and
                // both dictionaries keep their earlier values.
                am = amb.BuildAdjacencyMatrix(pn);
                transitionIDdict = amb.TransitionIDDictionary;
                placeIDdict = amb.PlaceIDDictionary;
                if (visible) form.ShowDialog();
            }
            catch (Exception e)
            {
                // Any build or dialog failure is shown to the user and not rethrown, so callers
                // cannot tell success from failure.
                MessageBox.Show(e.Message + " @ AdjacencyAnalysisModule");
            }
        }
        
        /// <summary>
        /// Writes the matrix as text, one transition row per line, then opens the file; returns
        /// false when the dialog is cancelled or no matrix exists.
        /// </summary>
        public bool SaveAdjacencyMatrix()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Text files|*.txt";
            sfd.FileName = petrinet.Name;
            sfd.RestoreDirectory = true;
            DialogResult res = sfd.ShowDialog();

            if (res != DialogResult.OK) return false;

            // The file is created before am is checked, so with no matrix an empty file is left
            // behind and false is returned.
            TextWriter tw = new StreamWriter(sfd.FileName);
            try
            {
                if (am != null)
                {
                    for (int i = 0; i < am.Transitions; i++)
                    {
                        short[] items = am.GetRow(i);
                        for (int j = 0; j < items.Length; j++)
                        {
                            // Each entry is right-aligned in three characters followed by a space,
                            // e.g. -1 becomes " -1 ".
                            tw.Write("{0,3} ", items[j]);
                        }
                        tw.WriteLine();
                    }
                    // Opens the saved file with whatever program the system associates with .txt
                    // files.
                    Process.Start(sfd.FileName);
                    return true;
                }
                return false;
            }
            finally
            {
                tw.Dispose();
            }
        }

        /// <summary>
        /// Writes the matrix as a MathML table, one mtr per transition row and one mtd number cell
        /// per place column, inside an mfenced element that uses "|" as separator.
        /// </summary>
        public bool SaveMMLAdjacencyMatrix(string filename)
        {
            if (am == null) return false;
            using (TextWriter tw = new StreamWriter(filename))
            {
                tw.WriteLine("<mml:math xmlns:mml=\"http://www.w3.org/1998/Math/MathML\" xmlns:m=\"http://schemas.openxmlformats.org/officeDocument/2006/math\"><mml:mfenced separators=\"|\">");
                tw.WriteLine("<mml:mrow><mml:mtable>");
                for (int i = 0; i < am.Transitions; i++)
                {
                    tw.WriteLine("<mml:mtr>");
                    short[] items = am.GetRow(i);
                    for (int j = 0; j < items.Length; j++)
                    {
                        tw.WriteLine("<mml:mtd><mml:mn>{0}</mml:mn></mml:mtd>", items[j]);
                    }
                    tw.WriteLine("</mml:mtr>");
                }
                tw.WriteLine("</mml:mtable></mml:mrow></mml:mfenced></mml:math>");
            }
            return true;
        }

        /// <summary>
        /// Martinez-Silva over the rows of am: after every place column is eliminated, the rows
        /// that remain are zero in all columns, and each matching entry in invariants is the set of
        /// transition indices whose rows were combined into it.
        /// </summary>
        public bool CalculateMartinezSilvaT(AnalysisTaskMessenger messenger, out List<HashSet<int>> invariants)
        {
            AnalysisComponentHelper.StartRuntimeTimer();

            AdjacencyMatrix<short, ShortCalculator> A = am.Clone();
            AdjacencyMatrix<short, ShortCalculator> B = am.Clone();

            invariants = new List<HashSet<int>>();
            // Each row starts as its own invariant candidate, so invariants[r] always belongs to
            // row r of B; every add and delete below keeps both lists aligned.
            for (int iii = 0; iii < A.Transitions; iii++)
            {
                HashSet<int> hs = new HashSet<int>();
                hs.Add(iii);
                invariants.Add(hs);
            }

            // The increment sets A to B, so from the second column on, A and B refer to the same
            // matrix and pairs are read from the rows B holds after the previous column.
            for (int i = 0; i < A.Places; A = B, i++)
            {
                if(messenger != null)
                {
                    // Progress is the share of columns done, e.g. column 3 of 12 reports 25; a
                    // false reply stops the run and returns false with invariants only partly
                    // computed.
                    if (!messenger.Check((int)(i * 100.0 / (A.Places)))) return false;
                }

                // The row count is taken before any rows are appended, so rows created in this
                // pass are not paired with others until the next column.
                int Arows = B.Transitions;

                Console.WriteLine("i={0}, rows={1}", i, Arows);
                for (int k = 0; k < Arows; k++)
                {
                    if (A.GetItem(i, k) != 0) // azokat a sorokat vizsgáljuk, melyek i-szik oszlopban nem nullások (csak ezek érdekelnek minket)
                    {
                        for (int j = 0; j < Arows; j++)
                        {
                            if (j > k) // ne ismételjük a sorokat
                            {
                                // row1 holds row j's entry in column i and row2 holds row k's.
                                var row1 = A.GetItem(i, j);
                                var row2 = A.GetItem(i, k);
                                // végigmegyünk a sorok non-zero elemein, és megnézzük, hogy az i-szik oszlpban más előjelű-e minden a rowtól különböző rowban
                                if (A.GetItem(i, j) != 0 && row2 != 0 && Math.Sign(row2) != Math.Sign(row1))
                                {
                                    // Both multipliers are positive and cancel column i: for
                                    // entries 2 and -3 the lcm is 6, alpha=3 and beta=2, and 3·2 +
                                    // 2·(-3) = 0.
                                    short lkkt = MathHelper.LKKT(Math.Abs(row2), Math.Abs(row1));

                                    short alpha = (short)Math.Abs(lkkt / row2);
                                    short beta = (short)Math.Abs(lkkt / row1);

                                    short[] newRow = new short[B.Places];
                                    short[] arowk = B.GetRow(k);
                                    short[] arowj = B.GetRow(j);

                                    for (int ii = 0; ii < B.Places; ii++)
                                        {
                                            // Products are cast back to short, so large
                                            // multipliers on large entries can wrap.
                                            newRow[ii] = (short)(alpha * arowk[ii] + beta * arowj[ii]);
                                        }
                                    
                                    B.AddRow(newRow);
                                    HashSet<int> newTinv = new HashSet<int>();
                                    // The new row's support is the union of the two source
                                    // supports, with no check for an equal set already in the
                                    // list.
                                    newTinv.UnionWith(invariants[k]);
                                    newTinv.UnionWith(invariants[j]);
                                    invariants.Add(newTinv);
                                }
                            }
                        }
                        
                    }
                }

                // Rows that are still nonzero in column i are dropped; counting down keeps the
                // indices not yet visited valid while rows are removed from both B and invariants.
                for (int ii = B.Transitions; ii > 0; ii--)
                {
                    if (B.GetItem(i, ii - 1) != 0)
                    {
                        B.DeleteRow(ii - 1);
                        invariants.RemoveAt(ii - 1);
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Runs the P calculation without weighted output and returns only the support sets.
        /// </summary>
        public bool CalculateMartinezSilvaP(AnalysisTaskMessenger messenger, out List<HashSet<int>> invariants)
        {
            List<HashSet<int>> _invariants;
            List<HashSet<Tuple<int, short>>> _winvariants;
            bool res = CalculateMartinezSilvaP(messenger, out _invariants, out _winvariants, false);
            invariants = _invariants;
            return res;
        }

        public bool CalculateMartinezSilvaP(AnalysisTaskMessenger messenger, out List<HashSet<int>> invariants, out List<HashSet<Tuple<int, short>>> weightedInvariants, bool calcWeightedInvs)
        {
            AnalysisComponentHelper.StartRuntimeTimer();

            TransposedAdjacencyMatrix<short, ShortCalculator> A = am.TransposedClone();
            TransposedAdjacencyMatrix<short, ShortCalculator> B = am.TransposedClone();

            RareMatrix<short, ShortCalculator> I = new RareMatrix<short, ShortCalculator>(A.Places, A.Places);
            for (int i = 0; i < A.Places; i++)
            {
                I.AddItem(i, i, 1);
            }

            invariants = new List<HashSet<int>>();
            for (int iii = 0; iii < A.Places; iii++)
            {
                HashSet<int> hs = new HashSet<int>();
                hs.Add(iii);
                invariants.Add(hs);
            }

            // As in the T version, A becomes B after the first column; here the loop runs over
            // transition columns.
            for (int k = 0; k < A.Transitions; A = B, k++)
            {
                if(messenger != null)
                {
                    // On cancel, invariants keeps its partial contents while weightedInvariants is
                    // set to null.
                    if (!messenger.Check((int)(k * 100.0 / (A.Transitions))))
                    {
                        weightedInvariants = null;
                        return false;
                    }
                }

                // Place-row count taken before rows are appended in this pass.
                int Acols = B.Places;
                for (int i = 0; i < Acols; i++)
                {
                    var arowi = A.GetItem(i, k);
                    if (arowi != 0) // azokat a sorokat vizsgáljuk, melyek i-szik oszlopban nem nullások (csak ezek érdekelnek minket)
                    {
                        for (int j = 0; j < Acols; j++)
                        {
                            if (j > i) // ne ismételjük a sorokat
                            {
                                var arowj = A.GetItem(j, k); 
                                // végigmegyünk a sorok non-zero elemein, és megnézzük, hogy az i-szik oszlpban más előjelű-e minden a rowtól különböző rowban
                                if(arowi != 0 && arowj != 0 && Math.Sign(arowi) != Math.Sign(arowj))
                                {
                                    short lkkt = MathHelper.LKKT(Math.Abs(arowi), Math.Abs(arowj));

                                    short alpha = (short)Math.Abs(lkkt / arowi);
                                    short beta = (short)Math.Abs(lkkt / arowj);

                                    var newRowA = new short[B.Transitions];
                                    short[] arowi2 = B.GetRow(i);
                                    short[] arowj2 = B.GetRow(j);
                                    var newRowI = new short[I.Columns];
                                    short[] irowi = I.GetRow(i);
                                    short[] irowj = I.GetRow(j);

                                    HashSet<int> newTinv = new HashSet<int>();
                                    newTinv.UnionWith(invariants[i]);
                                    newTinv.UnionWith(invariants[j]);

                                    for (int ii = 0; ii < B.Transitions; ii++)
                                    {
                                        newRowA[ii] = (short)(alpha * arowi2[ii] + beta * arowj2[ii]);
                                    }

                                    for (int ii = 0; ii < I.Columns; ii++)
                                    {
                                        newRowI[ii] = (short)(alpha * irowi[ii] + beta * irowj[ii]);
                                    }
                            
                                    if (!invariants.Contains(newTinv, new AnalysisComponentHelper.HashSetEqualityComparer()))
                                    {
                                        B.AddRow(newRowA);
                                        I.AddRow(newRowI);
                                        invariants.Add(newTinv);
                                    }
                                }
                            }
                        }

                    }
                }

                for (int ii = B.Places; ii > 0; ii--)
                {
                    if (B.GetItem(ii - 1, k) != 0)
                    {
                        B.DeleteRow(ii - 1);
                        I.DeleteRow(ii - 1);
                        invariants.RemoveAt(ii - 1);
                    }
                }
            }

            if (calcWeightedInvs)
            {
                weightedInvariants = new List<HashSet<Tuple<int, short>>>();

                for (int k = 0; k < I.Rows; k++)
                {
                    HashSet<Tuple<int, short>> winv = new HashSet<Tuple<int, short>>();
                    short[] ivec = I.GetRow(k);
                    for (int i = 0; i < ivec.Length; i++)
                        if (ivec[i] != 0)
                            winv.Add(new Tuple<int, short>(i, ivec[i]));

                    weightedInvariants.Add(winv);
                }
            }
            else
            {
                weightedInvariants = null;
            }

            Console.WriteLine("Martinez-Silva P finished.");
            return true;
        }

        /// <summary>
        /// Uses the analysis form as parent, so Analyze must have run first.
        /// </summary>
        public bool MartinezSilvaP(InfoForm infoForm, AnalysisTaskMessenger messenger)
        {
            return MartinezSilvaP(infoForm, messenger, form);
        }

        public bool MartinezSilvaP(InfoForm infoForm, AnalysisTaskMessenger messenger, Form parentForm)
        {
            List<HashSet<int>> _invariants;
            List<HashSet<Tuple<int, short>>> _winvariants;
            // Weighted output is requested because the listing prints place weights.
            bool res = CalculateMartinezSilvaP(messenger, out _invariants, out _winvariants, true);
            if (!res) return false;
            infoForm.SetTitle("P-Invariants", "List of P-Invariants calculated by Martinez-Silva algorithm");
            // EndRuntimeTimer reads the timer that the calculation method started.
            infoForm.WriteLine(string.Format("Calculation finished in {0}. (places={1}, transitions={2})",
                AnalysisComponentHelper.EndRuntimeTimer(), placeIDdict.Keys.Count, transitionIDdict.Keys.Count));
            infoForm.WriteLine();

            ShowInvariants sif = new ShowInvariants();
            sif.PetriNet = petrinet;
            sif.NetOwner = ownerform;

            foreach (HashSet<Tuple<int, short>> hsti in _winvariants)
            {
                List<Tuple<int, short>> listi = hsti.ToList();
                List<Node> listnodes = new List<Node>();
                // Tuples sort by Item1 first, so the places appear in index order.
                listi.Sort();
                String strv = "{";
                for (int i = 0; i < listi.Count; i++)
                {
                    int key = listi[i].Item1;
                    short weight = listi[i].Item2;
                    listnodes.Add(placeIDdict[key]);
                    // Builds entries such as "2 × p1"; the same text labels the invariant in the
                    // ShowInvariants window.
                    strv = strv + weight + " × " + placeIDdict[key].Name + (i < listi.Count - 1 ? ", " : "");
                }
                strv += "}";
                infoForm.WriteLine(strv);
                sif.AddInvariant(listnodes, strv);
            }

            // Invoke runs Show on the thread that owns parentForm's handle, so this method can run
            // on another thread.
            parentForm.Invoke(new MethodInvoker(() =>
                {
                    sif.Show(parentForm);
                }));
            
            return true;
        }

        public bool MartinezSilvaT(InfoForm infoForm, AnalysisTaskMessenger messenger)
        {
            return MartinezSilvaT(infoForm, messenger, form);
        }

        /// <summary>
        /// Lists each T-invariant as a sorted set of transition names; no weights are computed on
        /// this path.
        /// </summary>
        public bool MartinezSilvaT(InfoForm infoForm, AnalysisTaskMessenger messenger, Form parentForm)
        {
            List<HashSet<int>> _invariants;
            bool res = CalculateMartinezSilvaT(messenger, out _invariants);
            if (!res) return false;
            infoForm.SetTitle("T-Invariants", "List of T-Invariants calculated by Martinez-Silva algorithm");
            infoForm.WriteLine(string.Format("Calculation finished in {0}. (places={1}, transitions={2})",
                AnalysisComponentHelper.EndRuntimeTimer(), placeIDdict.Keys.Count, transitionIDdict.Keys.Count));
            infoForm.WriteLine();
            ShowInvariants sif = new ShowInvariants();
            sif.PetriNet = petrinet;
            sif.NetOwner = ownerform;

            foreach (HashSet<int> hsti in _invariants)
            {
                List<int> listi = hsti.ToList();
                List<Node> listnodes = new List<Node>();
                listi.Sort();
                String strv = "{";
                for (int i = 0; i < listi.Count; i++)
                {
                    listnodes.Add(transitionIDdict[listi[i]]);
                    strv = strv + transitionIDdict[listi[i]].Name + (i < listi.Count - 1 ? ", " : "");
                }
                strv += "}";
                infoForm.WriteLine(strv);
                sif.AddInvariant(listnodes, strv);
            }
            parentForm.Invoke(new MethodInvoker(() =>
            {
                sif.Show(parentForm);
            }));
            return true;
        }

        /// <summary>
        /// Cayir-Ucer on the untransposed matrix: rows that reduce to zero during triangularisation
        /// correspond to rows of the identity tracker, and those rows give the transition weight
        /// vectors that are printed.
        /// </summary>
        public bool CayirUcerTInvariantMethod(InfoForm infoForm, AnalysisTaskMessenger messenger)
        {
            // Works on a double copy so the elimination can divide without truncating.
            var arefmx = am.CloneDouble();
            int V = arefmx.Transitions;
            int R = -1;

            var idmx = new RareMatrix<double, DoubleCalculator>(V, V);
            for (int i = 0; i < V; i++)
                idmx.AddItem(i, i, 1.0);

            // The return value is the rank R; a negative value means the messenger stopped the
            // run.
            R = arefmx.MakeUpperTriangularForm(idmx, messenger);
            if (R < 0) return false;

            infoForm.SetTitle("P-Invariant basis", "P-Invariant basis (S. Cayir and M. Ucer's method)");
            infoForm.WriteLine("Az A mátrix (szomszédossági mátrix) kezdő állapota:");
            infoForm.WriteLine(am.WriteMatrix());
            infoForm.WriteLine();
            infoForm.WriteLine("Az A mátrix végső állapota:");
            infoForm.WriteLine(arefmx.WriteMatrix());
            infoForm.WriteLine();
            infoForm.WriteLine("Az ID mátrix végső állapota:");
            string idmxstr = idmx.WriteMatrix();
            infoForm.WriteLine(idmxstr);
            infoForm.WriteLine("Ebből az utolsó n-R sor jelenti a P-invariánsok bázisát, ahol R a mátrix rangja.");
            infoForm.WriteLine("A mátrix rangja: " + R);
            infoForm.WriteLine();
            infoForm.WriteLine("Az ID mátrix invariánsokat megadó része:");

            // Moves to the newline that ends the R-th row, so only rows from R on are printed;
            // with R=0 it stays at 0 and the whole string is printed.
            int idmxstrcnt = 0;
            for (int i = 0; i < R; i++)
                idmxstrcnt = idmxstr.IndexOf(Environment.NewLine, idmxstrcnt + 1);
            infoForm.WriteLine(idmxstr.Substring(idmxstrcnt));

            // Rows R to the end are printed as named sets, e.g. a row [1, 0, 2] becomes "{t0,
            // 2*t2}", with the coefficient omitted when it equals 1.
            for (int i = R; i < idmx.Rows; i++)
            {
                var itemrow = idmx.GetRow(i);
                infoForm.Write("{");
                bool first = true;
                for (int j = 0; j < itemrow.Length; j++)
                {
                    if (itemrow[j] != 0.0)
                    {
                        if (first)
                            first = false;
                        else
                            infoForm.Write(", ");

                        if (itemrow[j] != 1.0)
                            infoForm.Write(itemrow[j] + "*");
                        infoForm.Write(this.transitionIDdict[j].Name);
                    }
                }
                infoForm.WriteLine("}");
            }
            return true;
        }

        /// <summary>
        /// Same procedure on the transposed copy, so rows are places and the printed vectors use
        /// place names.
        /// </summary>
        public bool CayirUcerPInvariantMethod(InfoForm infoForm, AnalysisTaskMessenger messenger)
        {
            // Transposed before the double copy, making V the number of places and idmx a
            // places-by-places identity.
            var arefmx = am.TransposedClone().CloneDouble();
            int V = arefmx.Places;
            int R = -1;

            var idmx = new RareMatrix<double, DoubleCalculator>(V, V);
            for (int i = 0; i < V; i++)
                idmx.AddItem(i, i, 1.0);

            R = arefmx.MakeUpperTriangularForm(idmx, messenger);
            if (R < 0) return false;

            infoForm.SetTitle("P-Invariant basis", "P-Invariant basis (S. Cayir and M. Ucer's method)");
            infoForm.WriteLine("Az A mátrix (szomszédossági mátrix) kezdő állapota:");
            // This prints am in its untransposed form, not the transposed copy that was reduced.
            infoForm.WriteLine(am.WriteMatrix());
            infoForm.WriteLine();
            infoForm.WriteLine("Az A mátrix végső állapota:");
            infoForm.WriteLine(arefmx.WriteMatrix());
            infoForm.WriteLine();
            infoForm.WriteLine("Az ID mátrix végső állapota:");
            string idmxstr = idmx.WriteMatrix();
            infoForm.WriteLine(idmxstr);
            infoForm.WriteLine("Ebből az utolsó n-R sor jelenti a P-invariánsok bázisát, ahol R a mátrix rangja.");
            infoForm.WriteLine("A mátrix rangja: " + R);
            infoForm.WriteLine();
            infoForm.WriteLine("Az ID mátrix invariánsokat megadó része:");

            int idmxstrcnt = 0;
            for (int i = 0; i < R; i++)
                idmxstrcnt = idmxstr.IndexOf(Environment.NewLine, idmxstrcnt + 1);
            infoForm.WriteLine(idmxstr.Substring(idmxstrcnt));

            for (int i = R; i < idmx.Rows; i++)
            {
                var itemrow = idmx.GetRow(i);
                infoForm.Write("{");
                bool first = true;
                for (int j = 0; j < itemrow.Length; j++)
                {
                    if (itemrow[j] != 0.0)
                    {
                        if (first)
                            first = false;
                        else
                            infoForm.Write(", ");

                        if (itemrow[j] != 1.0)
                            infoForm.Write(itemrow[j] + "*");
                        // Column j of idmx indexes a place here, so names come from placeIDdict.
                        infoForm.Write(this.placeIDdict[j].Name);
                    }
                }
                infoForm.WriteLine("}");
            }
            return true;
        }

        /// <summary>
        /// Asks for an XML file name based on the net's name and writes the MathML matrix there;
        /// cancelling writes nothing.
        /// </summary>
        internal void SaveMMLAdjacencyMatrixAsk()
        {
            SaveFileDialog sfdmml = new SaveFileDialog();
            sfdmml.Filter = "XML files (*.xml)|*.xml";
            sfdmml.FileName = petrinet.Name;
            sfdmml.RestoreDirectory = true;
            DialogResult reschhhhhhhh = sfdmml.ShowDialog();

            if (reschhhhhhhh != DialogResult.OK) return;
            SaveMMLAdjacencyMatrix(sfdmml.FileName);
        }
    }
}

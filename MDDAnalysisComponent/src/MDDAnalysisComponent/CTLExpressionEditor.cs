/*
 * Provides a Windows Forms control for composing CTL expressions in a rich text box. Operator
 * buttons and a place picker insert text at the caret, and edits trigger syntax highlighting. Text
 * changes run ColorizeOperators, which recolours only the region around the edit, sized from the
 * length change since the previous run. Caret moves run ColorizeBrackets, which marks the bracket
 * just before the caret and its partner. Both handlers share the enabledColorizeBrackets flag,
 * which ColorizeBrackets clears while it moves the selection. Callers supply places through
 * AddPlace or Places and read the result through Expression.
 */
namespace MDDAnalysisComponent
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using PetriNetBase;
    using System.Drawing;

    public class CTLExpressionEditor : UserControl
    {
        /// <summary>
        /// Matched bracket pairs get this background colour, and an unmatched bracket gets
        /// errorBracketColor. Operators get operatorColor as text colour, and temporal operators
        /// get temporalOperatorColor as background.
        /// </summary>
        Color correctBracketColor = Color.Orange;
        Color errorBracketColor = Color.Red;
        Color operatorColor = Color.Green;
        Color temporalOperatorColor = Color.Blue;
        bool temporalOperatorsEnabled = true;
        /// <summary>
        /// Built in the constructor from the control's Font and applied to temporal operators.
        /// </summary>
        Font boldFont;
        /// <summary>
        /// Only the PlaceNode overload of AddPlace and the Places setter put nodes here; the string
        /// overload only creates the list.
        /// </summary>
        List<PlaceNode> places;

        public Color CorrectBracketColor
        {
            get { return correctBracketColor; }
            set { correctBracketColor = value; }
        }

        public Color ErrorBracketColor
        {
            get { return errorBracketColor; }
            set { errorBracketColor = value; }
        }

        public Color OperatorColor
        {
            get { return operatorColor; }
            set { operatorColor = value; }
        }

        public Color TemporalOperatorColor
        {
            get { return temporalOperatorColor; }
            set { temporalOperatorColor = value; }
        }

        /// <summary>
        /// Besides enabling or disabling the eight temporal buttons, a false value makes
        /// ColorizeOperators skip temporal highlighting for later edits.
        /// </summary>
        public bool TemporalOperatorsEnabled
        {
            get
            {
                return temporalOperatorsEnabled;
            }
            set
            {
                temporalOperatorsEnabled = value;
                RefreshGuiTemporalOperators();
            }
        }

        private void RefreshGuiTemporalOperators()
        {
            this.btnAF.Enabled = this.temporalOperatorsEnabled;
            this.btnAG.Enabled = this.temporalOperatorsEnabled;
            this.btnAX.Enabled = this.temporalOperatorsEnabled;
            this.btnAU.Enabled = this.temporalOperatorsEnabled;
            this.btnEF.Enabled = this.temporalOperatorsEnabled;
            this.btnEG.Enabled = this.temporalOperatorsEnabled;
            this.btnEX.Enabled = this.temporalOperatorsEnabled;
            this.btnEU.Enabled = this.temporalOperatorsEnabled;
        }

        public void AddPlace(PlaceNode p)
        {
            if (places == null)
                places = new List<PlaceNode>();
            places.Add(p);
            // The combo shows the hierarchical name through CBItem.ToString, and that name is what
            // btnInsPlace inserts.
            cbPlaces.Items.Add(new CBItem(p.HierarchicalName, p));
        }

        public void AddPlace(string str)
        {
            if (places == null)
                places = new List<PlaceNode>();
            cbPlaces.Items.Add(new CBItem(str, null));
        }

        /// <summary>
        /// Appends to the existing combo items rather than replacing them, so calling it twice
        /// lists the places twice.
        /// </summary>
        public List<PlaceNode> Places
        {
            set
            {
                places = value;
                foreach (PlaceNode p in places)
                {
                    cbPlaces.Items.Add(new CBItem(p.HierarchicalName, p));
                }
            }
        }

        /// <summary>
        /// Setting runs a colouring pass over the new text, and getting returns the text passed
        /// through CleanString.
        /// </summary>
        public string Expression
        {
            set
            {
                rtbExpression.Text = value;
                ColorizeOperators();
            }
            get
            {
                return CleanString(this.rtbExpression.Text);
            }
        }

        /// <summary>
        /// Trims the ends and removes line breaks, tabs, vertical tabs and form feeds, while inner
        /// spaces stay. For example, "AG(\n p )" becomes "AG( p )". "\r\n" is removed before "\n"
        /// so a Windows line break goes as one unit.
        /// </summary>
        private string CleanString(string str)
        {
            str = str.Trim();
            str = str.Replace("\r\n", "");
            str = str.Replace("\n", "");
            str = str.Replace("\t", "");
            str = str.Replace("\v", "");
            str = str.Replace("\f", "");
            return str;
        }

        /// <summary>
        /// Used with Enumerable.Contains to match operator tokens regardless of case. Equals
        /// compares upper-cased forms, so "af" matches "AF".
        /// </summary>
        private class CaseInsensitiveEqualityComparer : IEqualityComparer<String>
        {
            public bool Equals(String x, String y)
            {
                return x.ToUpper() == y.ToUpper();
            }

            public int GetHashCode(String obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// InitializeComponent must run first because it creates the controls used below. Index 0
        /// selects "&gt;" so btnInsertExpression always finds a selected relation.
        /// </summary>
        public CTLExpressionEditor()
        {
            InitializeComponent();
            boldFont = new System.Drawing.Font(this.Font, FontStyle.Bold);
            cbRelation.SelectedIndex = 0;
            RefreshGuiTemporalOperators();
        }

        /// <summary>
        /// Text length at the end of the last ColorizeOperators run; the next run uses the
        /// difference to guess how much was just typed or pasted.
        /// </summary>
        int lastLength = 0;

        void ColorizeOperators()
        {
            // AW, EW, AR and ER are highlighted when typed, although no button inserts them.
            string[] temporaryOperators = {"AX","AG","AF","AU","EX","EG","EF","EU","AW","EW","AR","ER" };
            string[] allOperators = { "|", "&", "!", "→", "->", "=>" };
            // A two-character token counts as an operator only if it is bounded by one of these
            // characters or by the ends of the text.
            char[] delimiters = { '(', ')', '[', ']', ' ', '!', '&', '|' };


            // The user's caret and selection are saved here because the colouring moves the
            // selection, and they are restored at the end.
            int position = rtbExpression.SelectionStart;
            int length = rtbExpression.SelectionLength;
            this.rtbExpression.SuspendLayout();

            //compute changed position and length;
            int changedLength = Math.Max(2, rtbExpression.TextLength - lastLength);
            // A change of more than five characters recolours the whole text. For a small one, the
            // region starts one character before the edit. For example, with 10 characters before
            // and 11 now and the caret at 8, changedLength is max(2,1)=2, changedPosition is
            // 8-2-1=5, and changedLast is 3+min(0+2, 11-5)=5, so characters 5 to 9 are reset.
            int changedPosition = (changedLength>5)?0: Math.Max(position - changedLength - 1,0);
            int changedLast =  (changedLength > 5) ?
                this.rtbExpression.TextLength 
                :Math.Max(0, 3 + Math.Min(length + changedLength, this.rtbExpression.TextLength - changedPosition));

            //select changed position and length;
            rtbExpression.SelectionStart = changedPosition;
            // changedLast is used as a length here, not as an end index.
            rtbExpression.SelectionLength = changedLast;
            //clear prevoius styles
            rtbExpression.SelectionBackColor = rtbExpression.BackColor;
            rtbExpression.SelectionFont = this.Font;
            rtbExpression.SelectionColor = rtbExpression.ForeColor;

            // Starting two characters early catches a token that begins just before the reset
            // region. With the example above, i runs from 3 to 10.
            for (int i = Math.Max(0, changedPosition - 2);
                i < Math.Min(changedPosition + changedLast + 1,this.rtbExpression.TextLength);
                i++)
            {
                // Guarantees that Substring(i, 2) below stays inside the text.
                if (i + 2 <= this.rtbExpression.TextLength) 
                    {
                    // Left boundary: the pair must start the text or follow a delimiter.
                    if (i == 0 || delimiters.Contains(rtbExpression.Text[i-1]))
                    {
                        // Right boundary: the pair must end the text or be followed by a
                        // delimiter.
                        if (i+2 > rtbExpression.TextLength - 1 || delimiters.Contains(rtbExpression.Text[ i+2]))
                        {

                            if (temporalOperatorsEnabled &&  temporaryOperators.Contains(this.rtbExpression.Text.Substring(i, 2), new CaseInsensitiveEqualityComparer()))
                            {
                                this.rtbExpression.Select(i, 2);
                                // Replacing raises TextChanged, which colours again: only a lower-case match is replaced.
                                if (this.rtbExpression.SelectedText != this.rtbExpression.SelectedText.ToUpper())
                                    this.rtbExpression.SelectedText = this.rtbExpression.SelectedText.ToUpper();
                                this.rtbExpression.Select(i, 2);
                                this.rtbExpression.SelectionBackColor = temporalOperatorColor;
                                this.rtbExpression.SelectionFont = boldFont;
                            }
                            // Arrows such as "->" and "=>" are coloured here. Any other bounded
                            // pair skips the single-character check below.
                            if (!allOperators.Contains(this.rtbExpression.Text.Substring(i, 2)))
                                continue;
                            this.rtbExpression.Select(i, 2);
                            this.rtbExpression.SelectionColor = operatorColor;
                            continue;
                        }
                    }
                    //single & and | is colored 
                    if (allOperators.Contains(this.rtbExpression.Text.Substring(i, 1)))
                    {
                        // Reached when a pair is not bounded on both sides, so a lone "&", "|",
                        // "!" or "→" inside other text still gets coloured.
                        this.rtbExpression.Select(i, 1);
                        this.rtbExpression.SelectionColor = operatorColor;
                    }
                }
            }
            // Restoring the saved selection returns the caret to where the user left it.
            this.rtbExpression.Select(position, length);
            this.rtbExpression.ResumeLayout();
            lastLength = rtbExpression.TextLength;
        }


        /// <summary>
        /// Indices of the brackets currently highlighted, with -1 meaning none; DecolorizeBrackets
        /// uses them to clear only those characters.
        /// </summary>
        int coloredLeftBracket=-1;
        int coloredRightBracket=-1;

        void DecolorizeBrackets()
        {
            if (coloredLeftBracket>=0)
            {
                this.rtbExpression.Select(coloredLeftBracket, 1);
                this.rtbExpression.SelectionBackColor = rtbExpression.BackColor;
                coloredLeftBracket = -1;
            }
            if (coloredRightBracket>=0)
            {
                this.rtbExpression.Select(coloredRightBracket, 1);
                this.rtbExpression.SelectionBackColor = rtbExpression.BackColor;
                coloredRightBracket = -1;
            }
        }

        bool enabledColorizeBrackets = true;

        /// <summary>
        /// Runs only with an empty selection and the caret past the first character, and inspects
        /// the character just before the caret. The flag is cleared during the work so that the
        /// Select calls here do not re-enter this method or ColorizeOperators through the change
        /// events. For "(a(b))" with the caret at the end, the scan from index 4 leftwards counts 2
        /// at index 4, 1 at index 2 and 0 at index 0, so indices 0 and 5 are marked.
        /// </summary>
        void ColorizeBrackets()
        {
            if (!enabledColorizeBrackets || rtbExpression.SelectionLength != 0 || rtbExpression.SelectionStart<1)
                return;
            enabledColorizeBrackets = false;
            int position = rtbExpression.SelectionStart-1;
            int position2 = rtbExpression.SelectionStart;
            int length = rtbExpression.SelectionLength;

            DecolorizeBrackets();
            if (rtbExpression.Text[position] == ')')
            {
                int i = position - 1;
                int bracketCount = 1;
                for (; i >= 0; i--)
                {
                    if (rtbExpression.Text[i] == ')')
                    {
                        bracketCount++;
                    }
                    else if (rtbExpression.Text[i] == '(')
                    {
                        bracketCount--;
                    }
                    if (bracketCount == 0 && rtbExpression.Text[i] == '(')
                        break;
                }

                // If the scan ran off the start, no partner exists and only the closing bracket is
                // marked in the error colour.
                if (i >= 0)
                {
                    this.rtbExpression.Select(position, 1);
                    this.rtbExpression.SelectionBackColor = correctBracketColor;
                    this.rtbExpression.Select(i, 1);
                    this.rtbExpression.SelectionBackColor = correctBracketColor;
                    coloredLeftBracket = i;
                }
                else
                {
                    this.rtbExpression.Select(position, 1);
                    this.rtbExpression.SelectionBackColor = errorBracketColor;
                    
                }
                // Recorded even when unmatched, so the error colour is also cleared on the next
                // caret move.
                coloredRightBracket = position;
            }
            else if (rtbExpression.Text[position] == '(')
            {
                // Mirror of the closing-bracket case: scans rightwards, and i ends at TextLength
                // when no partner is found.
                int i = position + 1;
                int bracketCount = 1;
                for (; i <= rtbExpression.TextLength - 1; i++)
                {
                    if (rtbExpression.Text[i] == '(')
                    {
                        bracketCount++;
                    }
                    else if (rtbExpression.Text[i] == ')')
                    {
                        bracketCount--;
                    }
                    if (bracketCount == 0 && rtbExpression.Text[i] == ')')
                        break;
                }

                if (i <= rtbExpression.TextLength - 1)
                {
                    //colorize matching bracket
                    this.rtbExpression.Select(position, 1);
                    this.rtbExpression.SelectionBackColor = correctBracketColor;
                    this.rtbExpression.Select(i, 1);
                    this.rtbExpression.SelectionBackColor = correctBracketColor;
                    coloredRightBracket = i;
                }
                else
                {
                    this.rtbExpression.Select(position, 1);
                    this.rtbExpression.SelectionBackColor = errorBracketColor;

                }
                coloredLeftBracket = position;
            }

            //select origin selection
            this.rtbExpression.Select(position2, length);
            enabledColorizeBrackets = true;
        }

        /// <summary>
        /// The flag is false only while ColorizeBrackets is moving the selection, so text events
        /// from that work are ignored.
        /// </summary>
        private void rtbExpression_TextChanged(object sender, EventArgs e)
        {
            if (enabledColorizeBrackets)
                ColorizeOperators();   
        }

        private void rtbExpression_SelectionChanged(object sender, EventArgs e)
        {
            if (enabledColorizeBrackets)
                ColorizeBrackets();
        }

        private void Insert(string str)
        {
            Insert(str, 0);
        }

        /// <summary>
        /// SelectedText replaces any selection with str and leaves the caret after it. The offset
        /// then moves the caret back: -1 lands inside "AF()", and -4 lands just after the "(" of
        /// "AU( u )".
        /// </summary>
        private void Insert(string str, int selectionStartOfset)
        {
                rtbExpression.SelectedText = str;
                rtbExpression.Focus();
                rtbExpression.SelectionStart = rtbExpression.SelectionStart + selectionStartOfset;
        }
        
        private void btnAF_Click(object sender, EventArgs e)
        {
            Insert("AF()", -1);
        }

        private void btnAnd_Click(object sender, EventArgs e)
        {
            Insert("&");
        }

        private void btnAG_Click(object sender, EventArgs e)
        {
            Insert("AG()", -1);
        }

        private void btnAU_Click(object sender, EventArgs e)
        {
            Insert("AU( u )", -4);
        }

        private void btnAX_Click(object sender, EventArgs e)
        {
            Insert("AX()", -1);
        }

        private void btnOr_Click(object sender, EventArgs e)
        {
            Insert("|");
        }

        private void btnBrackets_Click(object sender, EventArgs e)
        {
            Insert("()", -1);
        }

        private void btnNeg_Click(object sender, EventArgs e)
        {
            Insert("!");
        }

        private void btnInsPlace_Click(object sender, EventArgs e)
        {
                Insert(cbPlaces.Text);
        }

        private void btnInsertExpression_Click(object sender, EventArgs e)
        {
            // Builds a comparison such as "p>=3" from the place text, the chosen relation and the
            // numeric value.
            Insert(this.cbPlaces.Text + this.cbRelation.SelectedItem.ToString()  + this.nudValue.Value.ToString());
        }

        private void btnEG_Click(object sender, EventArgs e)
        {
            Insert("EG()", -1);
        }

        private void btnEF_Click(object sender, EventArgs e)
        {
            Insert("EF()", -1);
        }

        private void btnEU_Click(object sender, EventArgs e)
        {
            Insert("EU( u )", -4);
        }

        private void btnEX_Click(object sender, EventArgs e)
        {
            Insert("EX()", -1);
        }

        /// <summary>
        /// Zeroing lastLength makes the whole text count as new, so any text longer than five
        /// characters is recoloured in full when the box is shown.
        /// </summary>
        private void rtbExpression_VisibleChanged(object sender, EventArgs e)
        {
            if (rtbExpression.TextLength > 0)
            {
               lastLength = 0;
               ColorizeOperators();
            }
        }

        private void btnTrue_Click(object sender, EventArgs e)
        {
            Insert("true");
        }

        private void btnFalse_Click(object sender, EventArgs e)
        {
            Insert("false");
        }

        /// <summary>
        /// ToString supplies the text the combo box displays. Place is null for items added by the
        /// string overload of AddPlace.
        /// </summary>
        private struct CBItem
        {
            string itemname;
            PlaceNode place;

            public CBItem(string itemname, PlaceNode place)
            {
                this.itemname = itemname;
                this.place = place;
            }

            public PlaceNode Place
            {
                get { return place; }
            }

            public override string ToString()
            {
                return itemname;
            }
        }

        private void CTLExpressionEditor_Load(object sender, EventArgs e)
        {

        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 2-row table. The top row holds a 3-column operator grid: and, or, neg and
        /// brackets on the left, A-operators and true in the middle, E-operators and false on the
        /// right. It also holds a thin separator and the place, relation and value controls. The
        /// bottom row holds the expression box spanning all columns. This method also wires the
        /// text box's SelectionChanged, TextChanged and VisibleChanged events to the colouring
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtbExpression = new System.Windows.Forms.RichTextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btnAF = new System.Windows.Forms.Button();
            this.btnAnd = new System.Windows.Forms.Button();
            this.btnAG = new System.Windows.Forms.Button();
            this.btnAU = new System.Windows.Forms.Button();
            this.btnAX = new System.Windows.Forms.Button();
            this.btnOr = new System.Windows.Forms.Button();
            this.btnBrackets = new System.Windows.Forms.Button();
            this.btnNeg = new System.Windows.Forms.Button();
            this.btnEF = new System.Windows.Forms.Button();
            this.btnEG = new System.Windows.Forms.Button();
            this.btnEU = new System.Windows.Forms.Button();
            this.btnEX = new System.Windows.Forms.Button();
            this.btnTrue = new System.Windows.Forms.Button();
            this.btnFalse = new System.Windows.Forms.Button();
            this.panelPlaceHolder = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnInsertExpression = new System.Windows.Forms.Button();
            this.nudValue = new System.Windows.Forms.NumericUpDown();
            this.cbRelation = new System.Windows.Forms.ComboBox();
            this.btnInsPlace = new System.Windows.Forms.Button();
            this.cbPlaces = new System.Windows.Forms.ComboBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).BeginInit();
            this.SuspendLayout();
            // 
            // rtbExpression
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.rtbExpression, 6);
            this.rtbExpression.DetectUrls = false;
            this.rtbExpression.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbExpression.Location = new System.Drawing.Point(3, 153);
            this.rtbExpression.Name = "rtbExpression";
            this.rtbExpression.Size = new System.Drawing.Size(444, 144);
            this.rtbExpression.TabIndex = 0;
            this.rtbExpression.Text = "";
            this.rtbExpression.ZoomFactor = 2F;
            this.rtbExpression.SelectionChanged += new System.EventHandler(this.rtbExpression_SelectionChanged);
            this.rtbExpression.TextChanged += new System.EventHandler(this.rtbExpression_TextChanged);
            this.rtbExpression.VisibleChanged += new System.EventHandler(this.rtbExpression_VisibleChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.rtbExpression, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(450, 300);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33332F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel2.Controls.Add(this.btnAF, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnAnd, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnAG, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.btnAU, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.btnAX, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.btnOr, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.btnBrackets, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.btnNeg, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.btnEF, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnEG, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this.btnEU, 2, 2);
            this.tableLayoutPanel2.Controls.Add(this.btnEX, 2, 3);
            this.tableLayoutPanel2.Controls.Add(this.btnTrue, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.btnFalse, 2, 4);
            this.tableLayoutPanel2.Controls.Add(this.panelPlaceHolder, 0, 4);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 6;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(134, 144);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // btnAF
            // 
            this.btnAF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAF.Location = new System.Drawing.Point(47, 3);
            this.btnAF.Name = "btnAF";
            this.btnAF.Size = new System.Drawing.Size(38, 21);
            this.btnAF.TabIndex = 0;
            this.btnAF.Text = "AF";
            this.btnAF.UseVisualStyleBackColor = true;
            this.btnAF.Click += new System.EventHandler(this.btnAF_Click);
            // 
            // btnAnd
            // 
            this.btnAnd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAnd.Location = new System.Drawing.Point(3, 3);
            this.btnAnd.Name = "btnAnd";
            this.btnAnd.Size = new System.Drawing.Size(38, 21);
            this.btnAnd.TabIndex = 1;
            this.btnAnd.Text = "and";
            this.btnAnd.UseVisualStyleBackColor = true;
            this.btnAnd.Click += new System.EventHandler(this.btnAnd_Click);
            // 
            // btnAG
            // 
            this.btnAG.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAG.Location = new System.Drawing.Point(47, 30);
            this.btnAG.Name = "btnAG";
            this.btnAG.Size = new System.Drawing.Size(38, 21);
            this.btnAG.TabIndex = 0;
            this.btnAG.Text = "AG";
            this.btnAG.UseVisualStyleBackColor = true;
            this.btnAG.Click += new System.EventHandler(this.btnAG_Click);
            // 
            // btnAU
            // 
            this.btnAU.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAU.Location = new System.Drawing.Point(47, 57);
            this.btnAU.Name = "btnAU";
            this.btnAU.Size = new System.Drawing.Size(38, 21);
            this.btnAU.TabIndex = 0;
            this.btnAU.Text = "AU";
            this.btnAU.UseVisualStyleBackColor = true;
            this.btnAU.Click += new System.EventHandler(this.btnAU_Click);
            // 
            // btnAX
            // 
            this.btnAX.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAX.Location = new System.Drawing.Point(47, 84);
            this.btnAX.Name = "btnAX";
            this.btnAX.Size = new System.Drawing.Size(38, 21);
            this.btnAX.TabIndex = 0;
            this.btnAX.Text = "AX";
            this.btnAX.UseVisualStyleBackColor = true;
            this.btnAX.Click += new System.EventHandler(this.btnAX_Click);
            // 
            // btnOr
            // 
            this.btnOr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnOr.Location = new System.Drawing.Point(3, 30);
            this.btnOr.Name = "btnOr";
            this.btnOr.Size = new System.Drawing.Size(38, 21);
            this.btnOr.TabIndex = 2;
            this.btnOr.Text = "or";
            this.btnOr.UseVisualStyleBackColor = true;
            this.btnOr.Click += new System.EventHandler(this.btnOr_Click);
            // 
            // btnBrackets
            // 
            this.btnBrackets.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnBrackets.Location = new System.Drawing.Point(3, 84);
            this.btnBrackets.Name = "btnBrackets";
            this.btnBrackets.Size = new System.Drawing.Size(38, 21);
            this.btnBrackets.TabIndex = 3;
            this.btnBrackets.Text = "(   )";
            this.btnBrackets.UseVisualStyleBackColor = true;
            this.btnBrackets.Click += new System.EventHandler(this.btnBrackets_Click);
            // 
            // btnNeg
            // 
            this.btnNeg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnNeg.Location = new System.Drawing.Point(3, 57);
            this.btnNeg.Name = "btnNeg";
            this.btnNeg.Size = new System.Drawing.Size(38, 21);
            this.btnNeg.TabIndex = 4;
            this.btnNeg.Text = "neg";
            this.btnNeg.UseVisualStyleBackColor = true;
            this.btnNeg.Click += new System.EventHandler(this.btnNeg_Click);
            // 
            // btnEF
            // 
            this.btnEF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnEF.Location = new System.Drawing.Point(91, 3);
            this.btnEF.Name = "btnEF";
            this.btnEF.Size = new System.Drawing.Size(40, 21);
            this.btnEF.TabIndex = 5;
            this.btnEF.Text = "EF";
            this.btnEF.UseVisualStyleBackColor = true;
            this.btnEF.Click += new System.EventHandler(this.btnEF_Click);
            // 
            // btnEG
            // 
            this.btnEG.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnEG.Location = new System.Drawing.Point(91, 30);
            this.btnEG.Name = "btnEG";
            this.btnEG.Size = new System.Drawing.Size(40, 21);
            this.btnEG.TabIndex = 6;
            this.btnEG.Text = "EG";
            this.btnEG.UseVisualStyleBackColor = true;
            this.btnEG.Click += new System.EventHandler(this.btnEG_Click);
            // 
            // btnEU
            // 
            this.btnEU.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnEU.Location = new System.Drawing.Point(91, 57);
            this.btnEU.Name = "btnEU";
            this.btnEU.Size = new System.Drawing.Size(40, 21);
            this.btnEU.TabIndex = 7;
            this.btnEU.Text = "EU";
            this.btnEU.UseVisualStyleBackColor = true;
            this.btnEU.Click += new System.EventHandler(this.btnEU_Click);
            // 
            // btnEX
            // 
            this.btnEX.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnEX.Location = new System.Drawing.Point(91, 84);
            this.btnEX.Name = "btnEX";
            this.btnEX.Size = new System.Drawing.Size(40, 21);
            this.btnEX.TabIndex = 8;
            this.btnEX.Text = "EX";
            this.btnEX.UseVisualStyleBackColor = true;
            this.btnEX.Click += new System.EventHandler(this.btnEX_Click);
            // 
            // btnTrue
            // 
            this.btnTrue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnTrue.Location = new System.Drawing.Point(47, 111);
            this.btnTrue.Name = "btnTrue";
            this.btnTrue.Size = new System.Drawing.Size(38, 21);
            this.btnTrue.TabIndex = 10;
            this.btnTrue.Text = "true";
            this.btnTrue.UseVisualStyleBackColor = true;
            this.btnTrue.Click += new System.EventHandler(this.btnTrue_Click);
            // 
            // btnFalse
            // 
            this.btnFalse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnFalse.Location = new System.Drawing.Point(91, 111);
            this.btnFalse.Name = "btnFalse";
            this.btnFalse.Size = new System.Drawing.Size(40, 21);
            this.btnFalse.TabIndex = 9;
            this.btnFalse.Text = "false";
            this.btnFalse.UseVisualStyleBackColor = true;
            this.btnFalse.Click += new System.EventHandler(this.btnFalse_Click);
            // 
            // panelPlaceHolder
            // 
            this.panelPlaceHolder.Location = new System.Drawing.Point(3, 111);
            this.panelPlaceHolder.Name = "panelPlaceHolder";
            this.panelPlaceHolder.Size = new System.Drawing.Size(38, 21);
            this.panelPlaceHolder.TabIndex = 11;
            // 
            // panel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.btnInsertExpression);
            this.panel1.Controls.Add(this.nudValue);
            this.panel1.Controls.Add(this.cbRelation);
            this.panel1.Controls.Add(this.btnInsPlace);
            this.panel1.Controls.Add(this.cbPlaces);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(153, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(294, 144);
            this.panel1.TabIndex = 2;
            // 
            // btnInsertExpression
            // 
            this.btnInsertExpression.Location = new System.Drawing.Point(162, 31);
            this.btnInsertExpression.Name = "btnInsertExpression";
            this.btnInsertExpression.Size = new System.Drawing.Size(124, 23);
            this.btnInsertExpression.TabIndex = 4;
            this.btnInsertExpression.Text = "Insert full expression";
            this.btnInsertExpression.UseVisualStyleBackColor = true;
            this.btnInsertExpression.Click += new System.EventHandler(this.btnInsertExpression_Click);
            // 
            // nudValue
            // 
            this.nudValue.Location = new System.Drawing.Point(74, 33);
            this.nudValue.Name = "nudValue";
            this.nudValue.Size = new System.Drawing.Size(82, 20);
            this.nudValue.TabIndex = 3;
            // 
            // cbRelation
            // 
            this.cbRelation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRelation.FormattingEnabled = true;
            this.cbRelation.Items.AddRange(new object[] {
            ">",
            "<",
            "=",
            "≠",
            ">=",
            "<="});
            this.cbRelation.Location = new System.Drawing.Point(4, 33);
            this.cbRelation.Name = "cbRelation";
            this.cbRelation.Size = new System.Drawing.Size(64, 21);
            this.cbRelation.TabIndex = 2;
            // 
            // btnInsPlace
            // 
            this.btnInsPlace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInsPlace.Location = new System.Drawing.Point(227, 5);
            this.btnInsPlace.Name = "btnInsPlace";
            this.btnInsPlace.Size = new System.Drawing.Size(59, 23);
            this.btnInsPlace.TabIndex = 1;
            this.btnInsPlace.Text = "Insert";
            this.btnInsPlace.UseVisualStyleBackColor = true;
            this.btnInsPlace.Click += new System.EventHandler(this.btnInsPlace_Click);
            // 
            // cbPlaces
            // 
            this.cbPlaces.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbPlaces.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbPlaces.Location = new System.Drawing.Point(3, 7);
            this.cbPlaces.Name = "cbPlaces";
            this.cbPlaces.Size = new System.Drawing.Size(217, 21);
            this.cbPlaces.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(143, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(4, 144);
            this.panel2.TabIndex = 3;
            // 
            // CTLExpressionEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CTLExpressionEditor";
            this.Size = new System.Drawing.Size(450, 300);
            this.Load += new System.EventHandler(this.CTLExpressionEditor_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// These controls are created in InitializeComponent and stay null until the constructor
        /// has called it.
        /// </summary>
        private System.Windows.Forms.RichTextBox rtbExpression;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button btnAF;
        private System.Windows.Forms.Button btnAnd;
        private System.Windows.Forms.Button btnAG;
        private System.Windows.Forms.Button btnAU;
        private System.Windows.Forms.Button btnAX;
        private System.Windows.Forms.Button btnOr;
        private System.Windows.Forms.Button btnBrackets;
        private System.Windows.Forms.Button btnNeg;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnInsPlace;
        private System.Windows.Forms.ComboBox cbPlaces;
        private System.Windows.Forms.ComboBox cbRelation;
        private System.Windows.Forms.Button btnInsertExpression;
        private System.Windows.Forms.NumericUpDown nudValue;
        private System.Windows.Forms.Button btnEF;
        private System.Windows.Forms.Button btnEG;
        private System.Windows.Forms.Button btnEU;
        private System.Windows.Forms.Button btnEX;
        private System.Windows.Forms.Button btnTrue;
        private System.Windows.Forms.Button btnFalse;
        private System.Windows.Forms.Panel panelPlaceHolder;
        private System.Windows.Forms.Panel panel2;
    }
}

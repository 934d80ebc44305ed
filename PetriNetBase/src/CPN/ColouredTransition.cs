using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Xml;
using PetriNetBase.CPN.Binding;
using PetriNetBase.PNException;

namespace PetriNetBase.CPN
{
    [Serializable]
    public class ColouredTransition : TransitionNode
    {
        private bool bindingDirty = true;
        private Binding.Constraint guardConstraint;
        private Dictionary<MultiValue, List<ColouredPlace>> presenceByValue = new Dictionary<MultiValue, List<ColouredPlace>>();

        [Browsable(false)]
        public Constraint GuardConstraint => guardConstraint;

        private void ParsePresenceConstraints(Parser parser)
        {
            presenceByValue.Clear();
            foreach (var edge in InputEdges)
            {
                var colouredEdge = edge as ColouredEdge;
                if (colouredEdge != null)
                {
                    foreach (PresenceConstraint cons in colouredEdge.GetPresenceConstraints())
                    {
                        if (!presenceByValue.ContainsKey(cons.Value))
                            presenceByValue.Add(cons.Value, new List<ColouredPlace>());
                        presenceByValue[cons.Value].Add(cons.Place);
                    }
                }
            }

            foreach (Edge edge in OutputEdges)
            {
                var colouredEdge = edge as ColouredEdge;
                if (colouredEdge == null)
                    continue;

                foreach (MultiValue multival in colouredEdge.ArcExpressionValues)
                {
                    if (!presenceByValue.ContainsKey(multival))
                        presenceByValue.Add(multival, null);
                }
            }
        }

        [Browsable(false)]
        public Dictionary<MultiValue, List<ColouredPlace>>.KeyCollection ConnectedMultiValues
        {
            get { return presenceByValue.Keys; }
        }

        private void ParseGuard() => ParseGuard(new Parser(ContainingNet.ColouredNetData.Variables));

        private void ParseGuard(Parser parser) => guardConstraint = parser.ParseGuardExpression(Guard);

        private bool hasError;

        private void ReParseAll()
        {
            Parser parser = new Parser(ContainingNet.ColouredNetData.Variables);
            ParsePresenceConstraints(parser);
            try
            {
                ParseGuard(parser);
                hasError = false;
            }
            catch
            {
				hasError = true;
                throw new PNResetException
                {
                    ErrorMessage = $"Unable to parse guard expression of {Name}: {Guard}."
                };
            }
			bindingDirty = false;
		}

        public PossibleBindingGenerator CreatePossibleBindingGenerator()
        {
            var pbg = new PossibleBindingGenerator();

            foreach (var multiVal in presenceByValue.Keys)
            {
                for (int i = 0; i < multiVal.TokenType.Dimension; ++i)
                {
                    var sv = multiVal[i];
                    if (presenceByValue[multiVal] == null)
                    {
                        if (sv.Token != null)
                        {
                            List<ColouredSingleToken> domain = new List<ColouredSingleToken>();
                            domain.Add(sv.Token);
                            pbg.AddValueDomain(sv, domain);
                        }
                        else if (sv is Variable)
                        {
                            var variable = sv as Variable;
                            pbg.AddValueDomain(sv, GetFullDomain(variable.Type));
                        }
                        else if (!(sv is OperationResult))
                        {
                            throw new NotImplementedException("Not implemented case in ColouredTransition.GetPossibleBindings.");
                        }
                    }
                    // A constant on an input arc keeps its token; enumerating the place's values
                    // for it would only repeat every binding. The lock check tests its presence.
                    else if (!sv.IsConstant)
                    {
                        var intersection = presenceByValue[multiVal][0].Tokens.MakeCopy();
                        for (int j = 1; j < presenceByValue[multiVal].Count; ++j)
                        {
                            intersection.Intersect(presenceByValue[multiVal][j].Tokens);
                        }

                        pbg.AddValueDomain(sv, intersection.ElementsWithoutMultiplicity, i);
                    }
                }
            }
            return pbg;
        }

        internal bool IsCurrentBindingLockable()
        {
            bool success = true;
            var alreadyLocked = new HashSet<ColouredPlace>();

            foreach (var kvp in presenceByValue)
            {
                var multiVal = kvp.Key;
                var currentPlace = kvp.Value;
                if (currentPlace != null)
                {
                    foreach (ColouredPlace cp in currentPlace)
                    {
                        success = success && cp.LockToken(multiVal.Token);
                        alreadyLocked.Add(cp);
                        if (!success)
                            break;
                    }
                }
                if (!success)
                    break;
            }

            foreach (ColouredPlace cp in alreadyLocked)
                cp.ClearTokenLocks();
            return success;
        }

        public List<GlobalBinding> GetPossibleBindings(bool stopOnFirst)
        {
            ContainingNet.ColouredNetData.ResetAllVariables();
            
            var bindingGen = CreatePossibleBindingGenerator();
            var returnValue = new List<GlobalBinding>();

			if (!bindingGen.NextBinding())
                return returnValue;
            
            for (;;)
            {
                bindingGen.SetBindendTokensToVariables();

                if (!bindingGen.IsFullyDefined)
                {
                    var satisfied = guardConstraint.Eval();
                    if (satisfied == Constraint.ConstraintSatisfaction.Impossible)
                    {
                        if (bindingGen.ThisBindingIsImpossiblePleaseStepToTheNextBlock())
                            continue;
                        break;
                    }
                    if (bindingGen.NextConcreteBinding())
                        continue;
                    break;
                }

                var cond = guardConstraint.Eval();
                if (cond == Constraint.ConstraintSatisfaction.Satisfied)
                {
                    var lockable = IsCurrentBindingLockable();

                    if (lockable)
                    {
						returnValue.Add(bindingGen.CreateGlobalBindingFromCurrent());
                        if (stopOnFirst)
                            return returnValue;
                    }
                }

                if (!bindingGen.NextBinding())
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Check whether the current binding is OK. No matter if the resolution of transition's guard is over multiple places. (But it checks all of them now.)
        /// </summary>
        public bool CheckCurrentBinding()
        {
            bool success = true;
            var alreadyLocked = new HashSet<ColouredPlace>();

            foreach (var kvp in presenceByValue)
            {
                var multiVal = kvp.Key;
                var currentPlace = kvp.Value;
                if (currentPlace != null)
                {
                    foreach (ColouredPlace cp in currentPlace)
                    {
                        success = success && cp.LockToken(multiVal.Token);
                        alreadyLocked.Add(cp);
                        if (!success)
                            break;
                    }
                }
                if (!success)
                    break;
            }

            foreach (ColouredPlace cp in alreadyLocked)
                cp.ClearTokenLocks();
            return success;
        }
        const bool enabledToCheckFireability = true;

        public override bool ConnectedEdgesEnabled
        {
             get
             {
                if (enabledToCheckFireability)
                    return GetPossibleBindings(true).Count > 0;
                else
                    return true;
			}
		}

        public static string ElementName
        {
            get { return "Coloured transition"; }
        }

        public override void Fire()
        {
            FireTransitionFiring();
            List<GlobalBinding> pbindings = GetPossibleBindings(false);
            if (pbindings.Count > 0)
            {
                int optIdx = random.Next(pbindings.Count);
                GlobalBinding opt = pbindings[optIdx];
                FireWithBinding(opt);
            }
            FireTransitionFired();
            if (IsTimed)
            {
                if (ConnectedEdgesEnabled)
                    SetNewTau();
                else
                    DeleteTau();
            }
		}

        private List<ColouredSingleToken> GetFullDomain(ColouredSingleTokenType colouredTokenType)
        {
            List<ColouredSingleToken> domain = new List<ColouredSingleToken>();
            for (int i = colouredTokenType.MinValue; i <= colouredTokenType.MaxValue; ++i)
                domain.Add(new ColouredSingleToken(colouredTokenType, i));
            return domain;
        }

        public void FireWithBinding(GlobalBinding binding)
        {
#if DEBUG
            System.Diagnostics.Debug.WriteLine("CPN: Trying to fire transition '{0}' with binding: {1}", Name, binding);
#endif

            ContainingNet.ColouredNetData.ResetAllVariables();
            foreach (Variable var in ContainingNet.ColouredNetData.Variables)
            {
                if (var.IsConstant)
                    continue;

                ColouredSingleToken value = binding.GetBindedToken(var);
                if (value != null)
                {
                    var.Token = value;
                }
            }

            foreach (var kvp in presenceByValue)
            {
                var multiVal = kvp.Key;
                var currentPlace = kvp.Value;
                if (currentPlace == null)
                    continue;

                ColouredDescartesToken cdt = multiVal.Token;
                foreach (ColouredPlace cp in currentPlace)
                {
                    cp.RemoveToken(cdt);
                }
            }

            foreach (ColouredEdge edge in OutputEdges)
            {
                if (edge == null)
                    continue;

                var place = edge.RealTarget as ColouredPlace;
                if (place == null)
                    throw new NullReferenceException();

                foreach (MultiValue multiVal in edge.ArcExpressionValues)
                {
                    place.AddToken(multiVal.Token);
                }
            }
        }

        private static Random random = new Random();

        public override void Reset()
        {
            base.Reset();
            ReParseAll();
            SetNewTau();
        }

        [Browsable(false)]
        public bool HasError => hasError;

        private string guardExpression;
        [Category("Coloured net")]
        public string Guard
        {
            get { return guardExpression; }
            set
            {
                var dirty = guardExpression != value;
                guardExpression = value;
                if (dirty)
                {
                    try { ParseGuard(); }
                    catch (Exception e)
                    {
                        hasError = true;
                        throw e;
                    }
                }
            }
        }

        public ColouredTransition(PetriNet containingNet)
            : base(containingNet)
        {
            FillColor = VisualizeSettings.ColouredNodeDefaultColor;
		}

        public override Element Clone(PetriNet containingNet)
        {
            // As in Transition.Clone, Priority goes before Distrib, whose setter would be undone.
            return new ColouredTransition(containingNet)
            {
                Coordinate = Coordinate, Command = Command, FillColor = FillColor, Name = Name, Orientation = Orientation,
                Priority = Priority, Guard = Guard, Distrib = Distrib == null ? null : Distrib.Copy(),
            };
        }

        public ColouredTransition(PetriNet containingNet, XmlNode xmlnode)
            : base(containingNet, xmlnode)
        {
            string guardCondition = xmlnode.SelectSingleNode("condition/text").InnerText;
            XmlNode toolspecific = XmlHelper.GetToolspecificNode(xmlnode.ChildNodes);
            if (toolspecific != null)
            {
                if (toolspecific["priority"] != null)
                    Priority = int.Parse(toolspecific["priority"].InnerText);
                else
                    Priority = 100;
                if (toolspecific["distribution"] != null)
                {
                    string typeStr = toolspecific["distribution"].Attributes["type"].InnerText;
                    Distribution.DistributionType type = (Distribution.DistributionType)Enum.Parse(typeof(Distribution.DistributionType), typeStr);
                    string param1Str = null;
                    string param2Str = null;
                    if (toolspecific["distribution"]["param1"] != null)
                        param1Str = toolspecific["distribution"]["param1"].InnerText;
                    if (toolspecific["distribution"]["param2"] != null)
                        param2Str = toolspecific["distribution"]["param2"].InnerText;
                    int param1 = 0;
                    int param2 = 0;
                    if (param1Str != null)
                        param1 = int.Parse(param1Str);
                    if (param2Str != null)
                        param2 = int.Parse(param2Str);
                    int paramNumber = 0;
                    if (param1Str != null)
                        paramNumber = 1;
                    if (param1Str != null && param2Str != null)
                        paramNumber = 2;
                    if (Distribution.GetParamNumber(type) != paramNumber)
                        throw new ArgumentException("Distribution parameter error.");
                    switch (paramNumber)
                    {
                        case 0:
                            Distrib = new Distribution(type);
                            break;
                        case 1:
                            Distrib = new Distribution(type, param1);
                            break;
                        case 2:
                            Distrib = new Distribution(type, param1, param2);
                            break;
                    }
                }
            }
            try
            {
                Guard = guardCondition;
            }
            catch { }
        }

		public override void Draw(GraphicsAdapter g, AppMode appMode, List<TransitionNode> EnabledTransitions)
        {
			VisualPack pack = customVP == null ? ownVP : customVP;

            int width = (orientation == TransitionOrientation.Vertical ? 5 : 10);
	        int height = (orientation == TransitionOrientation.Vertical ? 10 : 5);

            if (!EnabledTransitions.Contains(this))
            {
				using (var b = new SolidBrush(pack.FillColor))
					g.FillRectangle(b, Coordinate.X - width, Coordinate.Y - height, width * 2, height * 2);
            }
            else
            {
				using (var b = new HatchBrush(HatchStyle.BackwardDiagonal, Color.Red, pack.FillColor))
					g.FillRectangle(b, Coordinate.X - width, Coordinate.Y - height, width * 2, height * 2);
			}

            var borderColor = pack.Selected ? pack.SelectionColor : (pack.Highlighted ? pack.HighlightColor : pack.BorderColor);

            if (!EnabledTransitions.Contains(this))
			{
				using (var b = new SolidBrush(borderColor))
					using (var p = new Pen(b, 2.0f))
						g.DrawRectangle(p, Coordinate.X - width, Coordinate.Y - height, width * 2, height * 2);
			}
			else
			{
				using (var b = new SolidBrush(Color.Red))
					using (var p = new Pen(b, 3.0f))
						g.DrawRectangle(p, Coordinate.X - width, Coordinate.Y - height, width * 2, height * 2);
			}

			// ************ TIME ************
			if (IsTimed)
			{
				using (var b = new SolidBrush(borderColor))
				{
					using (var p = new Pen(b, 1.0f))
					{
						const int upDown = 2;
						int x = Coordinate.X, y = Coordinate.Y - upDown + 1;
						g.DrawLine(p, new Point(x - upDown, y), new Point(x + upDown, y));
						g.DrawLine(p, new Point(x, y), new Point(x, y + upDown * 2));
					}
				}
			}
			// ************ TIME ************

            if (VisualizeSettings.ShowNames && NameVisible)
                DrawName(g);

            if (VisualizeSettings.ShowTransitionCommands)
                DrawCommand(g);

            if (VisualizeSettings.ShowTransitionCommands)
                DrawGuard(g);

            if (pack.Selected && pack.MoreVisibleSelection)
            {
                using (var backBrush = new SolidBrush(pack.SelectionBackgroundColor))
                    g.FillRectangle(backBrush, Coordinate.X - 15, Coordinate.Y - 15, 30, 30);
            }
        }

        private void DrawGuard(GraphicsAdapter g)
        {
            if (Guard == null || Guard.Length == 0)
                return;

			using (Font f = new Font("Courier", 9f, FontStyle.Italic))
			{
				System.Drawing.Color c = HasError ? VisualizeSettings.ErrorColor : VisualizeSettings.GuardTextColor;
				using (var b = new SolidBrush(c))
				{
					int h = 10;
					if (VisualizeSettings.ShowNames)
						h += 15;
					PointF p = new Point(Coordinate.X + 1, Coordinate.Y + h);
					RectangleF rect = new RectangleF(new PointF(p.X - 40, p.Y), new SizeF(80, 20));
					StringFormat format = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near };
					g.DrawString("[" + Guard + "]", f, b, rect, format);
				}
			}
		}

        public override String GetDescription()
        {
            if (distribution == null)
                return "Coloured transition ; " + Name;
            else
                return "Coloured transition ; " + Name + ", fireable in " + (tau - ContainingNet.LogicTime) + " @" + tau;
        }

        public override void WritePNML(XmlWriter writer)
        {
            writer.WriteStartElement("transition");
            writer.WriteAttributeString("id", Id);
            WritePNMLName(writer);
            WritePNMLPositionAndColor(writer);

            // write guard condition
            writer.WriteStartElement("condition");
            writer.WriteElementString("text", Guard);
            writer.WriteComment("TODO: write parsed guard");
            writer.WriteEndElement();

            // tool specific

            XmlHelper.WriteToolspecificStart(writer);

            writer.WriteElementString("orientation", Orientation.ToString());
            writer.WriteElementString("priority", Priority.ToString());
            writer.WriteElementString("important", Important.ToString());
            writer.WriteElementString("abnormal", Abnormal.ToString());
            if (distribution != null)
            {
                writer.WriteStartElement("distribution");
                writer.WriteAttributeString("type", distribution.Type.ToString());
                if (distribution.GetParamName(1) != null)
                    writer.WriteElementString("param1", distribution.GetParam(1).ToString());
                if (distribution.GetParamName(2) != null)
                    writer.WriteElementString("param2", distribution.GetParam(2).ToString());
                writer.WriteEndElement();
            }

            WritePNMLTextAlign(writer);

            writer.WriteElementString("command", Command);

            XmlHelper.WriteToolspecificEnd(writer);

            writer.WriteEndElement();
        }

        public override String ToolTipText
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Guard))
                    return String.Format("Name: {1}", Environment.NewLine, Name);
                else
                    return String.Format("Name: {1}{0}Guard: {2}", Environment.NewLine, Name, Guard);
            }
        }

        Distribution distribution;
        [Editor(typeof(DistributionEditor), typeof(UITypeEditor))]
        [Description("Probability distribution assigned to the transition.")]
        [DisplayName("Distribution")]
        [Category("Operation")]
        [Browsable(false)]
        public Distribution Distrib
        {
            get { return distribution; }
            set
            {
                distribution = value;
                if (value != null)
                {
                    priority = -1;
                    SetNewTau();
                }
                else
                {
                    if (priority < 0)
                        priority = 100;
                }
            }
        }

		// tau as fireable stamp (in case of timing)
		private double tau = int.MaxValue;

		[Description("The logic time when the transition will be fireable.")]
		[DisplayName("Tau")]
		[Browsable(false)]
		[Category("Operation")]
		public double Tau { get { return !IsTimed ? 0 : tau; } }

		public void SetNewTau()
        {
            if (IsTimed)
                tau = ContainingNet.LogicTime + distribution.GenerateValue();
        }

        public void DeleteTau()
        {
            if (IsTimed)
                tau = int.MaxValue;
        }

        [Browsable(false)]
        public bool IsTauSet => tau < int.MaxValue && IsTimed;

        [Browsable(false)]
        public bool IsTimed => distribution != null;

		[Description("Priority of transition.")]
		[Category("Operation")]
		[Browsable(false)]
		[ReadOnly(false)]
		public override int Priority
		{
			get
			{
				return priority;
			}

			set
			{
				if (value > 0)
				{
					priority = value;
					distribution = null;
				}
			}
		}

		public class PossibleBindingGenerator
		{
			private List<SingleValue> values = new List<SingleValue>();
			private List<List<ColouredSingleToken>> domains = new List<List<ColouredSingleToken>>();
			private int[] currentBind;

            public IList<SingleValue> Values => values;

			public void AddValueDomain(SingleValue value, List<ColouredSingleToken> domain)
			{
				if (currentBind != null)
					throw new InvalidOperationException();
				if (values.Contains(value))
				{
					int index = values.IndexOf(value);
					domains[index] = domains[index].Intersect(domain, new SingleTokenEqualityCheck()).ToList();
					if (domains[index].Count == 0)
					{
						impossible = true;
					}
				}
				else
				{
					values.Add(value);
					domains.Add(domain);
					if (domain.Count == 0)
						impossible = true;
				}
			}

			public void AddValueDomain(SingleValue value, List<ColouredDescartesToken> domain, int index)
			{
				List<ColouredSingleToken> changedDomain = new List<ColouredSingleToken>();
				foreach (ColouredDescartesToken cdt in domain)
					changedDomain.Add(cdt[index]);
				AddValueDomain(value, changedDomain);
			}

			public void RemoveValueFromPBG(SingleValue value)
			{
				int index = values.IndexOf(value);
				values.RemoveAt(index);
				domains.RemoveAt(index);
				currentBind = null;
				impossible = domains.Count(x=>x.Count == 0) > 0;
			}

			
			bool impossible = false;

			public bool NextBinding()
			{
				if (impossible)
					return false;

				if (currentBind == null)
				{
					currentBind = new int[domains.Count];
					for (int i = 0; i < currentBind.Length; ++i)
						currentBind[i] = -1;

					return true;
				}

				for (int i = 0; i < values.Count; ++i)
				{
					if (currentBind[i] == -1)
					{
						currentBind[i] = 0;
						return true;
					}
				}

				return Step(values.Count - 1);
			}

			private bool Step(int idx)
			{
				if (idx < 0)
					return false;

				currentBind[idx]++;
				if (currentBind[idx] > domains[idx].Count - 1)
				{
					currentBind[idx] = -1;
					return Step(idx - 1);
				}

				return true;
			}

			public ColouredSingleToken GetBindedToken(SingleValue value)
			{
				if (currentBind == null)
					throw new InvalidOperationException();

				int index = values.FindIndex(x => x == value);
				if (index == -1)
					return null;

				if (currentBind[index] == -1)
					return null;

				return domains[index][currentBind[index]];
			}

			public void SetBindendTokensToVariables()
			{
				if (currentBind == null)
					throw new InvalidOperationException();

				for (int i = 0; i < values.Count; ++i)
				{
					var val = values[i];
					if (currentBind[i] == -1)
						val.Token = null;
					else
						val.Token = domains[i][currentBind[i]];
				}
			}

            public bool IsFullyDefined
            {
                get
                {
                    foreach (int bind in currentBind)
                    {
                        if (bind == -1)
                            return false;
                    }

                    return true;
                }
            }

			public GlobalBinding CreateGlobalBindingFromCurrent()
			{
				GlobalBinding returnValue = new GlobalBinding();
				for (int i = 0; i < values.Count; ++i)
				{
					if (!values[i].IsConstant)
						returnValue.AddValueTokenPair(new ValueTokenPair(values[i], domains[i][currentBind[i]]));
				}
				return returnValue;
			}

			public bool ThisBindingIsImpossiblePleaseStepToTheNextBlock()
			{
				for (int i = currentBind.Length - 1; i >= 0; --i)
				{
					if (currentBind[i] != -1)
					{
						return Step(i);
					}
				}
				return Step(0);
			}

			public bool NextConcreteBinding()
			{
				bool added = false;
				// test concrete bindings
				for (int i = currentBind.Length - 1; i >= 0; --i)
				{
					if (currentBind[i] != -1)
						break;

					currentBind[i] = 0;
					added = true;
				}

				if (added)
					return true;
				return NextBinding();
			}

			private class SingleTokenEqualityCheck : IEqualityComparer<ColouredSingleToken>
			{
				bool IEqualityComparer<ColouredSingleToken>.Equals(ColouredSingleToken x, ColouredSingleToken y)
				{
					return x.Equals(y);
				}

				int IEqualityComparer<ColouredSingleToken>.GetHashCode(ColouredSingleToken obj)
				{
					return obj.GetHashCode();
				}
			}
        }
    }
}

/*
 * A binary conjunction or disjunction node of a CTL expression tree, whose two sub-expressions are
 * set after construction through Op1 and Op2. It evaluates either to a truth value, by combining
 * the operands' CalculateBool results, or to a state set, by intersecting or uniting their MDDs.
 * The MDD result is cached until ClearCaches, which also clears both operands. GetAffectedPlaces
 * walks nested And/Or trees to collect the places used by atomic leaves.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.CTLExpression
{
    public class BoolOperator : Expression, IStateExpression
	{
		private Expression op1;
		private Expression op2;
		private BoolOperatorType type;
		MDD resultMDD;

		internal Expression Op1 {
			get { return op1; }
			set { op1 = value; }
		}

		internal Expression Op2 {
			get { return op2; }
			set { op2 = value; }
		}

		public BoolOperatorType OperatorType {
			get { return type; }
		}

		/// <summary>
		/// Only '&amp;' and '|' are accepted; any other character throws a syntax error exception.
		/// </summary>
		public BoolOperator(char ch)
		{
			if (ch == '&')
				type = BoolOperatorType.And;
			else if (ch == '|')
				type = BoolOperatorType.Or;
			else
				throw new PetriNetBase.PNException.PNSyntaxErrorException(-1, string.Format("Invalid operator: {0} at the following expression: {1}.", ch, ToString()));
		}

		/// <summary>
		/// The C# short-circuit operators mean op2 is not evaluated when op1 already decides the
		/// result.
		/// </summary>
		public override bool CalculateBool()
		{
			switch (type)
			{
				case BoolOperatorType.And:
					return op1.CalculateBool() && op2.CalculateBool();

				case BoolOperatorType.Or:
					return op1.CalculateBool() || op2.CalculateBool();

				default:
					throw new Exception("Unknown operator at BoolOperator");
			}
		}

		public override MDD CalculateMDD()
		{
			if (resultMDD == null)
			{
				// Cloning keeps op1's own cached MDD unchanged by the in-place Intersect or Union
				// that follows.
				resultMDD = op1.CalculateMDD().CloneMDD();
				switch (type)
				{
					case BoolOperatorType.And:
						resultMDD.Intersect(op2.CalculateMDD());
						break;
					case BoolOperatorType.Or:
						resultMDD.Union(op2.CalculateMDD());
						break;
					default:
						throw new Exception("Unknown operator at BoolOperator");
				}
				resultMDD.MaintainNodes();
			}
			return resultMDD;
		}

		public override void DrawDebugHierarchy(TextWriter twriter)
		{
			DrawHelper.WriteNode(twriter, id, type.ToString());

			DrawHelper.WriteEdge(twriter, id, op1.Id);
			DrawHelper.WriteEdge(twriter, id, op2.Id);

			op1.DrawDebugHierarchy(twriter);
			op2.DrawDebugHierarchy(twriter);
		}

		/// <summary>
		/// Returns null as soon as any operand is neither a BoolOperator nor an AtomicExpression
		/// (for example a Negate or temporal node), so a non-null list means the whole subtree is
		/// atomics joined by And/Or. Atomics with a null place, such as true, add nothing, and a
		/// place used twice appears twice.
		/// </summary>
		internal List<PetriNetBase.Place> GetAffectedPlaces()
		{
			List<PetriNetBase.Place> ret = new List<PetriNetBase.Place>();
			if (op1 is BoolOperator)
			{
				var list = (op1 as BoolOperator).GetAffectedPlaces();
				if (list == null)
					return null;
				// The list from the recursive call is reused as the result, and op2's places are
				// appended to it.
				ret = list;
			}
			else if (op1 is AtomicExpression)
			{
				var place = (op1 as AtomicExpression).Place;
				if (place != null) ret.Add(place);
			}
			else
			{
				return null;
			}

			if (op2 is BoolOperator)
			{
				var list = (op2 as BoolOperator).GetAffectedPlaces();
				if (list == null)
					return null;
				ret.AddRange(list);
			}
			else if (op2 is AtomicExpression)
			{
				var place = (op2 as AtomicExpression).Place;
				if (place != null) ret.Add(place);
			}
			else
			{
				return null;
			}

			return ret;
		}

		public override void ClearCaches()
		{
			resultMDD = null;
			op1.ClearCaches();
			op2.ClearCaches();
		}

		private string BoolOpToString(BoolOperatorType type)
		{
			switch (type)
			{
				case BoolOperatorType.And:
					return "&";
				case BoolOperatorType.Or:
					return "|";
				default:
					return "?";
			}
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2}",
				op1.ToString(),
				BoolOpToString(type),
				op2.ToString());
		}
	}
}

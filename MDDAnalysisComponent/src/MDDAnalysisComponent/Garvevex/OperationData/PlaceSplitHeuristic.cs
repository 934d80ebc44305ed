/*
 * Rewrites a coloured Petri net in place, as part of the constructor's work. Each place with a
 * one-dimensional token type can be split into two places by value range. The connected
 * transitions are duplicated and given complementary bound conditions on the arc variable in their
 * guards. Transitions whose guards then evaluate as Impossible are removed. A value range is taken
 * from the relation constraints in the guards of the transitions that feed a place, and a
 * comparison with an operation result makes that range unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using PetriNetBase;
using PetriNetBase.CPN.Binding;
using PetriNetBase.CPN;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public class PlaceSplitHeuristic
    {
        private PetriNet sourceNet;
        private PetriNet targetNet;

        public PlaceSplitHeuristic(PetriNet sourceNet)
        {
            this.sourceNet = sourceNet;

            // Only places whose token type has exactly one dimension are offered for splitting,
            // and they are split on dimension 0.
            foreach (ColouredPlace p in sourceNet.GetColouredPlaces())
            {
                if (p.TokenType.Dimension == 1)
                {
                    SplitPlace(p);
                }
            }

            // This is called once, after every split has rewritten its guards and before any guard
            // is evaluated for impossibility.
            sourceNet.ColouredNetData.ResetAllVariables();
            RemoveImpossibleTransitions(sourceNet);

            // Only the console message of each call is kept, and newly created split places are
            // included; the computed bounds are discarded.
            foreach (ColouredPlace p in sourceNet.GetColouredPlaces())
            {
                ExploreDomainOfPlace(p, 0);
            }
        }

        /// <summary>
        /// Records whether any relation constraint compares the given arc value, on either side,
        /// with an operation result.
        /// </summary>
        private class HasOperationConstraintVisitor : EmptyConstraintVisitor
        {
            private bool hasOperationConstraint;
            private PetriNetBase.CPN.Binding.SingleValue val;

            public HasOperationConstraintVisitor(PetriNetBase.CPN.Binding.SingleValue val)
            {
                this.val = val;
            }

            public override void Visit(RelationConstraint constraint)
            {
                if ((constraint.LeftValue is OperationResult && constraint.RightValue == val) ||
                    (constraint.RightValue is OperationResult && constraint.LeftValue == val))
                {
                    hasOperationConstraint = true;
                }
            }

            public bool HasOperationConstraint
            {
                get { return hasOperationConstraint; }
            }
        }

        /// <summary>
        /// Leaves the net unchanged in three cases: an arc of the place carries more than one
        /// expression value, an input transition's guard relates the arc value to an operation
        /// result, or no finite bound can be found.
        /// </summary>
        private void SplitPlace(ColouredPlace place, int dim = 0)
        {
            // var find
            HashSet<ColouredTransition> inputs = new HashSet<ColouredTransition>();
            HashSet<ColouredTransition> outputs = new HashSet<ColouredTransition>();

            foreach (ColouredEdge e in place.InputEdges)
            {
                // The multi-valued check on input and output arcs guarantees that index 0 is the
                // only expression value used below.
                if (e.ArcExpressionValues.Count > 1) return;
                inputs.Add(e.RealSource as ColouredTransition);
            }

            foreach (ColouredEdge e in place.OutputEdges)
            {
                if (e.ArcExpressionValues.Count > 1) return;
                outputs.Add(e.RealTarget as ColouredTransition);
            }

            // check if operation used on the side of place
            foreach (ColouredEdge e in place.InputEdges)
            {
                ColouredTransition t = e.RealSource as ColouredTransition;
                t.Reset();
                var v = new HasOperationConstraintVisitor(e.ArcExpressionValues[0][dim]);
                t.GuardConstraint.Accept(v);
                if (v.HasOperationConstraint) return;
            }

            TokenType ttype = place.TokenType[dim];

            // finds the maxmin
            int min, max;
            // If any guard fails to bound the value, min and max come back as -1 and the place
            // is left unsplit.
            ExploreDomainOfPlace(place, dim,out min, out max); // min <= var <= max
            // Once past this check, the range is cut at mid = (max - min)/2 + min. For example,
            // min 0 and max 9 give mid 4, and min 3 and max 8 give mid 5.
            if (min == -1 || max == -1) return;

            // split
            int mid = (max - min) / 2 + min;

            // create new place
            var ns = CreateSplitPlace(place, mid);

            // figure out the modifications to these places 

            // input
            foreach (var x in place.InputEdges.ToArray())
            {
                // Only arcs whose value at dim is a variable are split. The original transition
                // keeps its link to the old place, and its copy is wired to the new place instead.
                ColouredEdge e = x as ColouredEdge;
                if (e.ArcExpressionValues.Count == 1 &&
                    e.ArcExpressionValues[0][dim] is Variable)
                {
                    ColouredTransition t1 = e.RealSource as ColouredTransition;
                    ColouredTransition t2 = MakeCopy(t1, place, ns);

                    // For example, guard "x>0" on variable x with mid 4 becomes "(x>0)&&x<=4" on
                    // the original and "(x>0)&&x>4" on the copy. Both transitions are then reset.
                    t1.Guard = string.Format("({0})&&{1}<={2}", t1.Guard, (e.ArcExpressionValues[0][dim] as Variable).Name, mid);
                    t2.Guard = string.Format("({0})&&{1}>{2}", t2.Guard, (e.ArcExpressionValues[0][dim] as Variable).Name, mid);

                    t1.Reset();
                    t2.Reset();
                }
            }

            // output
            foreach (var x in place.OutputEdges.ToArray())
            {
                // This mirrors the input case, using the target transitions of the place's output
                // arcs.
                ColouredEdge e = x as ColouredEdge;
                if (e.ArcExpressionValues.Count == 1 &&
                    e.ArcExpressionValues[0][dim] is Variable)
                {
                    ColouredTransition t1 = e.RealTarget as ColouredTransition;
                    ColouredTransition t2 = MakeCopy(t1, place, ns);

                    t1.Guard = string.Format("({0})&&{1}<={2}",t1.Guard,(e.ArcExpressionValues[0][dim] as Variable).Name,mid);
                    t2.Guard = string.Format("({0})&&{1}>{2}", t2.Guard, (e.ArcExpressionValues[0][dim] as Variable).Name, mid);

                    t1.Reset();
                    t2.Reset();
                }
            }
        }

        /// <summary>
        /// Creates a place offset by 15 pixels on each axis, with the same token type. It moves
        /// every initial token whose first component exceeds midValue. For example, tokens {3×2,
        /// 7×1} with mid 4 leave 3×2 in the old place and move 7×1 to the new one.
        /// </summary>
        private ColouredPlace CreateSplitPlace(ColouredPlace place,int midValue)
        {
            // create
            ColouredPlace p = place.ContainingNet.AddColouredPlace(new Point(place.Coordinate.X + 15, place.Coordinate.Y + 15));
            // copy type
            p.TokenType = place.TokenType;

            // split tokens that match
            p.InitialTokens = new MultiSet<ColouredDescartesToken>();
            // The loop walks a copy because the original multiset is changed inside it. A negative
            // count removes that many tokens from the old place.
            foreach (var x in place.InitialTokens.MakeCopy())
            {
                if (x.Key[0].Value > midValue)
                {
                    place.InitialTokens.AddMultipleElement(x.Key, -x.Value);
                    p.InitialTokens.AddMultipleElement(x.Key, x.Value);
                }
            }
            // Both places are notified, since both token sets changed.
            place.OnInitialTokensMofification();
            p.OnInitialTokensMofification();

            return p;
        }

        /// <summary>
        /// Builds a new transition with the same guard and orientation. It recreates every input
        /// and output arc with the same arc expression and bend points, redirecting any arc that
        /// touched placeToReplace to newPlace.
        /// </summary>
        private ColouredTransition MakeCopy(ColouredTransition t, ColouredPlace placeToReplace, ColouredPlace newPlace)
        {
            ColouredTransition newT = t.ContainingNet.AddColouredTransition(new Point(t.Coordinate.X + 15, t.Coordinate.Y + 15), t.Orientation);
            newT.Guard = t.Guard;

            foreach (ColouredEdge e in t.InputEdges)
            {
                Node n = e.Source;
                if (n == placeToReplace) n = newPlace;
                ColouredEdge newe = t.ContainingNet.AddColouredEdge(n, newT, e.Points.ToList()) as ColouredEdge;
                newe.ArcExpression = e.ArcExpression;
            }

            foreach (ColouredEdge e in t.OutputEdges)
            {
                Node n = e.Target;
                if (n == placeToReplace) n = newPlace;
                ColouredEdge newe = t.ContainingNet.AddColouredEdge(newT, n, e.Points.ToList()) as ColouredEdge;
                newe.ArcExpression = e.ArcExpression;
            }

            return newT;
        }

        /// <summary>
        /// Removes the transitions whose guard now contradicts itself. For example, a copy whose
        /// guard is "(x&lt;=2)&amp;&amp;x&gt;4" evaluates as Impossible.
        /// </summary>
        private void RemoveImpossibleTransitions(PetriNet pn)
        {
            foreach (ColouredTransition t in pn.GetColouredTransitions())
            {
                if (t.GuardConstraint.Eval() == Constraint.ConstraintSatisfaction.Impossible)
                {
                    // we remove it
                    RemoveTransitionAndConnectedEdges(t);
                }
            }
        }

        /// <summary>
        /// Removes the transition and each of its incident edges from their containing nets. The
        /// union lists an edge only once.
        /// </summary>
        private void RemoveTransitionAndConnectedEdges(ColouredTransition t)
        {
            t.ContainingNet.Elements.Remove(t);
            foreach (Edge e in t.InputEdges.Union(t.OutputEdges))
            {
                e.ContainingNet.Elements.Remove(e);
            }
        }

        /// <summary>
        /// Explores the minimum and maximum values for a token dimension of the place, by exploring the surrounding transitions.
        /// </summary>
        /// <param name="place">The coloured place</param>
        /// <param name="dim">The dimension of interest</param>
        private void ExploreDomainOfPlace(ColouredPlace place, int dim)
        {
            int min, max;
            ExploreDomainOfPlace(place, dim, out min, out max);
        }

        /// <summary>
        /// Calculates and returns the values between an expression of the place can take.
        /// </summary>
        /// <param name="place">The coloured place</param>
        /// <param name="dim">The dimension of interest</param>
        /// <param name="min">The minimum value of the expression</param>
        /// <param name="max">The maximum value of the expression</param>
        private void ExploreDomainOfPlace(ColouredPlace place, int dim, out int min, out int max)
        {
            // -1 marks a bound that has not been set yet. If the place has no input arcs, both
            // bounds stay -1, and SplitPlace then leaves the place alone.
            min = -1;
            max = -1;
            foreach (ColouredEdge e in place.InputEdges)
            {
                // Only the first expression value of each input arc is read.
                SingleValue v = e.ArcExpressionValues[0][dim];
                // The visitor starts from the full range of the token type, so guards can only
                // narrow it.
                ValueDomainVisitor vv = new ValueDomainVisitor(v, place.TokenType[dim].MinValue, place.TokenType[dim].MaxValue);
                (e.RealSource as ColouredTransition).GuardConstraint.Accept(vv);
                if (!vv.Success)
                {
                    min = -1;
                    max = -1;
                    return; // burkolt értéket nem nézünk!!
                }
                // The results of all input arcs are merged into their widest span. For example,
                // arcs giving 0..3 and 2..7 yield 0..7.
                min = min == -1 ? vv.Min : Math.Min(min, vv.Min);
                max = max == -1 ? vv.Max : Math.Max(max, vv.Max);
            }

            Console.WriteLine("The domain of place {0} (type: {1}) is {2}..{3}.", place.Name, place.TokenType.LongName, min, max);
        }

        /// <summary>
        /// Narrows a value's range by reading the relation constraints of a guard that compare it
        /// with a set constant.
        /// </summary>
        private class ValueDomainVisitor : EmptyConstraintVisitor
        {
            int min = -1, max = -1;
            bool success = true;
            SingleValue value;

            public int Min
            {
                get { return min; }
            }

            public int Max
            {
                get { return max; }
            }

            /// <summary>
            /// Indicates if exploring the minimum and maximum out of a transition guard constraint was succesful. It fails when some op filter function blocks further search for min and max values.
            /// </summary>
            public bool Success
            {
                // A bound equal to -1 also counts as a failure, because -1 is the unset marker.
                get { return success && min != -1 && max != -1; }
            }

            public ValueDomainVisitor(SingleValue value, int lastmin, int lastmax)
            {
                this.value = value;
                min = lastmin;
                max = lastmax;
            }

            public override void Visit(RelationConstraint constraint)
            {
                // After a failure, the remaining constraints are ignored.
                if (!success) return;
                if (constraint.LeftValue == value)
                {
                    // An operation result on the other side makes the range unknown. A null or
                    // unset operand is skipped without narrowing anything.
                    if (constraint.RightValue is OperationResult) { success = false; return; }
                    if (constraint.RightValue == null || !constraint.RightValue.HasSet) return;
                     
                    // left,op,right
                    min = RefreshMin(min, constraint.RightValue.IntValue, constraint.Operator);
                    max = RefreshMax(max, constraint.RightValue.IntValue, constraint.Operator);
                }
                else if (constraint.RightValue == value)
                {
                    if (constraint.LeftValue is OperationResult) { success = false; return; }
                    if (constraint.LeftValue == null || !constraint.LeftValue.HasSet) return;

                    // right,revop,left
                    min = RefreshMin(min, constraint.LeftValue.IntValue,  RelationConstraint.ReverseOperator(constraint.Operator));
                    max = RefreshMax(max, constraint.LeftValue.IntValue,  RelationConstraint.ReverseOperator(constraint.Operator));
                }
            }

            /// <summary>
            /// Only gt, ge and eq raise the lower bound. For example, gt 5 with oldmin 0 gives 6,
            /// and ge 5 gives 5.
            /// </summary>
            private int RefreshMin(int oldmin, int newval, RelationConstraint.OperatorType operatorType)
            {
                switch (operatorType)
                {
                    case RelationConstraint.OperatorType.gt:
                        return Math.Max(oldmin, newval + 1);
                    case RelationConstraint.OperatorType.ge:
                    case RelationConstraint.OperatorType.eq:
                        return Math.Max(oldmin, newval);
                    default:
                        return oldmin;
                }
            }

            /// <summary>
            /// Only lt, le and eq lower the upper bound. For example, lt 8 with oldmax 10 gives 7,
            /// and le 8 gives 8.
            /// </summary>
            private int RefreshMax(int oldmax, int newval, RelationConstraint.OperatorType operatorType)
            {
                switch (operatorType)
                {
                    case RelationConstraint.OperatorType.lt:
                        return Math.Min(oldmax, newval - 1);
                    case RelationConstraint.OperatorType.le:
                    case RelationConstraint.OperatorType.eq:
                        return Math.Min(oldmax, newval);
                    default:
                        return oldmax;
                }
            }
        }
    }
}

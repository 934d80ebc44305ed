/*
 * Represents a one-operand CTL temporal operator in an expression tree and evaluates it as a set
 * of states held in an MDD. The constructor fixes the operator from a two-letter code, and the
 * operand is attached afterwards through StateExpr, which must be set before any evaluation.
 * CalculateMDD evaluates the operand first and passes it to the IModelChecking engine; the
 * universal operators are built from the existential ones by inverting before and after.
 * CalculateBool then tests whether the result holds the initial state.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;


using System.IO;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

namespace MDDAnalysisComponent.CTLExpression
{
    public class Temporal : Expression
    {
        private const Boolean SHORTEST_PATH_GENERATION_ENABLED = true;

        private TemporalType type;
        private Expression stateExpr;

        /// <summary>
        /// Engine that supplies EX, EF, EG, EFbool and the Groups that every inversion is made
        /// against.
        /// </summary>
        private IModelChecking mChecking;

        internal Expression StateExpr
        {
            get { return stateExpr; }
            set { stateExpr = value; }
        }

        public TemporalType Type { get { return type; } }

        /// <summary>
        /// Accepts exactly the six codes AF, AG, AX, EF, EG and EX. Any other string, including one
        /// of the wrong length, throws ArgumentOutOfRangeException, and a null string fails at the
        /// Length check.
        /// </summary>
        public Temporal(String str,IModelChecking mChecking)
        {
            if (str.Length != 2)
            {
                throw new ArgumentOutOfRangeException();
            }

            switch (str)
            {
                case "AF":
                    this.type = TemporalType.AF;
                    break;

                case "AG":
                    this.type = TemporalType.AG;
                    break;

                case "AX":
                    this.type = TemporalType.AX;
                    break;

                case "EF":
                    this.type = TemporalType.EF;
                    break;

                case "EG":
                    this.type = TemporalType.EG;
                    break;

                case "EX":
                    this.type = TemporalType.EX;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();

            }



            this.mChecking = mChecking;
        }

        public override bool CalculateBool()
        {

            // Optimization 1 : not calculating the complete state space. Less states.
            if (this.type ==TemporalType.EG)
                return MDDModelChecking.ContainsInitialState(this.CalculateMDD());
            if (this.type == TemporalType.EF)
            {
                Boolean result = mChecking.EFbool(stateExpr.CalculateMDD());

                return result;
            }
            // Every other operator, EG included, builds its full state set through CalculateMDD
            // and then tests that set for the initial state.
            return MDDModelChecking.ContainsInitialState(this.CalculateMDD());
        }


        /// <summary>
        /// Holds the result of the most recent CalculateMDD call, whichever branch produced it, and
        /// stays null until the first call.
        /// </summary>
        public MDD LastCalculatedMDD { get; private set; }
        public override MDD CalculateMDD()
        {
            MDD mddResult;
            if (this.type == TemporalType.EF)
            {
                mddResult = this.mChecking.EF(this.stateExpr.CalculateMDD());

                try
                {
                    MDDModelChecking.ContainsInitialState(mddResult);
                }
                catch { }
                LastCalculatedMDD = mddResult;
                return mddResult;
            }
            else // EF already optimized with checkBool
            {
                mddResult = null;
                switch (this.type)
                {
                    case TemporalType.EX:
                        mddResult = this.mChecking.EX(this.stateExpr.CalculateMDD());
                        break;

                    case TemporalType.EF:
                        mddResult = this.mChecking.EF(this.stateExpr.CalculateMDD());
                        break;

                    case TemporalType.EG:
                        mddResult = this.mChecking.EG(this.stateExpr.CalculateMDD());
                        break;

                    case TemporalType.AX:
                        // The universal operators use the CTL dualities. AX p is computed as not
                        // EX not p, inverting against mChecking.Groups both before and after the
                        // existential step.
                        mddResult = this.mChecking.EX(this.stateExpr.CalculateMDD().MakeInverse(mChecking.Groups)).MakeInverse(mChecking.Groups);
                        break;

                    case TemporalType.AF:
                        // AF p = not EG not p.
                        mddResult = this.mChecking.EG(this.stateExpr.CalculateMDD().MakeInverse(mChecking.Groups)).MakeInverse(mChecking.Groups);
                        break;

                    case TemporalType.AG:
                        // AG p = not EF not p.
                        mddResult = this.mChecking.EF(this.stateExpr.CalculateMDD().MakeInverse(mChecking.Groups)).MakeInverse(mChecking.Groups);
                        break;


                    default:
                        throw new NotImplementedException();
                }

                LastCalculatedMDD = mddResult;
                return mddResult;

            }
        }

        public override void DrawDebugHierarchy(TextWriter twriter)
        {
            // Writes this operator as a node labelled with its type name and an edge to the
            // operand, then recurses so the whole subtree is emitted.
            DrawHelper.WriteNode(twriter, this.id, this.type.ToString());
            DrawHelper.WriteEdge(twriter, this.id, this.stateExpr.Id);

            this.stateExpr.DrawDebugHierarchy(twriter);
        }


        /// <summary>
        /// This node keeps no cache of its own, so clearing is forwarded to the operand.
        /// </summary>
        public override void ClearCaches()
        {
            this.stateExpr.ClearCaches();
        }
    }
}

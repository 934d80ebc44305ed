/*
 * Represents a two-operand CTL path operator (until, weak until or release, in universal or
 * existential form) and evaluates it as an MDD of states. The constructor picks the operator from
 * two characters, and both operands are attached afterwards through the StateExpr1 and StateExpr2
 * setters, which must run before evaluation. Each variant is rewritten into the engine's EU and EG
 * together with inversion against mChecking.Groups, union and intersection. Only plain EU also
 * passes the set of places its operands mention. CalculateBool answers EW and AU from parts of
 * that rewrite and tests the initial state for the rest.
 */
using System;
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;


using System.IO;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

namespace MDDAnalysisComponent.CTLExpression
{
    public class TemporalU : Expression
    {

        private TemporalUType type;
        private Expression stateExpr1;
        private Expression stateExpr2;

        private IModelChecking mChecking;


        internal Expression StateExpr1
        {
            set { this.stateExpr1 = value; }
        }

        internal Expression StateExpr2
        {
            set { this.stateExpr2 = value; }
        }





        /// <summary>
        /// The second character selects U, W or R, and any other value throws. For the first
        /// character, only 'A' yields the universal form, so any other character, not just 'E',
        /// gives the existential one.
        /// </summary>
        public TemporalU(char chAlwaysOrExist, char chWeakOrStrong,IModelChecking mChecking)
        {
            
            this.mChecking = mChecking;

            if (chWeakOrStrong == 'U')
            {

                if (chAlwaysOrExist == 'A')
                {
                    this.type = TemporalUType.AU;
                }
                else
                {
                    this.type = TemporalUType.EU;
                }

            }
            else if (chWeakOrStrong == 'W')
            {

                if (chAlwaysOrExist == 'A')
                {
                    this.type = TemporalUType.AW;
                }
                else
                {
                    this.type = TemporalUType.EW;
                }

            }
            else if (chWeakOrStrong == 'R')
            {
                if (chAlwaysOrExist == 'A')
                {
                    this.type = TemporalUType.AR;
                }
                else
                {
                    this.type = TemporalUType.ER;
                }
            }
            else
            {
                throw new Exception();
            }




        }

        public override bool CalculateBool()
        {
            if (this.type == TemporalUType.EW)
            {
                //EW p q  :=  EU (p q)  or  EG p
                return MDDModelChecking.ContainsInitialState(this.mChecking.EU(this.stateExpr1.CalculateMDD(), this.stateExpr2.CalculateMDD())) ||
                    MDDModelChecking.ContainsInitialState(this.mChecking.EG(this.stateExpr1.CalculateMDD()));
            }
            else if (this.type == TemporalUType.AU)
            {
                
                // AU is decided through A[p U q] = not (E[not q U (not p and not q)] or EG not q).
                // If the initial state lies in the EU part, the formula is false; otherwise it
                // holds exactly when the initial state is outside EG not q.
                MDD negp1 = this.stateExpr1.CalculateMDD().MakeInverse(mChecking.Groups);
                MDD negp2 = this.stateExpr2.CalculateMDD().MakeInverse(mChecking.Groups);

                MDD inter = negp1;
                inter.Intersect(negp2);

                MDD newmdd = this.mChecking.EU(negp2, inter);
                if (MDDModelChecking.ContainsInitialState(newmdd))
                    return false;
                return !MDDModelChecking.ContainsInitialState(this.mChecking.EG(negp2));
            }
            return MDDModelChecking.ContainsInitialState(this.CalculateMDD());
        }
        
        public override MDD CalculateMDD()
        {
            if (this.type == TemporalUType.EU)
            {
                // Plain EU passes the places read by both operands, or null when GetAffectedPlaces
                // cannot determine them.
                return this.mChecking.EU(this.stateExpr1.CalculateMDD(), this.stateExpr2.CalculateMDD(),this.GetAffectedPlaces());
            }
            else if (this.type == TemporalUType.AU)
            {
                // Uses the same identity as CalculateBool, built as a set: the complement of E[not
                // q U (not p and not q)], intersected with the complement of EG not q.
                MDD negmp1 = this.stateExpr1.CalculateMDD().MakeInverse(mChecking.Groups);
                MDD negmp2 = this.stateExpr2.CalculateMDD().MakeInverse(mChecking.Groups);
                MDD sAnd = negmp1;
                sAnd.Intersect(negmp2);

                MDD sNegResult = this.mChecking.EU(negmp2,sAnd);
                
                MDD result = sNegResult.MakeInverse(mChecking.Groups);

                result.Intersect(mChecking.EG(negmp2).MakeInverse(mChecking.Groups));

                return result;
            }
            else if (this.type == TemporalUType.AW)
            {
                // Weak until drops the EG term: A[p W q] = not E[not q U (not p and not q)]. Paths
                // on which q never holds but p always does are therefore accepted.
                MDD negp1 = this.stateExpr1.CalculateMDD().MakeInverse(mChecking.Groups);
                MDD negp2 = this.stateExpr2.CalculateMDD().MakeInverse(mChecking.Groups);

                MDD inter = negp1;
                inter.Intersect(negp2);

                MDD result = this.mChecking.EU(negp2, inter).MakeInverse(mChecking.Groups);
                return result;
            }
            else if (this.type == TemporalUType.EW)
            {
                // E[p W q] is E[p U q] united with EG p.
                MDD result = this.mChecking.EU(this.stateExpr1.CalculateMDD(), this.stateExpr2.CalculateMDD());
                result.Union(this.mChecking.EG(this.stateExpr1.CalculateMDD()));
                return result;
            }
            else if(this.type == TemporalUType.AR)
            {
                // p R q = !(!p U !q)

                MDD negmp = this.stateExpr1.CalculateMDD().MakeInverse(mChecking.Groups);
                MDD negmq = this.stateExpr2.CalculateMDD().MakeInverse(mChecking.Groups);

                return mChecking.EU(negmp, negmq).MakeInverse(mChecking.Groups);

            }
            else if(this.type==TemporalUType.ER)
            {
                // E[p R q] is built as E[q U (p and q)] united with EG q. This means q must hold
                // until a state where both hold, or forever.
                MDD mddpq =this.stateExpr1.CalculateMDD();
                mddpq.Intersect(this.stateExpr2.CalculateMDD());

                MDD mddq = this.stateExpr2.CalculateMDD();

                MDD result = this.mChecking.EU(mddq, mddpq);
                result.Union(this.mChecking.EG(mddq));
                return result;
            }
            throw new NotImplementedException();
        }




        /// <summary>
        /// Emits this node and one edge to each operand, then both operand subtrees in order.
        /// </summary>
        public override void DrawDebugHierarchy(TextWriter twriter)
        {
            DrawHelper.WriteNode(twriter, this.id, this.type.ToString());
            DrawHelper.WriteEdge(twriter, this.id, this.stateExpr1.Id);
            DrawHelper.WriteEdge(twriter, this.id, this.stateExpr2.Id);

            this.stateExpr1.DrawDebugHierarchy(twriter);
            this.stateExpr2.DrawDebugHierarchy(twriter);

        }


        /// <summary>
        /// Collects the distinct places mentioned by both operands. Each operand must be a
        /// BoolOperator or an AtomicExpression; any other operand type, or a BoolOperator that
        /// reports null, makes the whole result null. An atomic operand with no place contributes
        /// nothing, and the HashSet removes places named by both sides.
        /// </summary>
        HashSet<Place> GetAffectedPlaces()
        {
            List<Place> list = new List<Place>();

            if (this.stateExpr1 is BoolOperator)
            {
                List<Place> list1 = (this.stateExpr1 as BoolOperator).GetAffectedPlaces();
                if (list1 == null)
                    return null;
                list.AddRange(list1);
            }
            else if(this.stateExpr1 is AtomicExpression)
            {
                Place p =(this.stateExpr1 as AtomicExpression).Place;
                if(p != null)
                    list.Add(p);
            }
            else
            {
                return null;
            }

            if (this.stateExpr2 is BoolOperator)
            {
                List<Place> list2 = (this.stateExpr2 as BoolOperator).GetAffectedPlaces();
                if (list2 == null)
                    return null;
                list.AddRange(list2);
            }
            else if( this.stateExpr2 is AtomicExpression)
            {
                Place p = (this.stateExpr2 as AtomicExpression).Place;
                if (p != null)
                    list.Add(p);
            }
            else
            {
                return null;
            }

            HashSet<Place> finalset = new HashSet<Place>();

            foreach(Place p in list)
            {
                finalset.Add(p);
            }
            return finalset;
        }

        /// <summary>
        /// Forwards to both operands, since this node keeps no cache.
        /// </summary>
        public override void ClearCaches()
        {
            this.stateExpr1.ClearCaches();
            this.stateExpr2.ClearCaches();
        }
    }

}

#define NO_MDD_LOCAL_STRUCTURE_ALTERATION

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.Garvevex.OperationData.ModelChecking
{
    public class MDDModelChecking : IModelChecking
    {
        #region Fields
        private KMGroups groups;
        private LevelsDescriptor<MDDNode, MDDFactory> levelsDescriptor;
        private MDD stateSpace;
        private MDDCommonSaturationKMAlgorithms worker;
        private PetriNetBase.PetriNet petriNet;
        #endregion

        #region Properties
        public KMGroups KMGroups
        {
            get { return groups; }
        }
        public LevelsDescriptor<MDDNode, MDDFactory> LevelsDescriptor
        {
            get { return levelsDescriptor; }
        }
        public MDD StateSpace
        {
            get { return stateSpace; }
            set { stateSpace = value; }
        }
        public IWin32Window OwnerWindow { get; set; }
        #endregion

        public MDDModelChecking(KMGroups groups, MDD stateSpace, PetriNetBase.PetriNet pn)
        {
            this.groups = groups;
            this.worker = new MDDCommonSaturationKMAlgorithms(groups);

            this.stateSpace = stateSpace;
            this.levelsDescriptor = stateSpace.LevelsDescriptor;
            this.petriNet = pn;
        }
        public CTLExpression.Expression BuildCtlExpressionTree(string expr)
        {
            return CTLExpressionBuilder.Build(expr, petriNet, this, false);
        }

        public string GetCTLExpressionFromGUI()
        {
            return GetCTLExpressionFromGUI(petriNet, OwnerWindow);
        }

        public static string GetCTLExpressionFromGUI(PetriNetBase.PetriNet pn, IWin32Window owner, string defaultExpr = "")
        {
            FormCTLExpression form = new FormCTLExpression() { PetriNet = pn, Expression = defaultExpr };
            DialogResult res = form.ShowDialog(owner);
            if (res == DialogResult.OK)
            {
                return form.Expression;
            }
            return null;
        }
        #region Support of model-checking (Ninverse semantic, supplementary structures etc.)
        private MDD Ninverse(HashSet<KMEvent> events, MDD X)
        {
            MDD resultMDD = new MDD(X.LevelsDescriptor);
            foreach (KMEvent item in events)
            {
                KMEvent event_ = item;
                MDDNode resultNode = SatRecFireNInverse(resultMDD, ref event_, X.Root.LevelNumber, X.Root, Transposed.Yes, false);

                if (resultMDD.Root == null)
                    resultMDD.Root = resultNode;
                else
                    resultMDD.Root = resultMDD.UnionNodeLocal(resultMDD.Root, resultNode);
            }
            if (resultMDD.Root == null)
                resultMDD.Root = resultMDD.ZeroNode(resultMDD.LevelsDescriptor.LevelCount - 1);
            resultMDD.MaintainNodes();
            return resultMDD;
        }
        private MDDNode NinverseLocal(HashSet<KMEvent> events, MDD X)
        {
            MDDNode resultNode = null;
            foreach (KMEvent item in events)
            {
                KMEvent event_ = item;
                MDDNode partialNode = SatRecFireNInverse(X, ref event_, X.Root.LevelNumber, X.Root, Transposed.Yes, true);

                if (resultNode == null)
                    resultNode = partialNode;
                else
                    resultNode = X.UnionNodeLocal(resultNode, partialNode);
            }
            if (resultNode == null)
                resultNode = X.ZeroNode(X.LevelsDescriptor.LevelCount - 1);
            return resultNode;
        }
        private void NinverseLocal(KMEvent event_, MDD X)
        {
            X.Root = SatRecFireNInverse(X, ref event_, X.Root.LevelNumber, X.Root, Transposed.Yes, true);
        }
        private void ClassifyEvents(MDD X, out HashSet<KMEvent> EU, out HashSet<KMEvent> ES, ICollection<PetriNetBase.Place> classifyHint)
        {
            EU = new HashSet<KMEvent>();
            ES = new HashSet<KMEvent>();
            int j = 0;
            
            foreach (KMEvent item in groups.Events)
            {
                bool knownInvalidated = false;
                if (classifyHint != null)
                {
                    bool canBeExecutableSoSkip = false;
                    foreach (var p in item.Transition.GetInputPlaces())
                    {
                        if (classifyHint.Contains(p))
                        {
                            canBeExecutableSoSkip = true;
                            break;
                        }
                    }
                    if (!canBeExecutableSoSkip)
                    {
                        foreach (var p in item.Transition.GetOutputPlaces())
                        {
                            if (classifyHint.Contains(p))
                            {
                                canBeExecutableSoSkip = true;
                                break;
                            }
                        }
                        if (!canBeExecutableSoSkip)
                        {
                            knownInvalidated = true;
                        }
                    }
                }
                

                if (j++ % 30 == 0)
                {
                    Console.WriteLine("Memory: {0}, after GC: {1} bytes", GC.GetTotalMemory(false), GC.GetTotalMemory(true));
                }

                MDD resultMDD = X.CloneMDD();
                MDDNode original = resultMDD.Root;

                NinverseLocal(item, resultMDD);
                bool isESCaseOp1 = (resultMDD.UnionNodeLocal(resultMDD.Root, original) == original);
                if (resultMDD.IsNotEmpty && isESCaseOp1)
                    ES.Add(item);
                else
                {
                    if(knownInvalidated)
                    {
                        MessageBox.Show("HIBÁS JÓSLAT!!! Tranzíció: " + item.Transition.Name);
                        throw new Exception("HIBÁS JÓSLAT!!! Tranzíció: " + item.Transition.Name);
                    }
                    resultMDD.Intersect(X);

                    if (resultMDD.IsNotEmpty)
                        EU.Add(item);
                }
                resultMDD.Dispose();
                resultMDD = null;
            }
        }
        public MDD EU(MDD P, MDD Q, ICollection<PetriNetBase.Place> classifyHint)
        {
            return EUsat(P, Q, false, classifyHint);
        }
        #endregion

        #region Model-checking methods
        public MDD EU(MDD P, MDD Q)
        {
            return EUsat(P, Q, false, null);
        }
        public MDD EU(MDD P, MDD Q, bool stopIfInitialStateIncluded)
        {
            return EUsat(P, Q, stopIfInitialStateIncluded, null);
        }
        /// <summary>
        /// EF X
        /// </summary>
        /// <param name="X"></param>
        /// <returns></returns>
        public MDD EF(MDD X)
        {
            X.Intersect(stateSpace);
            X.MaintainNodes();
            X.ClearCaches();
            groups.ClearFireCaches();

            BackSaturate(X, groups.Events);

            return X;
        }

        public bool EFbool(MDD X)
        {
            /*first: restrict back propagation to ReachGraph*/
            X.Intersect(stateSpace);
            return !X.Root.IsZeroNode;
        }

        public bool EGbool(MDD P)
        {
            return ContainsInitialState(EG(P));
        }

        public bool EXbool(MDD P)
        {
            return ContainsInitialState(EX(P));
        }

        public bool EUbool(MDD P, MDD Q)
        {
            return ContainsInitialState(EU(P, Q));
        }


        /// <summary>
        /// EX X
        /// </summary>
        /// <param name="X"></param>
        /// <returns></returns>
        public MDD EX(MDD X)
        {
            MDD Ninv_X = Ninverse(groups.Events, X);
            return Ninv_X;
        }

        /// <summary>
        /// EG P
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public MDD EG(MDD P)
        {
            /******************
            /*EG-bool(p) : boolean
            /*   Y = p;
            /*   while(Y something changed) {
            /*     Y := p /\ Ninv(Y)
            /*   }
            /*   return Y
            **********************/

            if (!P.CheckContainerConsistency() || !stateSpace.CheckContainerConsistency())
                throw new ArgumentException("Invalid MDDs.");

            MDD result = EGtradExperimental(P);

            return result;
        }
        #endregion
        #region Private Model-Checking algorithms

        private MDD EUsat(MDD P, MDD Q, bool stopIfInitialStateIncluded, ICollection<PetriNetBase.Place> classifyHint)
        {
            //Assume P,Q ⊆ Rstar

            //new P*Q product
            MDD PtimesQ = P.CloneMDD();
            PtimesQ.Union(Q);
            PtimesQ.MaintainNodes();

            //EUstat-boo alg (alg 17 MDD-Alg-tezis)
            HashSet<KMEvent> EU, ES;
            ClassifyEvents(PtimesQ, out EU, out ES, classifyHint);

            MDD X = Q.CloneMDD();

            //19.
            BackSaturate(X, ES);
            X.MaintainNodes();

            int iterCNT = 0;
            MDDNode oldRoot;
            do
            {
                iterCNT++;
                Console.WriteLine("Memory: {0} bytes", GC.GetTotalMemory(true));

                //Step 1.
                oldRoot = X.Root;
                oldRoot.IncRef();

                //Step 2.
                MDD tmp = Ninverse(EU, X);
                tmp.Intersect(PtimesQ);
                X.Union(tmp);
                tmp.Dispose();

                //Step 3.
                if(!X.Root.Equals(oldRoot))
                    BackSaturate(X, ES);
                oldRoot.DecRef();

                //early termination
                if (stopIfInitialStateIncluded && ContainsInitialState(X))
                    break;
            }
            while (!X.Root.Equals(oldRoot));
            X.MaintainNodes();
            return X;
        }

        /// <summary>
        /// classical symbolic algo
        /// </summary>
        /// <param name="P"></param>
        /// <returns></returns>
        private MDD EGtrad(MDD P)
        {
            MDD X = P.CloneMDD();
            MDD oldX = null;

            do
            {
                //step2.
                if (oldX != null)
                    oldX.Dispose();
                oldX = X.CloneMDD();

                //steop1.
                X = Ninverse(groups.Events, X);
                X.Intersect(P);

                Console.Write(".");
            } while (oldX.CopyTo(X) != X.Root); //step3.

            return X;
        }
        private MDD EGtradExperimental(MDD P)
        {
            Dictionary<SortedIdIdPair, MDDNode> memory = new Dictionary<SortedIdIdPair, MDDNode>();
            int loopcount = 0;
            

            MDD X = P.CloneMDD();
            X.MaintainNodes();

            MDDNode XoldRoot = null;
            MDDNode Xinit = X.Root;
            Xinit.IncRef();
            do
            {
                loopcount++;

                XoldRoot = X.Root;
                MDDNode tmp = NinverseLocal(groups.Events, X);

                X.Root = X.IntersectNodeLocal(tmp, Xinit, memory);
                Console.Write(".");

                if (loopcount % 15 == 0)
                {
                    XoldRoot.IncRef();
                    X.MaintainNodes();
                    XoldRoot.DecRef();

                    X.ClearCaches();
                    groups.ClearFireCaches();
                }

            } while (XoldRoot != X.Root); //step3.
            Xinit.DecRef();
            return X;
        }
        private void BackSaturate(MDD X, HashSet<KMEvent> events)
        {
            Experimental2BackSaturate(X, events);
        }

        internal void Experimental2BackSaturate(MDD X, HashSet<KMEvent> events)
        {
            if (X.Root == null)
                throw new ArgumentException();

            bool changed = true;
            Dictionary<int, MDDNode> replacement = new Dictionary<int, MDDNode>();

            X.ClearCaches();
            groups.ClearFireCaches();


            for (int k = 1; k < X.LevelsDescriptor.LevelCount; k++)
            {
                List<MDDNode> nodes = X.GetContainer(k).NodesToList();
                foreach (MDDNode node in nodes)
                {
                    if (node.IsZeroNode)
                        continue;
                    MDDLevelNodeContainer container = node.ContainerNative;
                    changed = true;
                    container.RemoveNode(node);
                    for (int i = 0; i < node.EdgeCount; i++)
                    {
                        if (replacement.ContainsKey(node[i].Id))
                            node[i] = replacement[node[i].Id];
                    }

                    while (changed)
                    {
                        changed = false;
                        foreach (KMEvent item in groups.GetEvents(k))
                        {
                            if (events.Contains(item))
                            {
                                KMEvent event_ = item;
                                changed |= worker.SatFire(X, event_, k, node, Transposed.Yes, events);
                            }
                        }
                    }
                    MDDNode checkedIn = container.CheckIn(node);

                    if (node != checkedIn)
                    {
                        replacement.Add(node.Id, checkedIn);
                    }
                }
            }
        }

        #endregion

        #region Tool methods

        private static MDDNode UnionMakeClone(MDD resultMDD, MDDNode Np, MDDNode Nq)
        {
            int currentLevel = Np.LevelNumber;
            if (currentLevel != Nq.LevelNumber)
                throw new ArgumentException();

            if (currentLevel == 0)
            {
                if (Np != resultMDD.LevelsDescriptor.TerminalZERO || Nq != resultMDD.LevelsDescriptor.TerminalZERO)
                {
                    return resultMDD.LevelsDescriptor.TerminalONE;
                }
                return resultMDD.LevelsDescriptor.TerminalZERO;
            }

            if (Np == Np.ContainerNative.ZeroNode)
            {
                if (Nq.ContainerNative.ZeroNode == resultMDD.ZeroNode(Nq.LevelNumber))
                {
                    return Nq; //no copy. result has zero too
                }
                return Nq.CloneSubGraph(resultMDD);
            }

            if (Nq == Nq.ContainerNative.ZeroNode)
            {
                if (Np.ContainerNative.ZeroNode == resultMDD.ZeroNode(Np.LevelNumber))
                {
                    return Np; //no copy. result has zero too
                }
                return Np.CloneSubGraph(resultMDD);
            }

            MDDNode cachedResult = resultMDD.GetFromCacheUNION(currentLevel, Np, Nq);
            if (cachedResult != null)
            {
                return cachedResult;
            }


            MDDNode result = resultMDD.NewNode(currentLevel);
            for (int i = 0; i <= resultMDD.LevelsDescriptor.GetEdgeCount(currentLevel) - 1; i++)
            {
                result[i] = MDDModelChecking.UnionMakeClone(resultMDD, Np[i], Nq[i]);
            }
            result = resultMDD.CheckInKill(currentLevel, result);
            resultMDD.PutInCacheUNION(currentLevel, Np, Nq, result);

            return result;
        }
        /// <summary>
        /// Indicates whether the initial state is included in the <paramref name="mdd"/> or not.
        /// </summary>
        /// <param name="mdd">The <see cref="MDD">MDD</see> to search in.</param>
        /// <returns><b>true</b> if the initial state is contained in the <paramref name="mdd"/>.</returns>
        public static bool ContainsInitialState(MDD mdd)
        {
            return ModelCheckingHelper.ContainsInitialState(mdd);
        }

        //used for evaluating MDD Ninverse(Event e, MDD X) macro operation
        public static MDDNode IntersectMakeClone(MDD resultMDD, MDDNode Np, MDDNode Nq)
        {
            int currentLevel = Np.LevelNumber;
            if (currentLevel != Nq.LevelNumber)
                throw new ArgumentException();

            if (currentLevel == 0)
            {
                if (Np != resultMDD.LevelsDescriptor.TerminalZERO && Nq != resultMDD.LevelsDescriptor.TerminalZERO)
                {
                    return resultMDD.LevelsDescriptor.TerminalONE;
                }
                return resultMDD.LevelsDescriptor.TerminalZERO;
            }

            if (Np == Np.ContainerNative.ZeroNode)
                return (resultMDD.ZeroNode(Np.LevelNumber));

            if (Nq == Nq.ContainerNative.ZeroNode)
                return (resultMDD.ZeroNode(Nq.LevelNumber));

            MDDNode result = resultMDD.NewNode(currentLevel);
            for (int i = 0; i <= resultMDD.LevelsDescriptor.GetEdgeCount(currentLevel) - 1; i++)
            {
                result[i] = MDDModelChecking.IntersectMakeClone(resultMDD, Np[i], Nq[i]);
            }
            result = resultMDD.CheckInKill(currentLevel, result);

            return result;
        }

        #region experimental
        /// <summary>
        /// EG  Ninverse_E
        /// </summary>
        /// <returns>MDD containing the SatRecFireNInverse(e, X)</returns>
        private MDDNode SatRecFireNInverse(MDD mdd, ref KMEvent α, int l, MDDNode Nq, Transposed transposedKroenecker, bool local)
        {
            if (l < α.Bot)
            {
#if NO_MDD_LOCAL_STRUCTURE_ALTERATION
                if (l > 0 && !local)
                {
                    //0-node cache mûködésének a megtartása miatt.
                    MDDNode tmp = Nq.CloneSubGraph(mdd);
                    return tmp;
                }
#endif
                return Nq;
            }

            #region next line not to forget
            // kezeli, mert SatFire(e, l - 1, j, Nq[i]) = Nq[i] egyenlõség biztosan teljesül,
            // mivel az esemény szintje nagyobb vagy egyenlõ l - 1-nél.
            #endregion

            // Conslusion: egy rekurziós hívásra minden aktuálisan vizsgált csomópont csak egy szor
            // kerül megvizsgálásra, mert a cache-ben el vannak tárolva az eredmények.

            MDDNode cachedResult = groups.GetFromCacheFire(l, α, Nq);
            if (cachedResult != null)
            {
                return cachedResult;
            }


            MDDNode result = mdd.NewNode(l);
            KMGroup grp = groups.GetGroup(l);

            //solution for electionNP4-26.mdd (=== improve time ===)
            HashSet<int> nonzeroIndices = grp.FillScriptL(α, Nq, transposedKroenecker);

            
            while(nonzeroIndices.Count > 0)
            {
                int i = nonzeroIndices.First();
                nonzeroIndices.Remove(i);

                MDDNode nextNode = SatRecFireNInverse(mdd, ref α, l - 1, Nq[i], transposedKroenecker, local);

                if (nextNode != mdd.ZeroNode(l - 1))
                {
                    int j = grp.GetJItem(α, i, transposedKroenecker);
                    if (j != -1)
                    {
                        MDDNode newResultNode;
                        if (local)
                        {
                            newResultNode = mdd.UnionNodeLocal(nextNode, result[j]);
                        }
                        else
                        {
                            newResultNode = UnionMakeClone(mdd, nextNode, result[j]);
                        }
                        if (newResultNode != result[j])
                        {
                            result[j] = newResultNode;
                        }
                    }
                }
            }
            result = mdd.CheckInKill(l, result);
            groups.PutInCacheFIRE(l, α, Nq, result);
            return result;
        }
        #endregion
        #endregion

        public IGroups Groups
        {
            get { return groups; }
        }
    }
}

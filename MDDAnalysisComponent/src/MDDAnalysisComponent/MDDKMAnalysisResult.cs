using System;
using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent
{
    public class MDDKMAnalysisResult
    {
        private MDDSaturationWithKMData sat;
        private MDD stateSpace;

        public bool StateSpaceNotNull
        {
            // Both the state space and its root are tested.
            get { if (sat.StateSpace == null || sat.StateSpace.Root == null) return false; else return true; }
        }

        /// <summary>
        /// Instantiates an MDD decision diagram with the MDDSaturationWithKMData passed 
        /// as a parameter.
        /// </summary>
        /// <param name="sat"></param>
        public MDDKMAnalysisResult(MDDSaturationWithKMData sat)
        {
            this.sat = sat;
        }

        #region ExplanationRequired

        /// <summary>
        /// Decision Diagram initialized with Values.
        /// </summary>
        private MDD ResultMDD
        {
            get { return sat.StateSpace; }
        }

        public PetriNet PetriNet
        {
            get { return sat.PetriNet; }
        }

        /// <summary>
        /// Levels and the Variables they are ordered at
        /// </summary>
        private LevelsDescriptor<MDDNode, MDDFactory> MDDLevelsDescriptor
        {
            get { return sat.StateSpace.LevelsDescriptor; }
        }
        #endregion

        /// <summary>
        /// Number of States in the ResultMDD decision diagram. StateCount in the case of 
        /// MDD decision diagram represents the number of strings specified at its lowest
        /// (bottom-most level). The strings are made up of the characters of the cardinal
        /// set.
        /// </summary>
        public long StateCount
        {
            get
            {
                if(sat.StateSpace != null && sat.StateSpace.Root != null)
                {
                    // This reads the cached SolutionCount as is and needs a non-null Root, whereas
                    // GetStateCount resets the counts first.
                    return sat.StateSpace.Root.SolutionCount;
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool ModelCheck(string expr)
        {
            bool ok = false;
            // A false result also means that no state space or root exists, not only that the
            // formula fails.
            if(ResultMDD != null)
            {
                if(ResultMDD.Root != null)
                {
                    ok = sat.RunModelChecking(expr);
                }
            }
            return ok;
        }

        public void ModelCheckGUI(System.Windows.Forms.IWin32Window ownerWindow)
        {
            sat.EnableUIInteractions(ownerWindow);
            // This runs only after the owner window has been handed to sat.
            sat.RunModelCheckingOnGUI();
        }

        /// <summary>
        /// It returns the bound for a particular place passed as the argument.
        /// 
        /// </summary>
        /// <param name="place"></param>
        /// <returns></returns>
        public int GetBound(Place place)
        {
            // The bound stays 0 when the place belongs to no group or has no reachable state
            // holding tokens.
            int bound = 0;
            // Level 0 is skipped, so with a LevelCount of 4 the levels scanned are 1, 2 and 3.
            for (int level = 1; level < MDDLevelsDescriptor.LevelCount; level++)
            {
                var grp = sat.KMGroups.GetGroup(level);
                if (grp.Places.Contains(place))
                {
                    foreach (int state in grp.UncolouredStatesDescriptor.GloballyReachableStates)
                    {
                        var tok = grp.UncolouredStatesDescriptor.GetTokenCount(state, place);
                        if (tok > bound)
                            bound = tok;
                    }
                }
            }
            return bound;
        }
        /// <summary>
        /// Used to store bound of all the places.
        /// </summary>
        /// <returns></returns>
        public Dictionary<Place, int> GetAllBounds()
        {
            Dictionary<Place, int> dict = new Dictionary<Place, int>();
            // An absent levels descriptor yields an empty dictionary.
            if (ResultMDD == null || MDDLevelsDescriptor == null)
                return dict;
            for (int level = 1; level < MDDLevelsDescriptor.LevelCount; level++)
            {
                var grp = sat.KMGroups.GetGroup(level);
                foreach (Place place in grp.UncolouredStatesDescriptor.Places)
                {
                    // A place shared by several groups is added only once, since GetBound already
                    // scans every level.
                    if (!dict.ContainsKey(place))
                        dict.Add(place, GetBound(place));
                }
            }
            return dict;
        }
        public long GetStateCount()
        {
            // The counts are reset first so that a stale cached value is not returned.
            ResultMDD.ResetSolutionCounts();
            return ResultMDD.Root.SolutionCount;
        }
    }
}

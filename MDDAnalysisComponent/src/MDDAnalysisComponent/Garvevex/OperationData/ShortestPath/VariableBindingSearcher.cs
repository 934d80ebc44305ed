/*
 * Finds which binding of a coloured transition leads from one symbolic state to another by
 * replaying it. It restores each group to the first state, fires the transition with each
 * candidate binding, and compares the groups' resulting states with the second state.
 */
using PetriNetBase.CPN.Binding;
using PetriNetBase.CPN;
using MDDAnalysisComponent.Garvevex.Groups;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath
{
    public class VariableBindingSearcher
    {
        private static void RestoreState(SymbolicState state, MDD2KGroups groups)
        {
            // Group 0 is skipped; groups 1 through GroupCount-1 each read slot i of the state.
            for(int i=1;i<groups.GroupCount;++i)
            {
                groups.GetMDD2KGroup(i).RestoreState(state[i]);
            }
        }

        public static GlobalBinding GetBinding(SymbolicState state1, SymbolicState state2, ColouredTransition transition, MDD2KGroups groups)
        {
            RestoreState(state1, groups);
            // Bindings are listed after restoring state1, so the candidates come from that state.
            var possibleBindings = transition.GetPossibleBindings(false);
            foreach (GlobalBinding binding in possibleBindings)
            {
                // The groups are restored before every firing, because the previous firing left
                // them changed.
                RestoreState(state1, groups);
                transition.FireWithBinding(binding);
                if (IsCurrentStateEquals(state2, groups))
                {
                    return binding;
                }
            }
            // Returns null when no binding reaches state2, and the groups are left in the last
            // fired state.
            return null;
        }

        private static bool IsCurrentStateEquals(SymbolicState state, MDD2KGroups groups)
        {
            for (int i = 1; i < groups.GroupCount; ++i)
            {
                if (groups.GetMDD2KGroup(i).GetCurrentStateId() != state[i])
                    return false;
            }
            return true;
        }        
    }
}

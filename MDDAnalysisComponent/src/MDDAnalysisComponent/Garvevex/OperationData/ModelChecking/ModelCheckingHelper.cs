/*
 * Walks from the root through child 0 at each level, returning true when that path reaches the ONE
 * terminal.
 */
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

public static class ModelCheckingHelper
{
    public static bool ContainsInitialState(MDD mdd)
    {
        var state = mdd.Root;
        while (state.LevelNumber > 0)
            state = state[0];

        // Compared by reference, so only that exact terminal node counts.
        return ReferenceEquals(state, mdd.LevelsDescriptor.TerminalONE);
    }
}

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// Global switches read across the plugin. LogToConsole takes 0 to 3; the other flags turn
    /// single analysis steps on or off.
    /// </summary>
    static class Config
    {
        internal static bool UseStubbornSets = true;
        internal static bool StorePartialSolutions = true;
        internal static int LogToConsole=0; //0==off, 1==only PF, 2==only T-inv, 3==Both
        internal static bool FilterByTinvariants = true;
        internal static bool CheckStateEquBeforeIncrement = true;
        internal static bool UseSubtreeOmission = true;
        internal static bool TryToPutTokensOnFilteredInvariant = false;
        internal static bool FilterDeadTransitions = true;
        internal static bool GenerateStateSpaceGraph = false;
    }
}

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// The window that runs Reachability. Both calls arrive on the thread running the search.
    /// </summary>
    public interface ICaller
    {
        void ReachabilityFinishedCallback(ReachabilityResult result);

        /// <summary>
        /// Log text written through ConsoleHandler.
        /// </summary>
        void WriteToConsole(string text);
    }
}

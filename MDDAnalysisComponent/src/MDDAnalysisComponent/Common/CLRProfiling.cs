using System;
using System.Diagnostics;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// This static class uses the CLRProfilerControl .NET dll to communicate with the 
    /// .NET memory profiler.
    /// </summary>
    public static class CLRProfiling
    {
        /// <summary>
        /// Sets the output path for the CLR Profiler log file.
        /// </summary>
        public static string OutputPath
        {
            // The profiler reads its output location from the OMV_PATH environment variable of
            // this process, so it must be set before the log file is created.
            set
            {
                Environment.SetEnvironmentVariable("OMV_PATH", value);
            }
        }

        /// <summary>
        /// Dumps the heap.
        /// </summary>
        [Conditional("TRACE")]
        public static void DumpHeap()
        {
            // Every profiler failure is caught and only reported, so a heap dump never stops the
            // analysis.
            try
            {
                bool allocationLoggingActive = CLRProfilerControl.AllocationLoggingActive;
                
                if (!allocationLoggingActive)
                {
                    // We need allocation logging to be on to be able to 
                    // really dump the heap. That's what CLR Profiler does.
                    CLRProfilerControl.AllocationLoggingActive = true;
                    Console.WriteLine("Allocation logging enabled to dump the content of the heap. After that it will be turned off again.");
                }

                CLRProfilerControl.DumpHeap();

                // Logging is switched off again only if this method turned it on, so the caller's
                // earlier setting is kept.
                if (!allocationLoggingActive)
                {
                    CLRProfilerControl.AllocationLoggingActive = false;
                }

                Console.WriteLine("[Profiling] Heap dump done.");
            }
            catch
            {
                Console.WriteLine("[Profiling] Failed to dump heap!");
            }
        }

        /// <summary>
        /// Logs the comment.
        /// </summary>
        /// <param name="str">The comment.</param>
        [Conditional("TRACE")]
        public static void LogComment(string str)
        {
            // Calls to these TRACE-conditional methods are removed entirely from builds without
            // TRACE, including evaluation of their arguments.
            CLRProfilerControl.LogWriteLine(str);
            Console.WriteLine("[Profiling] Logged: {0}.", str);
        }

        /// <summary>
        /// Logs the comment and formatting the comment.
        /// </summary>
        /// <param name="format">The comment format.</param>
        /// <param name="args">The arguments for formatting.</param>
        [Conditional("TRACE")]
        public static void LogComment(string format, params object[] args)
        {
            CLRProfilerControl.LogWriteLine(format, args);
            Console.WriteLine("[Profiling] Logged: {0}.", string.Format(format, args));
        }

        /// <summary>
        /// Turns on allocation logging.
        /// </summary>
        [Conditional("TRACE")]
        public static void AllocationLoggingOn()
        {
            CLRProfilerControl.AllocationLoggingActive = true;
            Console.WriteLine("[Profiling] Allocation logging turned on.");
        }

        /// <summary>
        /// Turns off allocation logging.
        /// </summary>
        [Conditional("TRACE")]
        public static void AllocationLoggingOff()
        {
            CLRProfilerControl.AllocationLoggingActive = false;
            Console.WriteLine("[Profiling] Allocation logging turned off.");
        }

        /// <summary>
        /// Turns on call logging.
        /// </summary>
        [Conditional("TRACE")]
        public static void CallLoggingOn()
        {
            CLRProfilerControl.CallLoggingActive = true;
            Console.WriteLine("[Profiling] Call logging turned on.");
        }

        /// <summary>
        /// Turns off call logging.
        /// </summary>
        [Conditional("TRACE")]
        public static void CallLoggingOff()
        {
            CLRProfilerControl.CallLoggingActive = false;
            Console.WriteLine("[Profiling] Call logging turned off.");
        }
    }
}

// Stand-in for CLRProfilerControl.dll, the control class through which a program talks to the CLR Profiler
// (class CLRProfilerControl in the global namespace, static members). Only the members MDDAnalysisComponent's
// Common/CLRProfiling.cs calls. No profiler is attached under Mono: the logging switches are kept as state,
// and comments and heap dumps go as lines to a log file in the folder named by OMV_PATH (the profiler's
// output location, set through CLRProfiling.OutputPath), or the temp folder when it is not set.
using System;
using System.IO;

public static class CLRProfilerControl
{
    private static readonly object logLock = new object();

    /// <summary>Whether allocations are logged.</summary>
    public static bool AllocationLoggingActive { get; set; }

    /// <summary>Whether calls are logged.</summary>
    public static bool CallLoggingActive { get; set; }

    /// <summary>Writes a comment line into the profiler log.</summary>
    public static void LogWriteLine(string comment)
    {
        lock (logLock)
        {
            File.AppendAllText(LogPath, comment + Environment.NewLine);
        }
    }

    /// <summary>Writes a formatted comment line into the profiler log.</summary>
    public static void LogWriteLine(string format, params object[] args)
    {
        LogWriteLine(string.Format(format, args));
    }

    /// <summary>Records a heap dump: the managed heap size after a full collection.</summary>
    public static void DumpHeap()
    {
        if (!AllocationLoggingActive)
        {
            throw new InvalidOperationException("Allocation logging must be active to dump the heap.");
        }
        long bytes = GC.GetTotalMemory(true);
        LogWriteLine("Heap dump {0:o}: {1} bytes", DateTime.Now, bytes);
    }

    private static string LogPath
    {
        get
        {
            string dir = Environment.GetEnvironmentVariable("OMV_PATH");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.GetTempPath();
            }
            return Path.Combine(dir, "CLRProfilerControl.log");
        }
    }
}

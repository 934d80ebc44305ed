/*
 * Runs one timed state-space or bounded-saturation measurement on the Petri net held by an
 * application descriptor and writes a semicolon-separated result line, prefixed with AUTOMEAS, to
 * the console. Measure reads the shared parameters and can start a watchdog timer. It then
 * branches on whether an unbounded_ssg parameter is present, going to MeasureUnboundedSsg or
 * MeasureBounded, and each of these switches on the method string to a single measurement routine.
 * A routine builds and runs its analysis, then passes the elapsed milliseconds to PrintRuntime,
 * which builds the line from the fields filled while the parameters were parsed. If the timer
 * fires first, TimeoutKill prints a timeout line and ends the process.
 */
using System;
using System.Threading;
using MDDAnalysisComponent.Garvevex.OperationData;
using System.Diagnostics;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent
{
    class AutomatedMeasurement
    {
        /// <summary>
        /// Run settings filled by Measure and MeasureBounded and read back by PrintRuntime; on the
        /// unbounded path initbound and increment stay 0 and expr stays null, so those columns
        /// print as 0, 0 and empty.
        /// </summary>
        private string measid = "";
        PetriNetBase.PetriNet petriNet;
        int initbound;
        int increment;
        string expr;
        string method;
        LevelDecompositionMode leveling;
        bool expectedresult;
        int timeout;
        /// <summary>
        /// Held in a field so the watchdog timer stays reachable, and so able to fire, for the
        /// whole run.
        /// </summary>
        private Timer timeoutTimer;

        /// <summary>
        /// Looks up a required parameter; a missing key raises ArgumentException naming the key, so
        /// a bad configuration stops before any analysis starts.
        /// </summary>
        private string GetParam(string paramname, PetriTool.PDNAppDescriptor appDescriptor)
        {
            if (appDescriptor.Parameters.ContainsKey(paramname))
            {
                return appDescriptor.Parameters[paramname];
            }
            else
            {
                throw new ArgumentException("The following parameter is missing: " + paramname);
            }
        }

        /// <summary>
        /// Set by Measure before dispatch; the unbounded routines take the net from here rather
        /// than from the petriNet field, so they depend on Measure having run first.
        /// </summary>
        public static PetriTool.PDNAppDescriptor staticAppDescriptor;

        public void Measure(PetriTool.PDNAppDescriptor appDescriptor)
        {
            staticAppDescriptor = appDescriptor;

            petriNet = appDescriptor.CurrentPetriNet;
            // The leveling text must name a LevelDecompositionMode member, otherwise Enum.Parse
            // throws.
            leveling = (LevelDecompositionMode)Enum.Parse(typeof(LevelDecompositionMode), GetParam("leveling", appDescriptor));
            measid = GetParam("measid", appDescriptor);
            method = GetParam("method", appDescriptor);

            // Optional watchdog that first fires timeout + 5 seconds after it is armed and then
            // every second; for timeout = 60 the first callback comes at 65000 ms, printing
            // "timeout (>60 s)" and exiting.
            if (appDescriptor.Parameters.ContainsKey("timeout"))
            {
                timeout = int.Parse(appDescriptor.Parameters["timeout"]);
                Console.WriteLine("AUTOMEAS;"+"Timeout: {0} s", timeout);
                TimerCallback timerCallback = (o) => { TimeoutKill(); };
                timeoutTimer =
                    new Timer(timerCallback , null, (timeout+5)*1000, 1000);
            }

            // Only the presence of unbounded_ssg matters, not its value; without it, the bounded
            // parameters become required.
            if (appDescriptor.Parameters.ContainsKey("unbounded_ssg"))
            {
                MeasureUnboundedSsg(appDescriptor);
            }
            else
            {
                MeasureBounded(appDescriptor);
            }
        }

        private void MeasureUnboundedSsg(PetriTool.PDNAppDescriptor appDescriptor)
        {
            switch (method)
            {
                case "mdd2k_ssg":
                    UnboundedSsg2K();
                    break;
                case "km_ssg":
                    UnboundedSsgKM();
                    break;
                default:
                    Console.WriteLine(
                          "AUTOMEAS;" + "Unknown method in MeasureUnboundedSsg: " + method);
                    throw new Exception("Unknown method in MeasureUnboundedSsg: " + method);

            }
        }

        /// <summary>
        /// The stopwatch starts after the analysis object is built, so only the MDDKMSSAnalyze call
        /// is timed; a result without a state space throws, so no result line is written.
        /// </summary>
        private void UnboundedSsgKM()
        {
            MDDAnalysis mddAnalysis = new MDDAnalysis();

            Stopwatch timer = Stopwatch.StartNew();

            MDDKMAnalysisResult mddresult = mddAnalysis.MDDKMSSAnalyze(staticAppDescriptor.CurrentPetriNet, leveling);
            if (mddresult.StateSpaceNotNull)
            {
                PrintRuntime("km_ssg", timer.ElapsedMilliseconds);
            }
            else
            {
                Console.WriteLine("Something went wrong.");
                throw new Exception("Error occured during UnboundedSsgKM");
            }
        }

        /// <summary>
        /// Same flow as UnboundedSsgKM for the MDD2K analysis, with success judged by a non-null
        /// StateSpace.
        /// </summary>
        private void UnboundedSsg2K()
        {
            MDDAnalysis mddAnalysis = new MDDAnalysis();

            Stopwatch timer = Stopwatch.StartNew();

            AnalysisStateSpaceResult mddresult = mddAnalysis.MDD2KSSAnalyze(staticAppDescriptor.CurrentPetriNet, leveling);
            if (mddresult.StateSpace != null)
            {
                PrintRuntime("mdd2k_ssg", timer.ElapsedMilliseconds);
            }
            else
            {
                Console.WriteLine("Something went wrong.");
                throw new Exception("Error occured during UnboundedSsg2K");
            }
        }


        /// <summary>
        /// Parses initbound, increment, expr and expectedresult before choosing the routine, so
        /// every bounded method, Unlimited included, needs all four; malformed numbers or booleans
        /// throw FormatException and an unrecognised method throws a plain Exception.
        /// </summary>
        internal void MeasureBounded(PetriTool.PDNAppDescriptor appDescriptor)
        {
            initbound = int.Parse(GetParam("initbound", appDescriptor));
            increment = int.Parse(GetParam("increment", appDescriptor));
            expr = GetParam("expr", appDescriptor);
            expectedresult = bool.Parse(GetParam("expectedresult", appDescriptor));

            switch (method)
            {
                case "compacting":
                    Compacting();
                    break;
                case "compactingsubtract":
                    CompactingSubtract();
                    break;
                case "unlimited":
                    Unlimited();
                    break;
                case "restarting":
                    Restarting();
                    break;
                case "continuing":
                    Continuing();
                    break;
                default:
                    throw new Exception();

            }
        }

        private void PrintCtorCounts()
        {
            Console.WriteLine("AUTOMEAS;" + "MEMORY;" + "{0};" + "MDDNode=;" + "{1};" + "EDDNode=;" + 
                "{2};" + "MDD2KNode={3}",
                  measid, MDDNode.CtorCount, EDDNode.CtorCount, MDD2KNode.CtorCount);
        }

        /// <summary>
        /// Timer callback: the runtime -1 makes PrintRuntime write the timeout text, then the
        /// process ends with exit code 0 while the analysis may still be running.
        /// </summary>
        private void TimeoutKill()
        {
            PrintRuntime(method, -1);
            Environment.Exit(0);
        }

        /// <summary>
        /// Compacting bounded saturation with MDD2K next-state storage and subtraction below bottom
        /// turned off; the runtime comes from the saturation's own LastRunMs.
        /// </summary>
        private void Compacting()
        {
            var descriptor = new IncrementalBoundadSaturationDescriptor()
            {
                Expression = expr,
                InitialBound = initbound,
                Increment = increment,
                ExpectedResult = expectedresult,
                PetriNet = petriNet,
                NextStateStorageType = IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2K,
                LevelingMethod = leveling
            };

            // A static switch rather than a descriptor field, so it keeps its value for any later
            // saturation in the same process; each compacting routine therefore sets it explicitly
            // before building its run.
            EDDBounded2KConsSaturationData.UseSubtractionBelowBot = false;

            var saturation = new CompactingBoundedSaturation(descriptor);
            saturation.Run(false);
            PrintRuntime("Compacting", saturation.LastRunMs);
        }

        /// <summary>
        /// Identical to Compacting except that the static subtraction switch is set to true.
        /// </summary>
        private void CompactingSubtract()
        {
            var descriptor = new IncrementalBoundadSaturationDescriptor()
            {
                Expression = expr,
                InitialBound = initbound,
                Increment = increment,
                ExpectedResult = expectedresult,
                PetriNet = petriNet,
                NextStateStorageType = IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2K,
                LevelingMethod = leveling,
            };

            EDDBounded2KConsSaturationData.UseSubtractionBelowBot = true;

            var saturation = new CompactingBoundedSaturation(descriptor);
            saturation.Run(false);
            PrintRuntime("CompactingSubtract", saturation.LastRunMs);
        }

        /// <summary>
        /// Uses a fixed initial bound, zero increment and approximate truncation instead of the
        /// parsed initbound and increment; the output line still shows the parsed values because
        /// PrintRuntime reads the fields.
        /// </summary>
        private void Unlimited()
        {
            var descriptor = new IncrementalBoundadSaturationDescriptor()
            {
                Expression = expr,
                InitialBound = 2147482647,
                Increment = 0,
                ExpectedResult = expectedresult,
                PetriNet = petriNet,
                NextStateStorageType = IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2K,
                LevelingMethod = leveling,
                TruncateMethod = MDDAnalysisComponent.Garvevex.OperationData.EDDBoundedSaturationData
                    .TruncateMethod.TruncateApprox
            };

            var saturation = new IncrementalBoundedSaturation(descriptor);
            saturation.Run(false);
            PrintRuntime("Unlimited", saturation.LastRunMs);
        }

        /// <summary>
        /// Incremental saturation with exact truncation and MDD2K storage; Continuing differs only
        /// in using MDD2KContinuing storage.
        /// </summary>
        private void Restarting()
        {
            var descriptor = new IncrementalBoundadSaturationDescriptor()
            {
                Expression = expr,
                InitialBound = initbound,
                Increment = increment,
                ExpectedResult = expectedresult,
                PetriNet = petriNet,
                NextStateStorageType = IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2K,
                LevelingMethod = leveling,
                TruncateMethod = MDDAnalysisComponent.Garvevex.OperationData.EDDBoundedSaturationData
                    .TruncateMethod.TruncateExact
            };

            var saturation = new IncrementalBoundedSaturation(descriptor);
            saturation.Run(false);
            PrintRuntime("Restarting", saturation.LastRunMs);
        }

        private void Continuing()
        {
            var descriptor = new IncrementalBoundadSaturationDescriptor()
            {
                Expression = expr,
                InitialBound = initbound,
                Increment = increment,
                ExpectedResult = expectedresult,
                PetriNet = petriNet,
                NextStateStorageType = IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2KContinuing,
                LevelingMethod = leveling,
                TruncateMethod = MDDAnalysisComponent.Garvevex.OperationData.EDDBoundedSaturationData
                    .TruncateMethod.TruncateExact
            };

            var saturation = new IncrementalBoundedSaturation(descriptor);
            saturation.Run(false);
            PrintRuntime("Continuing", saturation.LastRunMs);
        }

        /// <summary>
        /// Writes measid;net name;method;initbound;increment;leveling;expr;runtime;local time. A
        /// negative runtime becomes the timeout text, so -1 with timeout 60 gives "timeout (&gt;60
        /// s)"; otherwise the milliseconds print as digits, such as 1234.
        /// </summary>
        private void PrintRuntime(string method, long runtime)
        {
            string runtimestr = 
                (runtime < 0) ?
                String.Format("timeout (>{0} s)", timeout) 
                : runtime.ToString();

            Console.WriteLine("AUTOMEAS;" + "{0};" + "{1};" + "{2};" + "{3};" + "{4};" + "{5};" + "{6};" + "{7};" + "{8}",
                measid, petriNet.Name, this.method, initbound, increment,
                leveling, expr, runtimestr, DateTime.Now.ToString()
                );
        }
    }
}

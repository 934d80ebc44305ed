/*
 * Collects timing, call counts, cache hit and miss counts, cycle-detection pass counts and
 * heuristic cut counts for one model-checking run, and renders them as a Hungarian text report or
 * as semicolon-separated CSV rows. One Stopwatch is shared by all phases: PhaseStarted and
 * PhaseEnded add its elapsed ticks to the current phase's bucket and keep a stack of interrupted
 * phases, so the counts recorded by MethodCall, CacheHit and CacheMiss land in whichever phase is
 * current at that moment. Stop adds the last interval and makes every recording method except
 * RegisterOptimizations and the property setters return at once. The report and CSV methods only
 * read this state, so they work before or after Stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics; // Stopwatch
using System.Linq;
using System.IO;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    public class Profiler
    {
        #region Private data
        /// <summary>
        /// Set once by Stop; after that every recording method except RegisterOptimizations returns
        /// without changing anything.
        /// </summary>
        private bool closed = false;

        /// <summary>
        /// Measures only the interval since the last phase change; each change adds its elapsed
        /// ticks to phaseTime of the phase that was current and then restarts it.
        /// </summary>
        private Stopwatch sw = new Stopwatch();

        /// <summary>
        /// Phases interrupted by PhaseStarted, given back in last-in first-out order by PhaseEnded.
        /// </summary>
        private Stack<Phases> phaseStack = new Stack<Phases>();

        /// <summary>
        /// Starts at the Phases value 0, so time and counts recorded before any PhaseStarted go to
        /// that phase.
        /// </summary>
        private Phases currentPhase = 0;

        /// <summary>
        /// Accumulated TimeSpan ticks per phase, indexed by the integer value of Phases; every such
        /// value must lie between 0 and the member count minus one.
        /// </summary>
        private long[] phaseTime = new long[Enum.GetNames(typeof(Phases)).Length];

        private int[] timesCalled = new int[Enum.GetNames(typeof(Methods)).Length];
        /// <summary>
        /// Only the outer array exists here; the constructor allocates one row per phase, each
        /// sized by the Methods member count.
        /// </summary>
        private int[][] timesCalledInPhase = new int[Enum.GetNames(typeof(Phases)).Length][];

        private int[] cacheHits = new int[Enum.GetNames(typeof(Caches)).Length],
                      cacheMisses = new int[Enum.GetNames(typeof(Caches)).Length];
        /// <summary>
        /// Per-phase rows sized by the Caches member count, allocated in the constructor like
        /// timesCalledInPhase.
        /// </summary>
        private int[][] cacheHitsInPhase = new int[Enum.GetNames(typeof(Phases)).Length][],
                        cacheMissesInPhase = new int[Enum.GetNames(typeof(Phases)).Length][];

        /// <summary>
        /// Sum of the pass counts given to CircleDetPasses, while circleSymbolicRuns counts only
        /// the calls with a positive count.
        /// </summary>
        private int circleTotalPasses;
        private int circleSymbolicRuns;
        private int circleMaxPasses;

        /// <summary>
        /// The three cut counters are exclusive buckets filled by RegisterOptimizations; a run cut
        /// by both heuristics counts in bothCut only.
        /// </summary>
        private int recurringCut;
        private int circleCut;
        private int bothCut;

        private string modelName, modelType, modelFile, 
                       LTLExpression, LTLNegationNormalForm, _ltlOptimizedForm;
        private int jobId, generalizedAutomatonStateCount, generalizedAutomatonTransitionCount,
                    automatonStateCount, automatonTransitionCount; 
        private long exploredStates, acceptingStates;
        private bool verificationSuccessful;
        /// <summary>
        /// When true, WriteToCsvFile writes no data row, though it still creates a new file with
        /// its header.
        /// </summary>
        private bool invalid;
        #endregion

        #region Public properties
        public string ModelName
        {
            get { return modelName; }
            set { modelName = value; }
        }

        public string ModelType
        {
            get { return modelType; }
            set { modelType = value; }
        }

        public string ModelFile
        {
            get { return modelFile; }
            set { modelFile = value; }
        }

        public int JobId
        {
            get { return jobId; }
            set { jobId = value; }
        }

        /// <summary>
        /// The stored expression may already start with '!'; the text report and the detailed CSV
        /// then treat it as negated and show it without that sign as the specification.
        /// </summary>
        public string LtlExpression
        {
            get { return LTLExpression; }
            set { LTLExpression = value; }
        }

        public string LtlNegationNormalForm
        {
            get { return LTLNegationNormalForm; }
            set { LTLNegationNormalForm = value; }
        }

        public int GeneralizedAutomatonStateCount
        {
            get { return generalizedAutomatonStateCount; }
            set { generalizedAutomatonStateCount = value; }
        }
        public int GeneralizedAutomatonTransitionCount
        {
            get { return generalizedAutomatonTransitionCount; }
            set { generalizedAutomatonTransitionCount = value; }
        }
        public int AutomatonStateCount
        {
            get { return automatonStateCount; }
            set { automatonStateCount = value; }
        }
        public int AutomatonTransitionCount
        {
            get { return automatonTransitionCount; }
            set { automatonTransitionCount = value; }
        }
        public int AutomatonAcceptingStateCount { get; set; }
        public int GeneralizedAutomatonAcceptingStateCount { get; set; }

        public int OptimizedAutomatonTransitionCount { get; set; }
        public int OptimizedAutomatonStateCount { get; set; }
        public int OptimizedAutomatonAcceptingStateCount { get; set; }

        public long ExploredStates
        {
            get { return this.exploredStates; }
            set { this.exploredStates = value; }
        }

        public long AcceptingStates
        {
            get { return this.acceptingStates; }
            set { this.acceptingStates = value; }
        }

        public bool VerificationSuccessful
        {
            get { return this.verificationSuccessful; }
            set { this.verificationSuccessful = value; }
        }

        public int CircleDetectTotalPasses
        {
            get { return circleTotalPasses; }
        }

        public int CircleDetectMaxPasses
        {
            get { return circleMaxPasses; }
        }

        /// <summary>
        /// The setters of the three cut counters overwrite what RegisterOptimizations has counted.
        /// </summary>
        public int RecurringCut
        {
            get { return recurringCut; }
            set { recurringCut = value; }
        }

        public int CircleCut
        {
            get { return circleCut; }
            set { circleCut = value; }
        }

        public int BothCut
        {
            get { return bothCut; }
            set { bothCut = value; }
        }

        /// <summary>
        /// Divides by the number of recorded DoStep calls, not by the number of CircleDetPasses
        /// calls: 30 passes with 10 DoStep calls gives 3.0, and with no DoStep call it is 0.
        /// </summary>
        public double CircleDetectAvgPasses
        {
            get { return timesCalled[(int)Methods.DoStep] == 0 ? 0d : (double)circleTotalPasses / timesCalled[(int)Methods.DoStep]; }
        }

        /// <summary>
        /// Averages only over runs that made at least one pass. For example, 30 passes over 5
        /// started runs gives 6.0; with no started run it is 0.
        /// </summary>
        public double CircleDetectInitiatedAvgPasses
        {
            get { return circleSymbolicRuns == 0 ? 0d : (double)circleTotalPasses / circleSymbolicRuns; }
        }

        /// <summary>
        /// Sums only the buckets in phaseTime, so the interval still running on the stopwatch is
        /// left out until a phase change or Stop adds it.
        /// </summary>
        public TimeSpan TotalRuntime
        {
            get { return new TimeSpan(phaseTime.Sum()); }
        }

        public string LtlOptimizedForm
        {
            get { return _ltlOptimizedForm; }
            set { _ltlOptimizedForm = value; }
        }

        public bool Invalid
        {
            get { return invalid; }
            set { invalid = value; }
        }
        #endregion

        /// <summary>
        /// Field initializers create only the outer arrays of the per-phase tables; this fills in
        /// every row so the recording methods can index any phase.
        /// </summary>
        public Profiler()
        {
            for (int i = 0; i < cacheHitsInPhase.Length; i++)
            {
                cacheHitsInPhase[i] = new int[Enum.GetNames(typeof(Caches)).Length];
            }

            for (int i = 0; i < cacheMissesInPhase.Length; i++)
            {
                cacheMissesInPhase[i] = new int[Enum.GetNames(typeof(Caches)).Length];
            }

            for (int i = 0; i < timesCalledInPhase.Length; i++)
            {
                timesCalledInPhase[i] = new int[Enum.GetNames(typeof(Methods)).Length];
            }
        }

        /// <summary>
        /// Does not change the current phase; time before the first Start is not counted unless a
        /// PhaseStarted call has already restarted the stopwatch.
        /// </summary>
        public void Start()
        {
            if (closed)
                return;
            sw.Start();
        }

        /// <summary>
        /// Raises the method's total and the count of the phase current at the call, so each
        /// per-phase count never exceeds the total.
        /// </summary>
        public void MethodCall(Methods method)
        {
            if (closed)
                return;
            ++timesCalled[(int)method];
            ++timesCalledInPhase[(int)currentPhase][(int)method];
        }

        /// <summary>
        /// Indicates method for profiling, that a new phase of the algorithm has started.
        /// The new phase should have a higher index than the index of the current phase.
        /// </summary>
        /// <param name="phase">The index of the new phase.</param>
        public void PhaseStarted(Phases phase)
        {
            if (closed)
                return;
            // Only a strictly higher phase is accepted, so phases nest in increasing enum order;
            // an equal or lower phase is ignored and its time stays in the current phase.
            if (phase <= currentPhase)
                return;

            // Stop the stopwatch, calculate the time and save it
            sw.Stop();
            // For example, 500 ticks spent in phase 0 before PhaseStarted of phase 2 add 500 to
            // phaseTime[0]; phase 0 is pushed and phase 2 becomes current.
            phaseTime[(int)currentPhase] += sw.Elapsed.Ticks;

            // Push current phase on the stack, and set the new phase as the current phase
            phaseStack.Push(currentPhase);
            // Restart below zeroes and starts the stopwatch even if Start was never called, so a
            // phase change also begins the measurement.
            currentPhase = phase;

            // Restart the stopwatch
            sw.Restart();
        }

        /// <summary>
        /// Indicates method for profiling, thet a phase of the algorithm has finished.
        /// The method only generates output,
        /// if the phase being finished is the one which was previously started by method
        /// <see cref="LTLModelChecking.Profiler.PhaseStarted(Phases)" />, otherwise the input is ignored.
        /// </summary>
        /// <param name="phase"></param>
        public void PhaseEnded(Phases phase)
        {
            if (closed)
                return;
            // Ending a phase other than the current one, or an enclosing phase, is ignored, so
            // start and end calls must pair up innermost first.
            if (phase != currentPhase)
                return;

            // Stop the stopwatch, calculate the time and save it
            sw.Stop();
            // When the stack is empty, the stopwatch stays stopped at zero and the phase stays
            // current. Later time is recorded only after Start is called again.
            phaseTime[(int)currentPhase] += sw.Elapsed.Ticks;

            // If the phase stack is empty, we do not restore any other phase
            if (phaseStack.Count == 0)
            {
                // Reset both stops and zeroes the stopwatch, so a following Stop adds nothing.
                sw.Reset();
                return;
            }

            // Restore the previous phase, and start the stopwatch again
            currentPhase = phaseStack.Pop();
            // Continuing the example: PhaseEnded of phase 2 adds its ticks to phaseTime[2], pops
            // phase 0 back as current and times it from zero again.
            sw.Restart();
        }

        /// <summary>
        /// Records a cache hit in the specified cache in the current phase.
        /// </summary>
        /// <param name="cache">The cache for which a hit was recorded.</param>
        public void CacheHit(Caches cache)
        {
            if (closed)
                return;
            ++cacheHits[(int)cache];
            // The per-phase row is that of the phase current at the moment of the hit, as in
            // MethodCall and CacheMiss.
            ++cacheHitsInPhase[(int)currentPhase][(int)cache];
        }

        /// <summary>
        /// Records a cache miss in the specified cache in the current phase.
        /// </summary>
        /// <param name="cache">The cache for which a miss was recorded.</param>
        public void CacheMiss(Caches cache)
        {
            if (closed)
                return;
            ++cacheMisses[(int)cache];
            ++cacheMissesInPhase[(int)currentPhase][(int)cache];
        }

        /// <summary>
        /// Records one detection run: 0, 4 and 6 give 10 total passes, a maximum of 6 and 2 started
        /// runs, so CircleDetectInitiatedAvgPasses is 5.0.
        /// </summary>
        public void CircleDetPasses(int passes)
        {
            if (closed)
                return;

            if (passes > circleMaxPasses)
                circleMaxPasses = passes;

            circleTotalPasses += passes;

            if (passes > 0)
            {
                ++circleSymbolicRuns;
            }
        }

        /// <summary>
        /// Puts one prevented run into exactly one bucket: both flags count as bothCut only, a
        /// single flag counts in its own bucket, and neither flag counts nothing. It does not
        /// consult closed, so it keeps counting after Stop.
        /// </summary>
        public void RegisterOptimizations(bool recurringCut, bool circleCut)
        {
            if (recurringCut)
            {
                if (circleCut)
                {
                    ++bothCut;
                    return;
                }
                ++this.recurringCut;
                return;
            }

            if (circleCut)
            {
                ++this.circleCut;
            }
        }

        /// <summary>
        /// Stops the profiler. Further method calls of this instance have no effect.
        /// </summary>
        public void Stop()
        {
            // A repeated Stop returns here, so the last interval is added only once.
            if (closed)
                return;

            sw.Stop();
            // If PhaseEnded has just reset the stopwatch, this adds zero.
            phaseTime[(int)currentPhase] += sw.Elapsed.Ticks;
            closed = true;
        }

        #region Methods for obtaining different statistics

        public TimeSpan GetPhaseTime(Phases phase)
        {
            return new TimeSpan(phaseTime[(int)phase]);
        }
        public double GetPhaseTimeRatio(Phases phase)
        {
            // Gives a fraction between 0 and 1; with no time recorded at all, the double division
            // 0/0 gives NaN.
            return (double)phaseTime[(int)phase] / TotalRuntime.Ticks;
        }

        public int GetTimesCalled(Methods method)
        {
            return timesCalled[(int)method];
        }

        public int GetTimesCalledInPhase(Phases phase, Methods method)
        {
            return timesCalledInPhase[(int)phase][(int)method];
        }

        public double GetTimesCalledRateInPhase(Phases phase, Methods method)
        {
            // Share of a method's calls made in the phase, e.g. 8 of 10 gives 0.8; it is NaN if
            // the method was never recorded.
            return (double)GetTimesCalledInPhase(phase, method) / GetTimesCalled(method);
        }

        public int GetCacheHits(Caches cache)
        {
            return cacheHits[(int)cache];
        }

        public int GetCacheMisses(Caches cache)
        {
            return cacheMisses[(int)cache];
        }

        public double GetHitRate(Caches cache)
        {
            // With neither hits nor misses the result is NaN; otherwise hit rate and miss rate add
            // up to 1.
            return (double)GetCacheHits(cache) / (GetCacheHits(cache) + GetCacheMisses(cache));
        }

        public double GetMissRate(Caches cache)
        {
            return (double)GetCacheMisses(cache) / (GetCacheHits(cache) + GetCacheMisses(cache));
        }

        public int GetCacheHitsInPhase(Phases phase, Caches cache)
        {
            return cacheHitsInPhase[(int)phase][(int)cache];
        }

        public int GetCacheMissesInPhase(Phases phase, Caches cache)
        {
            return cacheMissesInPhase[(int)phase][(int)cache];
        }

        /// <summary>
        /// Same division as GetHitRate but over one phase's row, so a phase with no traffic for the
        /// cache gives NaN.
        /// </summary>
        public double GetHitRateInPhase(Phases phase, Caches cache)
        {
            return (double)GetCacheHitsInPhase(phase, cache) / (GetCacheHitsInPhase(phase, cache) + GetCacheMissesInPhase(phase, cache));
        }

        public double GetMissRateInPhase(Phases phase, Caches cache)
        {
            return (double)GetCacheMissesInPhase(phase, cache) / (GetCacheHitsInPhase(phase, cache) + GetCacheMissesInPhase(phase, cache));
        }
        #endregion

        /// <summary>
        /// Builds the Hungarian text report from the current counters; it can be called before
        /// Stop, and then the running interval is missing from every time figure.
        /// </summary>
        public override string ToString()
        {
            StringWriter s = new StringWriter();

            // The timestamp is taken when the report is built, not when the run happened.
            s.WriteLine("Futási statisztika a {0}-i futásról.", DateTime.Now.ToString());
            s.WriteLine(verificationSuccessful ? "A modell teljesítette a specifikációs kritériumot." : "A modell nem teljesítette a specifikációs kritériumot.");
            s.WriteLine();
            s.WriteLine(@"===============================================================================");
            s.WriteLine();
            s.WriteLine("Modell neve:                  " + ModelName);
            s.WriteLine();
            // A stored expression that starts with '!' is taken as already negated, as in the CSV.
            bool negated = LtlExpression != null && LtlExpression.StartsWith("!");
            // For "G p" the lines show "G p" and "!(G p)"; for "!G p" they show "G p" and "!G p".
            // LTLExpression is the field behind LtlExpression, so both hold the same value.
            s.WriteLine("Specifikációs kifejezés:      " + (LtlExpression == null ? "-" : negated ? LtlExpression.Substring(1) : LtlExpression));
            s.WriteLine("    Negálva:                  " + (LTLExpression == null ? "-" : negated ? LTLExpression : "!(" + LTLExpression + ")"));
            s.WriteLine("    Negált normál formában:   " + (LtlNegationNormalForm ?? "-"));
            s.WriteLine("    Optimalizált formában:    " + (LtlOptimizedForm ?? "-"));
            s.WriteLine();
            s.WriteLine("Általánosított automata:");
            s.WriteLine("    Állapotszám:              " + GeneralizedAutomatonStateCount);
            s.WriteLine("    Elfogadóállapot-szám:     " + GeneralizedAutomatonAcceptingStateCount);
            s.WriteLine("    Állapotátmenet-szám:      " + GeneralizedAutomatonTransitionCount);
            s.WriteLine();
            s.WriteLine("Hagyományos automata:");
            s.WriteLine("    Állapotszám:              " + AutomatonStateCount);
            s.WriteLine("    Elfogadóállapot-szám:     " + AutomatonAcceptingStateCount);
            s.WriteLine("    Állapotátmenet-szám:      " + AutomatonTransitionCount);
            s.WriteLine();
            s.WriteLine("Optimalizált automata:");
            s.WriteLine("    Állapotszám:              " + OptimizedAutomatonStateCount);
            s.WriteLine("    Elfogadóállapot-szám:     " + OptimizedAutomatonAcceptingStateCount);
            s.WriteLine("    Állapotátmenet-szám:      " + OptimizedAutomatonTransitionCount);
            s.WriteLine();
            s.WriteLine("Felfedezett állapotok száma:  " + this.exploredStates);
            // The percentage is guarded to 0 when no state was explored; 25 accepting out of 100
            // explored prints 25.00%.
            s.WriteLine("Elfogadó állapotok száma:     {0} ({1:0.00}%)"
                , this.acceptingStates
                , this.exploredStates == 0L ? 0 : (double)this.acceptingStates / this.exploredStates * 100);
            s.WriteLine();
            s.WriteLine("Teljes futási idő:              {0} \t({1} tick)",
                TotalRuntime.ToString(),
                TotalRuntime.Ticks);

            int i;

            // Writes a line for every phase, even those with zero time; if the total is zero the
            // percentage becomes NaN.
            for (i = 0; i < phaseTime.Length; ++i)
            {
                var ts = new TimeSpan(phaseTime[i]);
                s.WriteLine("    {0} fázisban: \t{1} \t({2} tick)\t - {3:0.00}%",
                    Enum.GetName(typeof(Phases), i).PadLeft(15),
                    ts.ToString(),
                    ts.Ticks,
                    (double)ts.Ticks / TotalRuntime.Ticks * 100);
            }

            s.WriteLine();
            s.WriteLine("Függvényhívások:");
            int n;
            // For each method, prints the total and then only the phases with a nonzero count.
            // Since m is nonzero only when n is at least m, the division by n is safe.
            for (i = 0; i < timesCalled.Length; ++i)
            {
                s.WriteLine();
                n = timesCalled[i];
                s.WriteLine("    {0} összesen: \t      {1}",
                    Enum.GetName(typeof(Methods), i).PadLeft(13),
                    n);

                for (int j = 0; j < phaseTime.Length; ++j)
                {
                    int m = timesCalledInPhase[j][i];
                    if (m == 0)
                        continue;

                    s.WriteLine("        {0} fázisban: \t{1} \t({2:0.00}%)",
                        Enum.GetName(typeof(Phases), j).PadLeft(15),
                        m,
                        (double)m / n * 100);
                }

            }

            s.WriteLine();
            s.WriteLine("Körkeresés összesített lépésszáma: " + circleTotalPasses);
            s.WriteLine("               átlagos lépésszáma: " + CircleDetectAvgPasses);
            s.WriteLine("             maximális lépésszáma: " + CircleDetectMaxPasses);
            s.WriteLine("               megkezdett menetek: " + circleSymbolicRuns);
            s.WriteLine("     megkezdett átlagos lépésszám: " + CircleDetectInitiatedAvgPasses);

            s.WriteLine();
            // The sum of the three exclusive buckets counts each prevented run once.
            s.WriteLine("Heurisztikák által megakadályozott szimbolikus futások: " + (RecurringCut + CircleCut +BothCut));
            s.WriteLine("          csak visszatérő állapotokkal megakadályozott: " + RecurringCut);
            s.WriteLine("            csak lokális körkereséssel megakadályozott: " + CircleCut);
            s.WriteLine("             mindkét heurisztika által megakadályozott: " + BothCut);

            s.WriteLine();
            s.WriteLine("Cache statisztika:");
            int h,k;
            int[] hitsInPhase, missesInPhase;

            // For a cache with no traffic at all the total percentages come out as NaN, while the
            // phase loop below skips phases where that cache saw nothing.
            for (h = 0; h < cacheHits.Length; ++h)
            {
                s.WriteLine("    {0} cache:",
                    Enum.GetName(typeof(Caches), h).PadLeft(11));
                s.WriteLine("        Összesen:");
                s.WriteLine("            \t\tTalálat: {0} \t({1:0.00}%)",
                    cacheHits[h],
                    (double)cacheHits[h] / (cacheHits[h] + cacheMisses[h]) * 100);
                s.WriteLine("            \t\tHiba:    {0} \t({1:0.00}%)",
                    cacheMisses[h],
                    (double)cacheMisses[h] / (cacheHits[h] + cacheMisses[h]) * 100);

                for (k = 0; k < cacheHitsInPhase.Length; k++)
                {
                    hitsInPhase = cacheHitsInPhase[k];
                    missesInPhase = cacheMissesInPhase[k];

                    if ((hitsInPhase[h] + missesInPhase[h]) == 0)
                        continue;

                    s.WriteLine("        {0} fázisban:",
                        Enum.GetName(typeof(Phases), k).PadLeft(15));
                    s.WriteLine("            \t\tTalálat: {0} \t({1:0.00}%)",
                        hitsInPhase[h],
                        (double)hitsInPhase[h] / (hitsInPhase[h] + missesInPhase[h]) * 100);
                    s.WriteLine("            \t\tHiba:    {0} \t({1:0.00}%)",
                        missesInPhase[h],
                        (double)missesInPhase[h] / (hitsInPhase[h] + missesInPhase[h]) * 100);
                }
            }

            s.WriteLine();

            s.WriteLine(@"===============================================================================");

            return s.ToString();
        }

        public string GenerateCsvHeader()
        {
            return string.Join(";", EnumerateHeaders());
        }
        public string GenerateSimpleCsvHeader()
        {
            return string.Join(";", EnumerateSimpleHeaders());
        }

        /// <summary>
        /// Columns come from EnumerateValues and line up with GenerateCsvHeader; fields are joined
        /// without quoting, so none may contain a semicolon for the row to match its header.
        /// </summary>
        public string ToCsv()
        {
            return string.Join(";", EnumerateValues());
        }
        public string ToSimpleCsv()
        {
            return string.Join(";", EnumerateSimpleValues());
        }

        /// <summary>
        /// An existing file gets one appended row and no new header, so the file's header must
        /// match the detailed flag used now. A new file gets its header and then the row unless
        /// Invalid.
        /// </summary>
        public void WriteToCsvFile(string path, bool detailed = false)
        {
            FileInfo currentFile = new FileInfo(path);

            if (currentFile.Exists) // file exists write one line
            {
                if (!Invalid)
                {
                    // Disposing the StreamWriter at the end of the using block also closes this
                    // stream.
                    FileStream stream = currentFile.Open(FileMode.Append, FileAccess.Write);
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(detailed ? ToCsv() : ToSimpleCsv());
                    }
                }
            }
            else // file does not exist, write header and line
            {
                // GetDirectoryName is empty for a bare file name, and then there is no directory
                // to create.
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));

                using (StreamWriter writer = currentFile.CreateText())
                {
                    writer.WriteLine(detailed ? GenerateCsvHeader() : GenerateSimpleCsvHeader());

                    if (!Invalid)
                    {
                        writer.WriteLine(detailed ? ToCsv() : ToSimpleCsv());
                    }
                }
            }
        }

        /// <summary>
        /// Twenty columns, in the same order as EnumerateSimpleValues yields them.
        /// </summary>
        private IEnumerable<string> EnumerateSimpleHeaders()
        {
            yield return "Date";

            yield return "Result";
            yield return "Model";
            yield return "ModelType";
            yield return "ModelFile";
            yield return "Id";

            yield return "Specification";

            yield return "Total_runtime";
            yield return "Total_runtime_tick";

            yield return "Algorithm_runtime";
            yield return "Algorithm_runtime_tick";

            yield return "Total_steps_of_SCC_detection";
            yield return "Average_steps_of_SCC_detection";
            yield return "Max_steps_of_SCC_detection";
            yield return "Started_symbolic_SCC_detections";
            yield return "Average_steps_of_started_detections";
            yield return "Cut_symbolic_SCC_detections";
            yield return "Cut_by_recurrent_states";
            yield return "Cut_by_local_search";
            yield return "Cut_by_both";
        }
        private IEnumerable<string> EnumerateSimpleValues()
        {
            yield return DateTime.Now.ToString();

            // A successful verification is written as "No trace found", a failed one as "Trace
            // found".
            yield return this.verificationSuccessful ? "No trace found" : "Trace found";
            yield return ModelName;
            yield return this.modelType;
            yield return this.modelFile;
            yield return this.jobId.ToString();

            // The expression is written as stored, with no handling of a leading '!' here.
            yield return this.LtlExpression == null ? "-" : this.LtlExpression;

            // Algorithm runtime counts only the two symbolic loop check phases; for example, 300
            // and 200 ticks give 500 ticks.
            var algorythmTime = new TimeSpan(this.phaseTime[(int)Phases.SymbolicLoopCheckAlternative] + this.phaseTime[(int)Phases.SymbolicLoopCheck]);

            // Seconds are written as TotalSeconds text in the current culture, so the decimal
            // separator depends on it.
            yield return this.TotalRuntime.TotalSeconds.ToString();
            yield return this.TotalRuntime.Ticks.ToString();

            yield return algorythmTime.TotalSeconds.ToString();
            yield return algorythmTime.Ticks.ToString();

            // Circle detect
            yield return circleTotalPasses.ToString();   // Total_Passes of SCC detection
            yield return CircleDetectAvgPasses.ToString();       // Average_Passes of SCC detection
            yield return CircleDetectMaxPasses.ToString();      // Max_Passes of SCC detection
            yield return circleSymbolicRuns.ToString();          // Started_Symbolic_Runs SCC detection
            yield return CircleDetectInitiatedAvgPasses.ToString(); // Average_Passes_of_started_detections SCC detection

            // Cut
            yield return (this.RecurringCut + this.CircleCut + this.BothCut).ToString(); // Cut Symbolic_Passes
            yield return this.RecurringCut.ToString(); // Cut by Recurring
            yield return this.CircleCut.ToString(); // Cut by Circle
            yield return this.BothCut.ToString(); // Cut by Both
        }

        /// <summary>
        /// The column count depends on the enum sizes: 24 fixed columns, 3 per phase, 1 plus 2 per
        /// phase for each method, 9 for cycle and cut statistics, and 4 plus 4 per phase for each
        /// cache. With 3 phases, 2 methods and 1 cache that gives 24 + 9 + 14 + 9 + 16 = 72.
        /// </summary>
        private IEnumerable<string> EnumerateHeaders()
        {
            yield return "Date";

            yield return "Result";
            yield return "Model";
            yield return "ModelType";
            yield return "ModelFile";
            yield return "Id";

            yield return "Specification";                   // Specification,
            yield return "Negated (if applicable)";         // NotSpecification,
            yield return "Negation normal form";            // SpecificationNNF,
            yield return "Optimalized";                     // OptimizedSpecification,

            yield return "GBA states";                      // GBA
            yield return "GBA accepting";
            yield return "GBA transitions";

            yield return "BA states";                       // BA
            yield return "BA accepting";
            yield return "BA transitions";

            yield return "OPT states";                      // OPT
            yield return "OPT accepting";
            yield return "OPT transitions";

            yield return "State-space";                     // StateSpace,

            yield return "Accepting";                       // Accepting,
            yield return "Accepting (%)";                   // AcceptingPercentage,

            yield return "Runtime";                         // Runtime,
            yield return "Runtime (tick)";                  // RuntimeTick,

            #region Phase runtime
            int i;
            for (i = 0; i < phaseTime.Length; ++i)
            {
                yield return Enum.GetName(typeof(Phases), i) + " (s)";      // ZeroShareTime
                yield return Enum.GetName(typeof(Phases), i) + " (tick)";   // ZeroShareTimeTick
                yield return Enum.GetName(typeof(Phases), i) + " (%)";      // ZeroShareTimeRate
            }
            #endregion

            #region Function calls and calls per phase
            
            for (i = 0; i < timesCalled.Length; ++i)
            {
                // Methods_Total
                yield return Enum.GetName(typeof(Methods), i) + " total";

                for (int j = 0; j < phaseTime.Length; ++j)
                {
                    // Methods_Phase_0
                    yield return Enum.GetName(typeof(Methods), i) + " in pahse " + Enum.GetName(typeof(Phases), j);
                    
                    // Methods_Phase_0_Rate
                    yield return Enum.GetName(typeof(Methods), i) + " in phase " + Enum.GetName(typeof(Phases), j) + " (%)";
                }
            }
            #endregion

            #region Circle statistics

            yield return "Total steps of SCC detection";    // SCCDet_TotalPasses,
            yield return "Average steps of SCC detection";  // SCCDet_AveragePasses,
            yield return "Max. steps of SCC detection";     // SCCDet_MaxPasses,
            yield return "Started symbolic SCC detections"; // SCCDet_StartedRuns,
            yield return "Average steps of started detections"; // SCCDet_AverageStarter,

            #endregion

            #region Cut

            yield return "Cut symbolic SCC detections";         // Cut,
            yield return "Cut by recurrent states";             // CutRecStates,
            yield return "Cut by local search";                 // CutLocalSearch,
            yield return "Cut by both (if applicable)";         // CutBoth,

            #endregion

            #region Cache
            
            for (i = 0; i < this.cacheHits.Length; ++i)
            {
                yield return Enum.GetName(typeof(Caches), i) + " total hits";       // SuccessorCache_Total_Hits
                yield return Enum.GetName(typeof(Caches), i) + " total hits (%)";   // SuccessorCache_Total_Hits_Rate
                yield return Enum.GetName(typeof(Caches), i) + " total miss";
                yield return Enum.GetName(typeof(Caches), i) + " total miss (%)";

                for (int j = 0; j < this.cacheHitsInPhase.Length; ++j)
                {
                    yield return Enum.GetName(typeof(Caches), i) + " hits in phase " + Enum.GetName(typeof(Phases), j);
                    yield return Enum.GetName(typeof(Caches), i) + " hits in phase " + Enum.GetName(typeof(Phases), j) + " (%)";
                    yield return Enum.GetName(typeof(Caches), i) + " misses in phase " + Enum.GetName(typeof(Phases), j);
                    yield return Enum.GetName(typeof(Caches), i) + " misses in phase " + Enum.GetName(typeof(Phases), j) + " (%)";
                }
            }
            
            #endregion
        }

        /// <summary>
        /// Yields the values in exactly the order of EnumerateHeaders; adding or moving a column in
        /// one method needs the same change in the other.
        /// </summary>
        private IEnumerable<string> EnumerateValues()
        {
            yield return DateTime.Now.ToString();

            yield return this.verificationSuccessful ? "No trace found" : "Trace found";
            yield return ModelName;
            yield return this.modelType;
            yield return this.modelFile;
            yield return this.jobId.ToString();

            // Same rule as the text report: a leading '!' marks the stored expression as already
            // negated, so the first column drops it and the second keeps it.
            if (this.LtlExpression != null && this.LtlExpression.StartsWith("!"))
            {
                yield return this.LtlExpression.Substring(1);
                yield return this.LTLExpression;
            }
            else
            {
                yield return this.LtlExpression == null ? "-" : this.LtlExpression;
                yield return this.LTLExpression == null ? "-" : "!(" + this.LTLExpression + ")";
            }
            yield return this.LtlNegationNormalForm == null ? "-" : this.LtlNegationNormalForm;
            yield return this.LtlOptimizedForm == null ? "-" : this.LtlOptimizedForm;

            yield return this.GeneralizedAutomatonStateCount.ToString();
            yield return this.GeneralizedAutomatonAcceptingStateCount.ToString();
            yield return this.GeneralizedAutomatonTransitionCount.ToString();

            yield return this.AutomatonStateCount.ToString();
            yield return this.AutomatonAcceptingStateCount.ToString();
            yield return this.AutomatonTransitionCount.ToString();

            yield return this.OptimizedAutomatonStateCount.ToString();
            yield return this.OptimizedAutomatonAcceptingStateCount.ToString();
            yield return this.OptimizedAutomatonTransitionCount.ToString();

            yield return this.exploredStates.ToString();

            yield return this.acceptingStates.ToString();
            // Written as a fraction rather than a percentage, e.g. 25 of 100 gives 0.25, and 0
            // when nothing was explored.
            yield return (this.exploredStates == 0L ? 0 : (double)this.acceptingStates / this.exploredStates).ToString();

            // TimeSpan text here, while the simple CSV writes seconds.
            yield return this.TotalRuntime.ToString();
            yield return this.TotalRuntime.Ticks.ToString();

            #region Phase runtime
            int k;

            for (k = 0; k < phaseTime.Length; ++k)
            {
                var ts = new TimeSpan(phaseTime[k]);
                yield return ts.ToString();
                yield return ts.Ticks.ToString();
                // A fraction of the total runtime; with no recorded time the division 0/0 gives
                // NaN.
                yield return ((double)ts.Ticks / this.TotalRuntime.Ticks).ToString();
            }
            #endregion

            #region Function calls and calls per phase
            for (k = 0; k < timesCalled.Length; ++k)
            {
                int total = timesCalled[k];
                yield return total.ToString();

                for (int j = 0; j < phaseTime.Length; ++j)
                {
                    int inPhase = timesCalledInPhase[j][k];
                    yield return inPhase.ToString();
                    // Guarded to "0" when the method was never recorded, so no NaN appears in
                    // these columns.
                    yield return total == 0 ? "0" : ((double)inPhase / total).ToString();
                }
            }
            #endregion

            #region Circle statistics

            yield return this.circleTotalPasses.ToString();                          // SCCDet_TotalPasses,
            yield return this.CircleDetectAvgPasses.ToString();       // SCCDet_AveragePasses,
            yield return this.CircleDetectMaxPasses.ToString(); // SCCDet_MaxPasses,
            yield return this.circleSymbolicRuns.ToString();             // SCCDet_StartedRuns,
            yield return this.CircleDetectInitiatedAvgPasses.ToString(); // SCCDet_AverageStarter,

            #endregion

            #region Cut

            yield return (this.RecurringCut + this.CircleCut + this.BothCut).ToString();               // Cut,
            yield return this.RecurringCut.ToString();                 // CutRecStates,
            yield return this.CircleCut.ToString();                    // CutLocalSearch,
            yield return this.BothCut.ToString();                      // CutBoth,

            #endregion

            #region Cache

            for (k = 0; k < cacheHits.Length; ++k)
            {
                // Caches without traffic get 0 as both rates instead of NaN, unlike the text
                // report.
                if ((cacheHits[k] + cacheMisses[k]) != 0)
                {
                    yield return this.cacheHits[k].ToString();
                    yield return ((double)this.cacheHits[k] / (this.cacheHits[k] + this.cacheMisses[k])).ToString();
                    yield return this.cacheMisses[k].ToString();
                    yield return ((double)this.cacheMisses[k] / (this.cacheHits[k] + this.cacheMisses[k])).ToString();
                }
                else
                {
                    yield return cacheHits[k].ToString();
                    yield return 0.ToString();
                    yield return cacheMisses[k].ToString();
                    yield return 0.ToString();
                }

                for (int j = 0; j < this.cacheHitsInPhase.Length; ++j)
                {
                    int[] hitsInPhase = this.cacheHitsInPhase[j], missesInPhase = this.cacheMissesInPhase[j];

                    // The same guard for each phase row: phases where the cache saw nothing still
                    // fill their four columns, so the row stays aligned with the header.
                    if ((hitsInPhase[k] + missesInPhase[k]) != 0)
                    {
                        yield return hitsInPhase[k].ToString();
                        yield return ((double)hitsInPhase[k] / (hitsInPhase[k] + missesInPhase[k])).ToString();
                        yield return missesInPhase[k].ToString();
                        yield return ((double)missesInPhase[k] / (hitsInPhase[k] + missesInPhase[k])).ToString();
                    }
                    else
                    {
                        yield return hitsInPhase[k].ToString();
                        yield return 0.ToString();
                        yield return missesInPhase[k].ToString();
                        yield return 0.ToString();
                    }
                }
            }            
            #endregion
        }
    }

}

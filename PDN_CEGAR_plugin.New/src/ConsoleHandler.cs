using System;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// The log of a reachability run. A text is written when its level is at most
    /// Config.LogToConsole (level 0: verdict and statistics), to the console and to Form.
    /// </summary>
    class ConsoleHandler
    {
        private static readonly ConsoleHandler instance = new ConsoleHandler();

        public static ConsoleHandler Instance
        {
            get { return instance; }
        }

        public ICaller Form { get; set; }

        public void Write(string text, int level)
        {
            if (level > Config.LogToConsole)
                return;
            Console.Write(text);
            if (Form != null)
                Form.WriteToConsole(text);
        }

        public void WriteLine(string text, int level)
        {
            Write(text + Environment.NewLine, level);
        }

        public void WriteLine(int level)
        {
            WriteLine("", level);
        }

        public void WriteStartingInfo(PetriNetMatrix netMatrix, ReachabilityParams reachParams)
        {
            WriteLine(string.Format("Net: {0} places, {1} transitions", netMatrix.PlaceCount, netMatrix.TransitionCount), 0);
            WriteLine("Initial marking: " + reachParams.InitialMarking, 0);
            if (reachParams.Type == ReachabilityParams.ProblemType.Reachability)
            {
                WriteLine("Target marking: " + reachParams.TargetMarking, 0);
            }
            else
            {
                WriteLine("Target predicates:", 0);
                foreach (Predicate pred in reachParams.TargetPredicates)
                {
                    WriteLine("\t" + pred, 0);
                }
            }
            if (reachParams.TransitionConditions.Count > 0)
            {
                WriteLine("Transition conditions:", 0);
                foreach (PredicateConstraint cond in reachParams.TransitionConditions)
                {
                    WriteLine("\t" + cond, 0);
                }
            }
            WriteLine(1);
        }
    }
}

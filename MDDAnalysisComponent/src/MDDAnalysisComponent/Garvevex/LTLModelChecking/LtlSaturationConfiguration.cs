/*
 * Holds the settings for one LTL saturation run. These cover output switches (profiling, printing,
 * saving, CSV summary, tracing), how Petri net places are split into levels and where a
 * decomposition comes from, the model and its id, three textual forms of the LTL formula and its
 * automaton, the verification goal, the product algorithm, an abstraction depth and a benchmark
 * filter flag. Each property only reads or writes its backing field, with no validation, so a null
 * or out-of-range value is accepted and any checks must be done by the code that uses it.
 */
using System;
using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.MeasurementCampaign;
using LtlChecker.Automata;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    class LtlSaturationConfiguration
    {
        /// <summary>
        /// Read once, when the object is created, so a later change of the process working
        /// directory does not change this default.
        /// </summary>
        private string dataDirectory = Environment.CurrentDirectory;
        private bool profile = true;
        private bool print = false;
        private bool save = true;
        private bool addToCsv = true;
        /// <summary>
        /// Default summary file name, given relative to no particular folder.
        /// </summary>
        private string csvPath = "Summary.csv";
        private bool trace = false;
        //Leveling related
        private List<List<PlaceNode>> leveling;
        /// <summary>
        /// Left at the enum's default value until set.
        /// </summary>
        private LevelDecompositionMode levelMode;
        /// <summary>
        /// Null until set; no default path is given.
        /// </summary>
        private string decompositionPath;
        /// <summary>
        /// Null until assigned; the configuration does not build a model itself.
        /// </summary>
        private PetriNet model;
        private int id;
        //LTL stuff
        private string ltlExpression = "";
        /// <summary>
        /// Starts empty, like the plain expression, and is never derived here from LtlExpression;
        /// it must be set on its own.
        /// </summary>
        private string ltlNegatedNormalForm = "";
        private string ltlOptimizedExpression = "";
        /// <summary>
        /// Null until set; nothing here builds it from the formula strings.
        /// </summary>
        private Automaton specification;
        /// <summary>
        /// Defaults to Validity unless the caller picks another goal.
        /// </summary>
        private VerificationGoal goal = VerificationGoal.Validity;
        /// <summary>
        /// Defaults to Generic.
        /// </summary>
        private ProductAlgorithm productAlgorithm = ProductAlgorithm.Generic;
        /// <summary>
        /// Defaults to 0 because no initializer is given.
        /// </summary>
        private int abstractionDepth;
        private bool filterBenchmarkMode = false;
        public string DataDirectory
        {
            get { return dataDirectory; }
            set { dataDirectory = value; }
        }

        public bool Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        public bool Print
        {
            get { return print; }
            set { print = value; }
        }

        public bool Save
        {
            get { return save; }
            set { save = value; }
        }

        public bool AddToCsv
        {
            get { return addToCsv; }
            set { addToCsv = value; }
        }

        public string CsvPath
        {
            get { return csvPath; }
            set { csvPath = value; }
        }

        public bool Trace
        {
            get { return trace; }
            set { trace = value; }
        }

        /// <summary>
        /// Returns the same list instance that was stored, so a caller who edits it changes the
        /// levels this configuration holds.
        /// </summary>
        public List<List<PlaceNode>> Leveling
        {
            get
            {
                return leveling;
            }

            set
            {
                leveling = value;
            }
        }

        public LevelDecompositionMode LevelMode
        {
            get
            {
                return levelMode;
            }

            set
            {
                levelMode = value;
            }
        }

        public string DecompositionPath
        {
            get
            {
                return decompositionPath;
            }

            set
            {
                decompositionPath = value;
            }
        }

        /// <summary>
        /// The same PetriNet reference is shared with whoever set it; nothing is copied.
        /// </summary>
        public PetriNet Model
        {
            get
            {
                return model;
            }

            set
            {
                model = value;
            }
        }

        /// <summary>
        /// Holds any integer, including duplicates across configurations; nothing here makes it
        /// unique.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string LtlExpression
        {
            get
            {
                return ltlExpression;
            }

            set
            {
                ltlExpression = value;
            }
        }

        public string LtlNegatedNormalForm
        {
            get
            {
                return ltlNegatedNormalForm;
            }

            set
            {
                ltlNegatedNormalForm = value;
            }
        }

        public string LtlOptimizedExpression
        {
            get
            {
                return ltlOptimizedExpression;
            }

            set
            {
                ltlOptimizedExpression = value;
            }
        }

        /// <summary>
        /// A null automaton can be set and returned; nothing links it to the LTL strings.
        /// </summary>
        public Automaton Specification
        {
            get
            {
                return specification;
            }

            set
            {
                specification = value;
            }
        }

        public VerificationGoal Goal
        {
            get
            {
                return goal;
            }

            set
            {
                goal = value;
            }
        }

        public ProductAlgorithm ProductAlgorithm
        {
            get
            {
                return productAlgorithm;
            }
            set
            {
                productAlgorithm = value; 
            }
        }

        /// <summary>
        /// Accepts negative values; any limits are left to the code that reads it.
        /// </summary>
        public int AbstractionDepth
        {
            get
            {
                return abstractionDepth;
            }

            set
            {
                abstractionDepth = value;
            }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool FilterBenchmarkMode
        {
            get
            {
                return filterBenchmarkMode;
            }

            set
            {
                filterBenchmarkMode = value;
            }
        }
    }
}

/*
 * Holds the state shared by concrete saturation runners: the Petri net given to the constructor,
 * the level-decomposition choice and file path, the generated state-space MDD with its node count
 * and timing fields, and whether dialogs may be shown. Subclasses supply the settings dialog, the
 * generation run and the result display through the three abstract members. The shown code never
 * assigns stateSpaceMDD, so StateSpace returns null until a subclass sets it.
 */
using System.Windows.Forms;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using PetriNetBase;
using Transition = PetriNetBase.Transition;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using System;
using MDDAnalysisComponent.Garvevex.OperationData;


namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public abstract class AbstractMDDSaturation
    {

        protected PetriNet petriNet;

        protected string levelDecompositionFilePath;

        /// <summary>
        /// Starts as Unknown and changes only through the Decomposition setter or a subclass.
        /// </summary>
        protected LevelDecompositionMode levelDecompositionMode = LevelDecompositionMode.Unknown;

        protected MDD stateSpaceMDD;

        protected int stateSpaceMDDnodeCount = -1;

        protected bool enabledUIInteractions = false;

        protected IWin32Window ownerWindow;

        protected TimeSpan ssgGenTotalTime;

        protected TimeSpan ssgGenTime;

        public AbstractMDDSaturation(PetriNet petriNet)
        {
            this.petriNet = petriNet;
        }

        public MDD StateSpace
        {
            get { return stateSpaceMDD; }
        }

        public PetriNet PetriNet
        {
            get { return petriNet; }
        }

        public LevelDecompositionMode Decomposition
        {
            get { return this.levelDecompositionMode; }
            set { this.levelDecompositionMode = value; }
        }

        public void DisableUIInteractions()
        {
            this.enabledUIInteractions = false;
        }

        /// <summary>
        /// Sets the flag and stores the window. DisableUIInteractions only clears the flag, so the
        /// last owner window stays stored.
        /// </summary>
        public void EnableUIInteractions(IWin32Window ownerWindow)
        {
            this.enabledUIInteractions = true;
            this.ownerWindow = ownerWindow;
        }

        /// <summary>
        /// Loads the settings from gui.
        /// </summary>
        /// <returns>true, if load successfuly (user not cancelled the settings' screen)</returns>
        public abstract bool LoadSettingsFromGUI();

        /// <summary>
        /// Runs this instance (the StateSpace MDD generation).
        /// </summary>
        public abstract void Run();

        public abstract void ShowSSGResults();
    }
}

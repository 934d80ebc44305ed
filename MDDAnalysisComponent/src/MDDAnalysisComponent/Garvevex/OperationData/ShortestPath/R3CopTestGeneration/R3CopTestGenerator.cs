/*
 * Interactive test sequence generation for coloured Petri nets. It first computes the state space
 * with MDDSaturationWithMDD2KData, run through RunWithLargerStack. It then repeatedly shows a
 * requirement dialog, builds a test sequence for the chosen requirement over the coloured groups
 * and displays the result. The loop ends when the dialog is closed without OK.
 */
using System.Windows.Forms;
using MDDAnalysisComponent;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Common;


namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration
{
    public static class R3CopTestGenerator
    {
        public static void Generate(PetriNet petriNet, IWin32Window ownerWindow)
        {
            ColouredGenerate(petriNet, ownerWindow);
        }

        internal static void ColouredGenerate(PetriNet petriNet, IWin32Window ownerWindow)
        {
            // Rejects nets with no coloured places, showing a message box and never running the
            // analysis.
            if (petriNet.GetColouredPlaces().Count == 0)
            {
                MessageBox.Show("This algorithm works only for CPNs.");
                return;
            }
            var mdd2kSaturationWhithMDD2KData = new MDDSaturationWithMDD2KData(petriNet);
            mdd2kSaturationWhithMDD2KData.EnableUIInteractions(ownerWindow);
            // Returns silently when the settings from the GUI are not accepted.
            if (mdd2kSaturationWhithMDD2KData.LoadSettingsFromGUI() == false)
                return;

            Hourglass.Show();
            // Run is invoked through RunWithLargerStack under the given thread name, and the
            // hourglass is hidden only after it returns.
            MDDAnalysis.RunWithLargerStack(mdd2kSaturationWhithMDD2KData.Run, "MDDAnalysis thread");
            Hourglass.Hide();
            // Caches are cleared once the state space is built, before any dialog opens.
            mdd2kSaturationWhithMDD2KData.ClearCaches();

            // Stops when no state space or root was produced, so the dialogs never receive an
            // empty result.
            if ((mdd2kSaturationWhithMDD2KData.StateSpace == null) || (mdd2kSaturationWhithMDD2KData.StateSpace.Root == null))
            {
                return;
            }

            while (true)
            {
                var formR3copGeneration = new FormTestGeneration(petriNet, mdd2kSaturationWhithMDD2KData);
                if (formR3copGeneration.ShowDialog() != DialogResult.OK)
                    break;

                TestRequirement testRequirement = formR3copGeneration.TestRequirement;
                // The groups are cast to the coloured kind; the earlier check only lets nets with
                // coloured places reach this point.
                var groups = (MDD2KColouredGroups) mdd2kSaturationWhithMDD2KData.MDD2KGroups;

                try
                {
                    var result = MultistatePathGeneration.GenerateTestSequence(groups, testRequirement);
                    var formShowTestGenerationResult = new FormShowTestGenerationResult(
                        testRequirement, 
                        result, 
                        petriNet);
                    formShowTestGenerationResult.ComplexStrategy = formR3copGeneration.ComplexStategy;
                    formShowTestGenerationResult.ShowDialog();
                    continue;
                }
                catch (UnableToGeneratePathException ex)
                {
                    // A failed generation shows its message, and the loop then reopens the
                    // requirement dialog.
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}

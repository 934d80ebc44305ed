using System.Linq;
using System.Windows.Forms;
using MDDAnalysisComponent;
using MDDAnalysisComponent.Garvevex.OperationData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MDDAnalysisComponent's Kronecker-matrix saturation (MDDSaturationWithKMData) on small P/T nets.
    /// </summary>
    public class MDDKroneckerTests
    {
        // waitmutex: two processes idle -> wait -> cs -> idle, cs guarded by m: 3*3 - 1 (both in cs) = 8;
        // two places per level, so enter1 (wait1, cs1 | m) skips level 3 as identity.
        [Fact]
        public void KroneckerSaturationSkipsALevelAnEventDoesNotTouch()
        {
            var ssg = new MDDSaturationWithKMData(TestHost.Net("testdata", "mdd", "waitmutex.pnml")) { Decomposition = LevelDecompositionMode.Every2 };
            ssg.DisableUIInteractions();
            ssg.Run();
            Assert.Equal(8, ssg.StateSpace.Root.SolutionCount);
        }

        [Fact]
        public void KroneckerSaturationLevelsTheNetFromTheChosenFile()
        {
            // The leveling dialog is answered "From file" with mutex.pnml.dcd (p1,p2 / m / q1,q2).
            var ssg = new MDDSaturationWithKMData(TestHost.Net("testdata", "mdd", "mutex.pnml"));
            using (Form owner = new Form())
            {
                ssg.EnableUIInteractions(owner);
                TestHost.WithDialogsClosed(() => Assert.True(ssg.LoadSettingsFromGUI()), form =>
                {
                    if (!(form is FormChooseLeveling)) return;
                    form.Controls.OfType<ComboBox>().Single().SelectedItem = "From file";
                    form.Controls.OfType<TextBox>().Single().Text = TestHost.FilePath("testdata", "mdd", "mutex.pnml.dcd");
                    ((Button)form.AcceptButton).PerformClick();
                });
            }
            ssg.DisableUIInteractions();
            ssg.Run();
            // three levels over the terminal one; the markings p1 m q1, p2 q1 and p1 q2
            Assert.Equal(4, ssg.StateSpace.LevelsDescriptor.LevelCount);
            Assert.Equal(3, ssg.StateSpace.Root.SolutionCount);
        }
    }
}

/*
 * Builds the NET ANALYSIS window for a net loaded through a FormMain host, without showing it. It
 * then checks the window's title and which buttons that kind of net disables.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AggregatedNetAnalysis;
using PetriTool;
using Xunit;

namespace Tests
{
    public class AggregatedNetAnalysisTests
    {
        /// <summary>The window NET ANALYSIS opens on the net: its title and its disabled buttons.</summary>
        private static string[] TitleAndDisabledButtons(params string[] net)
        {
            using (FormMain main = new FormMain())
            {
                PDNAppDescriptor descriptor = TestHost.Descriptor(main, TestHost.FilePath(net));
                FormPNAnalysis form = new FormPNAnalysis(descriptor.CurrentPetriNet, descriptor);
                // The buttons are found by reflection over the form's non-public instance fields.
                // Their names are sorted so the expected lists do not depend on declaration order,
                // and the title always comes first in the result.
                FieldInfo[] fields = typeof(FormPNAnalysis).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                return new[] { TestHost.Field<Label>(form, "lblTitle").Text }
                    .Concat(fields.Where(f => f.FieldType == typeof(Button) && !((Button)f.GetValue(form)).Enabled).Select(f => f.Name).OrderBy(n => n)).ToArray();
            }
        }

        [Fact]
        public void PTNet_AllButHybridEnabled()
        {
            Assert.Equal(new[] { "Analysis of Net net", "btnCegarReachHybrid" }, TitleAndDisabledButtons("nets", "sample.pnml"));
        }

        [Fact]
        public void ColouredNet_PropertiesInvariantsAndStochasticDisabled()
        {
            Assert.Equal(new[] { "Analysis of Net cnet (CPN)", "btnCegarReachHybrid", "btnInvariantAnalysis", "btnMTFF",
                "btnRewardSensitivitySettings", "btnShowGeneralProperties", "btnStochasticAnalysis" }, TitleAndDisabledButtons("nets", "coloured.pnml"));
        }

        [Fact]
        public void InhibitorArc_GeneralPropertiesDisabled()
        {
            // The inhibitor arc in rules.pnml disables the general-properties button as well as
            // the hybrid one. The coloured net disables several more buttons.
            Assert.Equal(new[] { "Analysis of Net rules", "btnCegarReachHybrid", "btnShowGeneralProperties" },
                TitleAndDisabledButtons("testdata", "adjacency", "rules.pnml"));
        }
    }
}

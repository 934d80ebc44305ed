/*
 * Exports nets in batch mode to the .lpn format and returns the written text, or null when no file
 * appears. One test checks the file content for the sample net; the other checks the console
 * message when a net with a reference place is refused.
 */
using System;
using System.IO;
using PetriNetBase;
using Xunit;

namespace Tests
{
    public class LivePetriNetExporterTests
    {
        /// <summary>Export(pn, false) as plugin:PNML2LPN runs it: writes the net's file name with .lpn.</summary>
        private static string Convert(PetriNet pn, out string console)
        {
            string dir = Path.Combine(Path.GetTempPath(), "lpn_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The exporter writes beside the net's file name with the .lpn extension, so setting
            // FileName decides where the output goes.
            pn.FileName = Path.Combine(dir, "net.pnml");
            console = TestHost.Output(() => TestHost.WithDialogsClosed(() => new LivePetriNetExporter.LivePetriNetExporter().Export(pn, false)));
            string file = Path.Combine(dir, "net.lpn");
            // A missing file stands for a refused export. The directory is deleted before the text
            // or null is returned.
            string text = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.Delete(dir, true);
            return text;
        }

        [Fact]
        public void Export_Batch_SampleNet()
        {
            string console;
            // The text begins with the place count, each place with its initial tokens, and then
            // the single transition; the lines after that are compared exactly as written.
            Assert.Equal("2\np1:1\np2:0\n1\n1\n0 0 1\n1\n0 1 1\n", Convert(TestHost.Net("nets", "sample.pnml"), out console).Replace("\r\n", "\n"));
            Assert.Contains("Successfully exported to ", console);
        }

        [Fact]
        public void Export_Batch_ReferencePlaceRefusedOnConsole()
        {
            string console;
            Assert.Null(Convert(TestHost.Net("testdata", "export", "rules.pnml"), out console));
            Assert.Contains("References are currently not supported.", console);
        }
    }
}

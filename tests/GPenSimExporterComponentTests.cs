/*
 * Calls the GPenSim exporter's internal Export class on the sample net, then checks the
 * definition, main-simulation and per-transition files it writes into a new temporary directory.
 */
using System;
using System.IO;
using GPenSimExporterComponent;
using Xunit;

namespace Tests
{
    public class GPenSimExporterComponentTests
    {
        [Fact]
        public void CreateFiles_SampleNet()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gpensim_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // what the folder dialog's OK branch runs: new Export(pn).CreateFiles(folder)
            object export = Activator.CreateInstance(typeof(NuSMVExporter).Assembly.GetType("GPenSimExporterComponent.Export"),
                TestHost.Net("nets", "sample.pnml"));
            TestHost.Call(export, "CreateFiles", dir);

            string def = File.ReadAllText(Path.Combine(dir, "pn_def.m"));
            Assert.Contains("PN_name = 'net';", def);
            Assert.Contains("set_of_places = {'p1','p2'};", def);
            Assert.Contains("set_of_trans = {'t1'};", def);
            // Arcs are written as source, target, weight triples: p1 to t1 and t1 to p2, each with
            // weight 1.
            Assert.Contains("set_of_arcs = {'p1', 't1', 1,'t1', 'p2', 1};", def);
            Assert.Contains("dynamic_info.initial_markings = {'p1',1,'p2',0};", File.ReadAllText(Path.Combine(dir, "mainsim.m")));
            // Each transition gets its own file named after it, here t1_def.m, defining a function
            // of the same name.
            Assert.Contains("= t1_def(PN, ", File.ReadAllText(Path.Combine(dir, "t1_def.m")));
            Directory.Delete(dir, true);
        }
    }
}

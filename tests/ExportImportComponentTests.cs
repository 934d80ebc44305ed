/*
 * Imports .net text files into a fresh net the way the import menu does. The tests then check the
 * net's name, its places with initial tokens, its transition and its arcs, with inhibitor arcs
 * written as -o. A further test checks that an unknown command fails with the line number and the
 * line text in the message.
 */
using System;
using System.Linq;
using ExportImportComponent;
using ExportImportComponent.Import;
using PetriNetBase;
using PetriTool;
using Xunit;

namespace Tests
{
    public class ExportImportComponentTests
    {
        /// <summary>What "Import\From .net file" does once the file is chosen: a new net by Commands.CreateNew, then the file read into it.</summary>
        private static PetriNet Import(FormMain main, string file)
        {
            // Initialize runs first so that ImportHelper has an application descriptor; the first
            // test checks that the net NewNet returns is that descriptor's current net.
            new ExportImport().Initialize(TestHost.Descriptor(main, null));
            PetriNet pn = ImportHelper.NewNet();
            new FromNetFile(pn, file).ImportFromFile();
            return pn;
        }

        private static string Arc(Edge e)
        {
            return ((Node)e.Source).Name + (e.Inhibitor ? "-o" : "->") + ((Node)e.Target).Name;
        }

        [Fact]
        public void NetFile_PlacesTransitionReadAndInhibitorArcs()
        {
            using (FormMain main = new FormMain())
            {
                PetriNet pn = Import(main, TestHost.FilePath("testdata", "tools", "demo.net"));
                Assert.Same(pn, ImportHelper.AppDescriptor.CurrentPetriNet);
                Assert.Equal("demo", pn.Name);
                Assert.Equal(new[] { "a:2", "b:0", "c:1", "d:0" }, pn.GetPlaces().Select(p => p.Name + ":" + p.InitialTokenCount));
                Assert.Equal("t1", Assert.Single(pn.GetTransitions()).Name);
                // Arcs are sorted, so the order of the net's elements does not matter. c-ot1 is
                // the inhibitor arc from c, and b both feeds t1 and is fed by it.
                Assert.Equal(new[] { "a->t1", "b->t1", "c-ot1", "t1->b", "t1->d" }, pn.Elements.OfType<Edge>().Select(Arc).OrderBy(s => s));
            }
        }

        [Fact]
        public void NetFile_UnknownCommandIsAnErrorWithItsLine()
        {
            using (FormMain main = new FormMain())
            {
                Exception e = Assert.Throws<Exception>(() => Import(main, TestHost.FilePath("testdata", "tools", "unknown.net")));
                // Throws matches the exact base Exception type, and the message carries both the
                // line number and the offending line.
                Assert.Equal("Unknown command at line 4: arc a t1", e.Message);
            }
        }
    }
}

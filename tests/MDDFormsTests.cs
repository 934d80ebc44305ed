using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MDDAnalysisComponent;
using PetriNetBase;
using Xunit;

namespace Tests
{
    /// <summary>009's windows: the JSON leveling that "Export JSON leveling" writes, read back for a campaign job.</summary>
    public class MDDFormsTests
    {
        private static List<List<PlaceNode>> Load(string json)
        {
            List<PlaceNode> places = TestHost.Net("nets", "sample.pnml").GetPlaces().Cast<PlaceNode>().ToList();
            string path = Path.GetTempFileName();
            File.WriteAllText(path, json);
            try
            {
                return FormCustomLevels.LoadLeveling(places, path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ExportedLevelingIsReadBackInOrder()
        {
            // the layout MDDAnalysis.ExportLeveling writes
            string json = "[" + Environment.NewLine + "[\"p2\"]," + Environment.NewLine + "[\"p1\"]" + Environment.NewLine + "]" + Environment.NewLine;
            var levels = Load(json);
            Assert.Equal(new[] { "p2", "p1" }, levels.Select(l => l.Single().Name));
        }

        [Fact]
        public void UnknownPlaceRejectsTheLeveling()
        {
            Assert.Throws<ArgumentException>(() => Load("[[\"p1\",\"nosuch\"]]"));
        }
    }
}

/*
 * Menu add-in entry that opens a modal dialog for the given Petri net, assigning the net before
 * the dialog is shown.
 */
using System.Windows.Forms;

using PetriNetBase;

namespace AdjacencyMatrixComponent
{
	[AddinAuthor("Jordan Sample")]
	[ToolVersion("1.0")]
	[IncludeInPublicRelease(true)]
	[MenuItemName("Adjacency matrix")]
	public class AdjacencyMatrix : PetriNetBase.IPetriNetAnalyzer
	{
		public void Analyze(PetriNet pn, IWin32Window owner)
		{
			FormAdjacencyMatrix f = new FormAdjacencyMatrix();
			f.PetriNetToAnalyze = pn;
			f.ShowDialog(owner);
		}
	}
}

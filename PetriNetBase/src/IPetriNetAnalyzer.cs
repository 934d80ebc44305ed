using System.Windows.Forms;

namespace PetriNetBase
{
    /// <summary>
    /// An analysis plug-in; the editor lists it under its MenuGroupName\MenuItemName and calls
    /// Analyze with the current net.
    /// </summary>
    public interface IPetriNetAnalyzer
    {
        void Analyze(PetriNet pn, IWin32Window owner);
    }
}

using System.Xml;

namespace PetriNetBase
{
    /// <summary>
    /// An object that writes itself into a PNML document.
    /// </summary>
    public interface IPNMLWriteable
    {
        void WritePNML(XmlWriter writer);
    }
}

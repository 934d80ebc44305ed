/*
 * Exposes, through HasExtra, whether a node carries extra data.
 */
namespace MDDAnalysisComponent.DecDiagPackage.MDDPackage
{
    public interface IHybridNodeBase
    {
        bool HasExtra { get;  }
    }
}

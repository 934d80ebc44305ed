/*
 * Circle detection status: Pending is 0 and so the default, then NoCircle or Circle.
 */
namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    public enum DetectionState
    {
        Pending = 0,
        NoCircle,
        Circle
    }
}

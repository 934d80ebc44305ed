/*
 * Names four cache kinds; Saturate is explicitly 0 and the others follow in order.
 */
namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    public enum Caches
    {
        Saturate = 0,
        SatRecFire,
        FinalStates,
        SingleStep
    }
}

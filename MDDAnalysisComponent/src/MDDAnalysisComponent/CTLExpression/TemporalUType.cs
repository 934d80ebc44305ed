/*
 * Lists six two-operand temporal kinds, AU, EU, AW, EW, AR and ER.
 */
namespace MDDAnalysisComponent.CTLExpression
{
    public enum TemporalUType
    {
        AU,
        EU,
        AW,
        EW,
        AR,
        ER
    }
}

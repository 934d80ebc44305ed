/*
 * Says whether a specification is given as LTL (0) or BA (1).
 */
namespace MDDAnalysisComponent.MeasurementCampaign
{
    public enum SpecificationForm
    {
        LTL, BA
    }
}

/*
 * Three product algorithm choices: Tableau, Generic or GenericWithTableau, valued 0 to 2.
 */
namespace MDDAnalysisComponent.MeasurementCampaign
{
    public enum ProductAlgorithm
    {
        Tableau, Generic, GenericWithTableau
    }
}

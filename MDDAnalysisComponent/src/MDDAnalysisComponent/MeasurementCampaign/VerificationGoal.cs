/*
 * A serializable verification goal: Satisfiability, Validity or SSG, valued 0 to 2.
 */
using System;

namespace MDDAnalysisComponent.MeasurementCampaign
{
    [Serializable]
    public enum VerificationGoal
    {
        Satisfiability,
        Validity,
        SSG
    }
}

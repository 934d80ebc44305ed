/*
 * Declares an enum naming two update targets and an interface through which a settings control
 * receives a Petri net and the settings form.
 */
using System.Windows.Forms;
using StochasticAnalysisComponent.Controls;
using StochasticAnalysisComponent.Windows;

namespace StochasticAnalysisComponent.Controls
{
    public enum ControlToUpdate
    {
        SensitivityVariables,
        SensitivityConfigurations
    }

    public interface ISettingsControl
    {
        void Initialize(PetriNetBase.PetriNet net, RewardAndSensitivitySettingsForm mainForm); 
    }
}

/*
 * Trace entry naming a DetectionState: Circle, Pending and NoCircle each get their own sentence,
 * and any other value leaves Text null.
 */
using MDDAnalysisComponent.Garvevex.LTLModelChecking;

namespace MDDAnalysisComponent.Tracer.Entries.Ltl
{
    public class DetectionStateData : Data
    {
        public DetectionStateData(DetectionState state)
        {
            this.Name = "Detection state";

            switch (state)
            {
                case DetectionState.Circle:
                    this.Text = "Circle found.";
                    break;
                case DetectionState.Pending:
                    this.Text = "Circle detection pending.";
                    break;
                case DetectionState.NoCircle:
                    this.Text = "No circle found.";
                    break;
            }
        }
    }
}

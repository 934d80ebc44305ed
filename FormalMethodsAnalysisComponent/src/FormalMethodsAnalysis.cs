/*
 * Adds a formal-methods analysis entry to the host application's plugin menu. When the entry is
 * chosen, it checks the current Petri net and, if needed, warns about net features the analysis
 * may not handle. It then opens a properties dialog, passing the net, the descriptor and the
 * plugin itself. The AnalysisResult property runs a fresh MDD analysis of the current net each
 * time it is read.
 */
#region Using directives

using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

using PetriNetBase;
using PetriTool;
using MDDAnalysisComponent;

#endregion

namespace FormalMethodsAnalysisComponent
{
    /// <summary>
    /// PetriDotNet modul, amellyel el lehet végezni a hálón matematikai analízist.
    /// </summary>
    [ToolVersion("1.3"), MenuItemName("Analysis (Formal methods)"), AddinAuthor("Minta Elek")]
    public class FormalMethodsAnalysis : PetriTool.IPDNPlugin
    {
        PDNAppDescriptor appDescriptor;

        /// <summary>
        /// Holds only the result of the most recent AnalysisResult read; nothing else in this class
        /// reads it.
        /// </summary>
        MDDKMAnalysisResult analysisResult;
        internal MDDKMAnalysisResult AnalysisResult
        {
            get
            {
                // With no open net, null is returned and the cached field keeps its previous
                // value.
                if (appDescriptor.CurrentPetriNet == null)
                    return null;
                MDDAnalysis mddAnalysis = new MDDAnalysis();
                // Each read reruns the whole analysis and overwrites the cached field, so callers
                // should read the property once and keep the result.
                analysisResult = mddAnalysis.MDDKMSSAnalyze(appDescriptor.CurrentPetriNet, LevelDecompositionMode.Every1);

                return analysisResult;
            }
        }

        internal PDNAppDescriptor AppDescriptor
        {
            get { return appDescriptor; }
        }

        public void Initialize(PDNAppDescriptor appDescriptor)
        {
            // The descriptor must be stored before the menu item is added, because PropertiesForm
            // and AnalysisResult both read it.
            this.appDescriptor = appDescriptor;

            ////Analysis of Petri net
            appDescriptor.AddPluginMenuItem("Analízis (Formális módszerek tárgy)", PropertiesForm);
        }

        public FormalMethodsAnalysis() { }

        /// <summary>
        /// This constructor does not register a menu item; only Initialize does that.
        /// </summary>
        public FormalMethodsAnalysis(PDNAppDescriptor appDescriptor)
        {
            this.appDescriptor = appDescriptor;
        }

        /// <summary>
        /// Megnyitja a Petri-háló tulajdonságait leíró dialógusablakot
        /// </summary>
        private void PropertiesForm(object sender, EventArgs e)
        {
            // A missing net or one with no elements closes the handler silently, with no message.
            if ((appDescriptor.CurrentPetriNet == null) || (appDescriptor.CurrentPetriNet.Elements.Count == 0))
            {
                return;
            }

            NetType netType = appDescriptor.CurrentPetriNet.GetNetType();

            // Any one of these four features is enough to show the warning; choosing Cancel stops
            // the handler before the dialog opens.
            if (netType.HasCapacity || netType.HasInhibitorArc || netType.HasPriority || netType.HasTimedTransition)
            {
                if (
                       (MessageBox.Show(
                       "Az analízis eszköz egyszerű Petri-hálókra van tervezve. Kapacitáskorlátos hellyel, prioritásos tranzícióval rendelkező hálóra nem feltétlenül működik helyesen. Tiltó élek esetén a \"nem korlátos\" eredmény nem tekinthető megbízhatónak, mivel ilyenkor fedési gráfot használ az elemzéshez. Amennyiben tiltó él esetén az eredmény \"korlátos\", az eredmények helyesek.",
                       "Figyelem!",
                       MessageBoxButtons.OKCancel,
                       MessageBoxIcon.Warning) == DialogResult.Cancel)
                   )
                {
                    return;
                }
            }
            FormNetProperties fnp = new FormNetProperties(appDescriptor.CurrentPetriNet, appDescriptor, this);
            // The dialog is modal, so this handler waits until it is closed.
            fnp.ShowDialog();
        }
    }
}

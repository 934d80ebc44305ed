using System.Windows.Forms;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// Hourglass cursor display, to give informal response of operations that take long time.
    /// </summary>
    public static class Hourglass
    {

        private static IWin32Window ownerWindow;
        private static FormHourglass form;

        /// <summary>
        /// Initializes Hourglass with owner window.
        /// </summary>
        /// <param name="ownerWindow">The window, for which we display wait cursor.</param>
        public static void Initialize(IWin32Window ownerWindow)
        {
            Hourglass.ownerWindow = ownerWindow;
        }

        /// <summary>
        /// Shows wait cursor.
        /// </summary>
        public static void Show()
        {
            // When the ShowHourglass setting is off, Show does nothing, and Hide does nothing
            // either because no form was created.
            if (!Properties.Settings.Default.ShowHourglass)
            {
                return;
            }

            if (form == null)
            {
                // One form is created on first use and shown and hidden again afterwards.
                form = new FormHourglass();
            }
            form.Show(ownerWindow);
            // Pumps pending messages so the form paints while the long operation that follows
            // blocks the UI thread.
            Application.DoEvents();
        }



        /// <summary>
        /// Hides wait cursor.
        /// </summary>
        public static void Hide()
        {
            if (form != null)
	        {
                form.Hide();
                Application.DoEvents();
	        }
            
        }
    }
}

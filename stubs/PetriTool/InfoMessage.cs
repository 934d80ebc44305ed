// Stand-in for the editor's message windows.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PetriTool.InfoMessage
{
    /// <summary>Shows an exception's message and stack trace.</summary>
    public class ExceptionMessage : Form
    {
        public ExceptionMessage(Exception exception)
        {
            Text = "Error";
            Size = new Size(600, 400);
            TextBox box = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };
            box.Text = exception.Message + Environment.NewLine + Environment.NewLine + exception.StackTrace;
            Controls.Add(box);
        }
    }

    public static class InfoMessageHelper
    {
        public static void ShowInfoMessage(string message)
        {
            MessageBox.Show(message, "Information");
        }
    }
}

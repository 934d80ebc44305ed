// Stand-in for the editor's start: PetriTool.exe [net.pnml] [plugin:NAME ...] [p:key=value ...]
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PetriNetBase;

namespace PetriTool
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            XmlHelper.ToolName = PnmlReader.DefaultToolName;
            XmlHelper.ToolVersion = PnmlReader.DefaultToolVersion;
            Application.EnableVisualStyles();
            List<string> arguments = new List<string>(args);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string netPath = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("p:") && arg.Contains("="))
                {
                    int eq = arg.IndexOf('=');
                    parameters[arg.Substring(2, eq - 2)] = arg.Substring(eq + 1);
                }
                else if (!arg.StartsWith("plugin:") && netPath == null)
                    netPath = arg;
            }
            FormMain main = new FormMain();
            // The command-line net is loaded before the plug-ins are created: plugin:* modes use
            // it inside Initialize.
            if (netPath != null)
                main.RunGuarded((s, e) => main.OpenFile(netPath), null, EventArgs.Empty);
            main.LoadPlugins(new PDNAppDescriptor(main, arguments, parameters));
            Application.Run(main);
        }
    }
}

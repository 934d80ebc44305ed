// Stand-in for the host editor's plug-in API (namespace PetriTool): the interface every plug-in
// implements, the commands it may invoke and the descriptor through which it reaches the editor.
using System;
using System.Collections.Generic;
using PetriNetBase;

namespace PetriTool
{
    /// <summary>A plug-in of the editor; created with its parameterless constructor.</summary>
    public interface IPDNPlugin
    {
        void Initialize(PDNAppDescriptor appDescriptor);
    }

    /// <summary>Editor commands a plug-in may invoke.</summary>
    public enum Commands { CreateNew, NewNet, ClearNet, PnmOpen, AboutBox, ArcStandardView, AutoLayout }

    /// <summary>What the editor hands to a plug-in.</summary>
    public class PDNAppDescriptor
    {
        private readonly FormMain main;

        internal PDNAppDescriptor(FormMain main, List<string> commandLineArguments, Dictionary<string, string> parameters)
        {
            this.main = main;
            CommandLineArguments = commandLineArguments;
            Parameters = parameters;
        }

        /// <summary>The program's arguments, e.g. "plugin:LSS".</summary>
        public List<string> CommandLineArguments { get; private set; }

        /// <summary>The "p:key=value" arguments.</summary>
        public Dictionary<string, string> Parameters { get; private set; }

        /// <summary>The net of the current window, or null.</summary>
        public PetriNet CurrentPetriNet
        {
            get { return main.CurrentChild?.CurrentRootPetriNet; }
        }

        public FormChild CurrentFormChild()
        {
            return main.CurrentChild;
        }

        /// <summary>Adds a menu item under "Plugins"; '\' separates submenus.</summary>
        public void AddPluginMenuItem(string path, EventHandler handler)
        {
            main.AddMenuItem("Plugins\\" + path, handler);
        }

        public void InvokeCommand(Commands command)
        {
            InvokeCommand(command, null);
        }

        public void InvokeCommand(Commands command, string path)
        {
            main.Invoke(command, path);
        }
    }
}

using System;
using System.Globalization;
using System.Resources;

namespace PetriNetBase.Properties
{
    /// <summary>
    /// Reads the strings of Resources.resx (embedded as PetriNetBase.Properties.Resources.resources).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Lines of "code;message", read by PetriNetException, which splits at Environment.NewLine.
        /// </summary>
        internal static string ErrorCodes
        {
            get
            {
                return new ResourceManager("PetriNetBase.Properties.Resources", typeof(Resources).Assembly)
                    .GetString("ErrorCodes", CultureInfo.InvariantCulture)
                    .Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            }
        }
    }
}

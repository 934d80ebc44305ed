using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Drawing;
using System.Globalization;
using System;

namespace PetriNetBase
{
    /// <summary>
    /// Enumeration of available file types of saved networks
    /// </summary>
    public enum FileType { Binary, XML };
    
    /// <summary>
    /// Directions of text in reference to object it labels
    /// </summary>
    public enum Directions
    {
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Attribute for defining applicaiton version so that function built for XML can detect what was purpose of elemen and what it its new meaning
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class ToolVersionAttribute : System.Attribute
    {
        string version;

        public string Version
        {
            set { version = value; }
            get { return version; }
        }

        public ToolVersionAttribute(string _version)
        {
            version = _version;
        }
    }

    /// <summary>
    /// Contains essential methods for parsing elements of XML file
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Parses a point with float coordinates to point with integer coordinates
        /// </summary>
        /// <param name="positionNode">Node in XML file specifying position of some network element</param>
        /// <returns>Point which is specified by the XML positionNode</returns>
        public static Point GetPointFromNode(XmlNode positionNode)
        {
            Point pos;
            try
            {
                // Fractional coordinates such as "12.5" are rounded to integers. A missing or unparsable
                // attribute puts the node at (0,0) instead of failing the load.
                int x = (int)Math.Round(double.Parse(positionNode.Attributes["x"].InnerText, ParseCulture));
                int y = (int)Math.Round(double.Parse(positionNode.Attributes["y"].InnerText, ParseCulture));
                pos = new Point(x, y);
            }
            catch
            {
                pos = new Point(0,0); //This will prevent the program from crashing, but not able to read exact points from external XML file (i.e. networks not created by us in this program)
            }
            return pos;

        }

        /// <summary>
        /// Geter and setter for the tool name in XML file
        /// </summary>
        public static string ToolName { get; set; }

        /// <summary>
        /// Geter and setter for the tool version number written in XML file
        /// </summary>
        public static Version ToolVersion { get; set; }

        //Needed for double parsing, because of default inconsistency
        private static readonly CultureInfo parseCulture = CultureInfo.CreateSpecificCulture("en-US");

        /// <summary>
        /// Getter for the culture used for parsing numbers
        /// </summary>
        public static CultureInfo ParseCulture
        {
            get { return parseCulture; }
        }

        /// <summary>
        /// Method that finds out if the given version of program is the same or older than of this application
        /// </summary>
        /// <param name="versionString">Version o the program</param>
        /// <returns></returns>
        public static bool ThisVersionOrEarlier(string versionString)
        {
            Version v = new Version(versionString);
            // ToolVersion must be set before any file is read; an unparsable version string makes
            // Version throw.
            return v <= ToolVersion;
        }

        /// <summary>
        /// Returns the specific node within nodelist
        /// </summary>
        /// <param name="nodelist">List of XML nodes</param>
        /// <returns>Specific mode or null if there is none with the given name</returns>
        public static XmlNode GetToolspecificNode(XmlNodeList nodelist)
        {
            foreach (XmlNode tspec in nodelist)
            {
                // The tool and version attributes are both required on every toolspecific node; if
                // either is missing, a NullReferenceException is thrown.
                if (tspec.LocalName == "toolspecific" && tspec.Attributes["tool"].InnerText == XmlHelper.ToolName && XmlHelper.ThisVersionOrEarlier(tspec.Attributes["version"].InnerText))
                    return tspec;
            }
            return null;
        }

        /// <summary>
        /// Gets value of node (or in older versions value) and returns the inner text
        /// </summary>
        /// <param name="xnode">Node to retrun inner text of</param>
        /// <returns>Inner text of node or value if old</returns>
        public static string GetTextOrValue(XmlNode xnode)
        {
            if (xnode == null) //If cahnges are not done until we are able to connect nodes without these elements we can remove this condition
                return "";
            // "text" is checked before "value"; a node that has neither throws, while a null node
            // gives an empty string.
            if (xnode["text"] != null)
                return xnode["text"].InnerText;
            else if (xnode["value"] != null)
                return xnode["value"].InnerText;
            else
                throw new XmlException("No such element in XML!");
        }

        #region Start and end of toolspecific save subroutine

        /// <summary>
        /// Writes the start of toolspecific in the file
        /// </summary>
        /// <param name="writer">XML writer to be written upon</param>
        public static void WriteToolspecificStart(XmlWriter writer)
        {
            writer.WriteStartElement("toolspecific");
            writer.WriteAttributeString("tool", XmlHelper.ToolName);
            writer.WriteAttributeString("version", XmlHelper.ToolVersion.ToString());
        }

        /// <summary>
        /// Writes the end of toolspecific in the file
        /// </summary>
        /// <param name="writer">XML writer to be written upon</param>
        public static void WriteToolspecificEnd(XmlWriter writer)
        {
            writer.WriteEndElement();
        }

        #endregion
    }
}

// Stand-in for the editor's PNML net reader: reads a whole net through the net model's
// per-element XmlNode constructors (the model library holds no net-level reader).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using PetriNetBase;
using PetriNetBase.CPN;
using PetriNetBase.Mtff;
using PetriNetBase.Reward;
using PetriNetBase.Sensitivity;

namespace PetriTool
{
    public static class PnmlReader
    {
        public const string DefaultToolName = "PetriTool";
        public static readonly Version DefaultToolVersion = new Version(1, 0);

        public static PetriNet Read(string path)
        {
            // The model's readers use unqualified XPath, so a default namespace is dropped.
            string text = Regex.Replace(File.ReadAllText(path), "\\sxmlns=\"[^\"]*\"", "");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text);
            SetTool(doc);
            XmlNode netNode = doc.DocumentElement["net"];
            PetriNet root = new PetriNet(netNode.Attributes["id"].InnerText, XmlHelper.GetTextOrValue(netNode["name"]));
            XmlNode tool = XmlHelper.GetToolspecificNode(netNode.ChildNodes);
            if (tool != null)
                ReadConfigurations(root, tool);
            if (netNode["declaration"] != null)
                root.ColouredNetData = new ColouredNetData(root, netNode["declaration"]);
            ReadContent(root, netNode, new Dictionary<string, Node>());
            root.RefreshNextId();
            root.ResetNet();
            root.FileName = path;
            return root;
        }

        /// <summary>The tool name is the file's first; the version is not lower than any in the file.</summary>
        private static void SetTool(XmlDocument doc)
        {
            XmlHelper.ToolName = DefaultToolName;
            XmlHelper.ToolVersion = DefaultToolVersion;
            XmlNodeList tools = doc.SelectNodes("//toolspecific");
            if (tools.Count > 0 && tools[0].Attributes["tool"] != null)
                XmlHelper.ToolName = tools[0].Attributes["tool"].InnerText;
            foreach (XmlNode node in tools)
            {
                Version v;
                if (node.Attributes["version"] != null && Version.TryParse(node.Attributes["version"].InnerText, out v) && v > XmlHelper.ToolVersion)
                    XmlHelper.ToolVersion = v;
            }
        }

        private static void ReadConfigurations(PetriNet net, XmlNode tool)
        {
            foreach (XmlNode node in tool.ChildNodes)
            {
                switch (node.LocalName)
                {
                    case "reward-configs": net.StateRewardConfigurationCollection = Deserialize<StateRewardConfigurationCollection>(node); break;
                    case "event-reward-configs": net.EventRewardConfigurationCollection = Deserialize<EventRewardConfigurationCollection>(node); break;
                    case "complex-reward-configs": net.ComplexRewardConfigurationCollection = Deserialize<ComplexRewardConfigurationCollection>(node); break;
                    case "mtff-failure-configs": net.MtffFailureConfigurationCollection = Deserialize<MtffFaultConfigurationCollection>(node); break;
                    case "sensitivity-parameters": net.SensitivityNetParameterCollection = Deserialize<SensitivityNetParameterCollection>(node); break;
                    case "sensitivity-configs": net.SensitivityConfigurationCollection = Deserialize<SensitivityConfigurationCollection>(node); break;
                }
            }
            XmlNode current = tool["current-sensitivity-config"];
            if (current != null && net.SensitivityConfigurationCollection != null)
                foreach (SensitivityConfiguration configuration in net.SensitivityConfigurationCollection)
                    if (configuration.Name == current.InnerText)
                        net.CurrentSensitivityConfiguration = configuration;
        }

        private static T Deserialize<T>(XmlNode wrapper)
        {
            XmlNode payload = wrapper.FirstChild;
            while (payload != null && payload.NodeType != XmlNodeType.Element)
                payload = payload.NextSibling;
            using (XmlReader reader = new XmlNodeReader(payload))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>Nodes first, then pages (subnets), then reference places' arcs and the arcs.</summary>
        private static void ReadContent(PetriNet net, XmlNode container, Dictionary<string, Node> idDict)
        {
            foreach (XmlNode node in container.ChildNodes)
            {
                if (node.LocalName == "place")
                {
                    if (node["type"] != null || node["hlinitialMarking"] != null)
                        net.Elements.Add(new ColouredPlace(net, node));
                    else
                        net.Elements.Add(new Place(net, node));
                }
                else if (node.LocalName == "transition")
                {
                    if (node["condition"] != null)
                        net.Elements.Add(new ColouredTransition(net, node));
                    else
                        net.Elements.Add(new Transition(net, node));
                }
            }
            foreach (XmlNode node in container.ChildNodes)
            {
                if (node.LocalName == "page")
                    ReadPage(net, node, idDict);
            }
            foreach (XmlNode node in container.ChildNodes)
            {
                if (node.LocalName != "arc")
                    continue;
                Edge edge = node["hlinscription"] != null ? new ColouredEdge(net, node, idDict) : new Edge(net, node, idDict);
                if (edge.Source != null)
                    net.Elements.Add(edge);
            }
        }

        private static void ReadPage(PetriNet parent, XmlNode page, Dictionary<string, Node> idDict)
        {
            XmlNode ctNode = XmlHelper.GetToolspecificNode(page.ChildNodes)?["coarsetransition"];
            string name = ctNode != null ? XmlHelper.GetTextOrValue(ctNode["name"]) : page.Attributes["id"].InnerText;
            PetriNet sub = parent.AddSubnet(name, page.Attributes["id"].InnerText);
            CoarseTransition ct = new CoarseTransition(parent, sub);
            if (ctNode != null)
            {
                ct.Id = ctNode.Attributes["id"].InnerText;
                XmlNode position = ctNode.SelectSingleNode("graphics/position");
                if (position != null)
                    ct.Coordinate = XmlHelper.GetPointFromNode(position);
                Directions align;
                if (ctNode["textalign"] != null && Enum.TryParse(ctNode["textalign"].InnerText, out align))
                    ct.TextAlign = align;
            }
            parent.Elements.Add(ct);
            foreach (XmlNode node in page.ChildNodes)
            {
                if (node.LocalName != "referencePlace")
                    continue;
                Node parentNode;
                string refid = node.Attributes["refid"].InnerText;
                if (!idDict.TryGetValue(refid, out parentNode) && !parent.GetNodeById(refid, out parentNode))
                    throw new InvalidDataException("Unknown reference place target " + refid);
                List<Point> points = new List<Point>();
                XmlNode tool = XmlHelper.GetToolspecificNode(node.ChildNodes);
                if (tool != null && tool["visualedge"] != null)
                    foreach (XmlNode position in tool["visualedge"].ChildNodes)
                        points.Add(XmlHelper.GetPointFromNode(position));
                ReferencePlace rp;
                VisualEdge ve;
                parent.CreateReferencePlaceInSubnet((Place)parentNode, ct, VisualEdge.VisualEdgeDirection.dirUnknown, points, out rp, out ve);
                rp.Id = node.Attributes["id"].InnerText;
                rp.LoadPropertiesFromPNML(node);
                idDict[rp.Id] = rp;
            }
            ReadContent(sub, page, idDict);
        }
    }
}

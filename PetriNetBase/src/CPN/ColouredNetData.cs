using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Drawing;
using PetriNetBase;
using PetriNetBase.CPN.Binding;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// ColouredNetData holds all data of the CP net, i.e. its coloured places, transitions,
    /// token types and variables.
    /// </summary>
    [Serializable]
    public class ColouredNetData
    {
        private PetriNet petriNet;

        /// <summary>
        /// Variables declared in this CP net
        /// </summary>
        private List<Variable> variables = new List<Variable> ();
        /// <summary>
        /// List of the types of the tokens with one dimension only (i.e. 1-tuples, singles)
        /// </summary>
        private List<ColouredSingleTokenType> singleTokenTypes = new List<ColouredSingleTokenType> ();
        /// <summary>
        /// List of types of tokens with one or more dimensions
        /// </summary>
        private List<ColouredDescartesTokenType> complexTokenTypes = new List<ColouredDescartesTokenType> ();

        /// <summary>
        /// Initializes a new instance of the <see cref="ColouredNetData"/> class.
        /// </summary>
        /// <param name="pn">The petri net in which the coloured net data are stored.</param>
        public ColouredNetData (PetriNet pn)
        {
            petriNet = pn;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColouredNetData"/> class.
        /// </summary>
        /// <param name="pn">The petri net in which the coloured net data are stored.</param>
        /// <param name="xmlnode">The XML node representing the data in PNML file.</param>
        public ColouredNetData (PetriNet pn, XmlNode xmlnode)
        {
            petriNet = pn;
            //First the single token types
            XmlNodeList nodelist = xmlnode.SelectNodes ("structure/declarations/namedsort");
            foreach (XmlNode node in nodelist)
            {
                // A namedsort without a cyclicenumeration is skipped here; productsort ones are
                // handled in the second pass.
                if (node["cyclicenumeration"] != null)
                {
                    CreateSingleTokenTypeFromXml (node);
                }
            }
            //That were named colour sets
            nodelist = xmlnode.SelectNodes ("structure/declarations/namedsort");
            foreach (XmlNode node in nodelist)
            {
                //Then the cartesian ones product sort
                if (node["productsort"] != null)
                {
                    CreateDescartesTokenTypeFromXml (node);
                }
            }
            //That were cartesian colour sets
            nodelist = xmlnode.SelectNodes ("structure/declarations/variabledecl");
            foreach (XmlNode node in nodelist)
            {
                CreateVariableFromXml (node);
            }

        }

        private void CreateVariableFromXml (XmlNode xmlnode)
        {
            // The variable's name is taken from the id attribute.
            string id = xmlnode.Attributes["id"].InnerText;
            string tokentypeId = xmlnode["usersort"].Attributes["declaration"].InnerText;
            ColouredSingleTokenType tokenType = GetSingleTokenTypeByShortName (tokentypeId);
            if (tokenType != null)
            {
                Variable newVar = new Variable (id, tokenType);
                AddVariable (newVar);
            }
            else
            {
                // Thrown when a variable refers to a colour set that is not a single colour set
                // already loaded.
                throw new NullReferenceException ("Unknown variable.");
            }
        }

        private void CreateDescartesTokenTypeFromXml (XmlNode xmlnode)
        {
            string id = xmlnode.Attributes["id"].InnerText;
            string name = xmlnode.Attributes["name"].InnerText;
            ColouredDescartesTokenType ctt = new ColouredDescartesTokenType ();
            ctt.ShortName = id;
            ctt.LongName = name;
            foreach (XmlNode node in xmlnode["productsort"].GetElementsByTagName ("usersort"))
            {
                ColouredSingleTokenType stt =
                    GetSingleTokenTypeByShortName (node.Attributes["declaration"].InnerText);
                if (stt != null)
                {
                    ctt.AddDimension (stt);
                }
                else
                {
                    throw new NullReferenceException ("Unknown variable.");
                }
            }

            // The type's default colour stays if the tool-specific colour is missing or cannot be
            // parsed.
            Color c = ctt.Color;
            XmlNode tsNode = XmlHelper.GetToolspecificNode (xmlnode.ChildNodes);
            if (tsNode != null)
            {
                try
                {
                    c = ColorTranslator.FromHtml (tsNode.SelectSingleNode ("graphics/fill").Attributes["color"].InnerText);
                }
                catch
                {
                }
            }
            ctt.Color = c;

            AddComplexTokenType (ctt);
        }

        private void CreateSingleTokenTypeFromXml (XmlNode xmlnode)
        {
            string id = "";
            string name = "";
            try
            {
                id = xmlnode.Attributes["id"].InnerText;
            }
            catch (NullReferenceException)
            {
                throw new PNException.PNInvalidArgumentException (-1, String.Format ("The id of a token type is unknown. XML: {0}",
                    xmlnode.OuterXml));
            }
            try
            {
                name = xmlnode.Attributes["name"].InnerText;
            }
            catch (NullReferenceException)
            {
                throw new PNException.PNInvalidArgumentException (-1, String.Format ("The name of a token type is unknown. Token type id: {0}", id));
            }
            // The range is the min and max of the feconstant ids: ids 3,1,2 give 1..3. With no
            // constants both stay -1.
            int start = -1;
            int end = -1;
            foreach (XmlNode node in xmlnode["cyclicenumeration"].GetElementsByTagName ("feconstant"))
            {
                int currvalue = int.Parse (node.Attributes["id"].InnerText);
                if ((start == -1) || (start > currvalue))
                {
                    start = currvalue;
                }

                if ((end == -1) || (end < currvalue))
                {
                    end = currvalue;
                }
            }
            ColouredSingleTokenType stt = new ColouredSingleTokenType (start, end);
            bool ordered = true;
            Color colour = stt.Color;
            XmlNode tsNode = XmlHelper.GetToolspecificNode (xmlnode.ChildNodes);
            if (tsNode != null)
            {
                try
                {
                    // Defaults to ordered when the tool-specific flag is missing or unparsable.
                    ordered = bool.Parse (tsNode.SelectSingleNode ("order").Attributes["ordered"].InnerText);
                }
                catch
                {
                }
                try
                {
                    colour = ColorTranslator.FromHtml (tsNode.SelectSingleNode ("graphics/fill").Attributes["color"].InnerText);
                }
                catch
                {
                }
            }
            stt.ShortName = id;
            stt.LongName = name;
            stt.Ordered = ordered;
            stt.Color = colour;

            // Names are assigned in a second pass, after the range from the first pass exists.
            foreach (XmlNode node in xmlnode["cyclicenumeration"].GetElementsByTagName ("feconstant"))
            {
                int tempid = int.Parse (node.Attributes["id"].InnerText);
                string tempname = node.Attributes["name"].InnerText;
                stt[tempid] = tempname;
            }
            AddSingleTokenType (stt);
        }

        #region Data access and manipulation methods

        /// <summary>
        /// Gets the variables.
        /// </summary>
        /// <value>
        /// The variables.
        /// </value>
        public List<Variable> Variables
        {
            get
            {
                return variables;
            }
        }

        /// <summary>
        /// Adds the variable.
        /// </summary>
        /// <param name="newVariable">The new variable.</param>
        /// <returns></returns>
        public bool AddVariable (Variable newVariable)
        {
            // Duplicate names are rejected by returning false, and the list keeps the earlier
            // variable.
            foreach (Variable variable in variables)
            {
                if (variable.Name == newVariable.Name)
                {
                    return false;
                }
            }
            variables.Add (newVariable);
            return true;
        }

        /// <summary>
        /// Gets the single token types.
        /// </summary>
        /// <value>
        /// The single token types.
        /// </value>
        public System.Collections.ObjectModel.ReadOnlyCollection<ColouredSingleTokenType> SingleTokenTypes
        {
            get
            {
                return singleTokenTypes.AsReadOnly ();
            }
        }

        /// <summary>
        /// Gets the single token type by short name.
        /// </summary>
        /// <param name="shortName">Name of the short.</param>
        /// <returns></returns>
        public ColouredSingleTokenType GetSingleTokenTypeByShortName (string shortName)
        {
            return singleTokenTypes.Where (x => x.ShortName == shortName).FirstOrDefault ();
        }

        /// <summary>
        /// Gets the complex token type by short name.
        /// </summary>
        /// <param name="shortName">Name of the short.</param>
        /// <returns></returns>
        public ColouredDescartesTokenType GetComplexTokenTypeByShortName (string shortName)
        {
            return complexTokenTypes.Where (x => x.ShortName == shortName).FirstOrDefault ();
        }

        /// <summary>
        /// Gets the complex token types.
        /// </summary>
        /// <value>
        /// The complex token types.
        /// </value>
        public System.Collections.ObjectModel.ReadOnlyCollection<ColouredDescartesTokenType> ComplexTokenTypes
        {
            get
            {
                return complexTokenTypes.AsReadOnly ();
            }
        }

        /// <summary>
        /// Adds the single token type.
        /// </summary>
        /// <param name="newTokenType">New type of the token.</param>
        /// <returns></returns>
        public bool AddSingleTokenType (ColouredSingleTokenType newTokenType)
        {
            foreach (ColouredSingleTokenType st in singleTokenTypes)
            {
                // A clash on either long or short name rejects the type.
                if ((st.LongName == newTokenType.LongName) ||
                    (st.ShortName == newTokenType.ShortName))
                {
                    return false;
                }
            }
            singleTokenTypes.Add (newTokenType);
            // Each single type also registers its one-dimensional descartes type, so places can
            // use it directly.
            AddComplexTokenType (newTokenType.DescartesType);
            return true;
        }

        /// <summary>
        /// Adds the complex token type (if it has more dimensions).
        /// </summary>
        /// <param name="newTokenType">New type of the token.</param>
        /// <returns></returns>
        public bool AddComplexTokenType (ColouredDescartesTokenType newTokenType)
        {
            // Throws for dimension below 1; a duplicate name returns false instead.
            if (newTokenType.Dimension < 1)
            {
                throw new PNException.PNInvalidArgumentException (162, "Invalid new complex token type: dimension is less than 1.");
            }
            foreach (ColouredDescartesTokenType ct in complexTokenTypes)
            {
                if ((ct.LongName == newTokenType.LongName) || (ct.ShortName == newTokenType.ShortName))
                {
                    return false;
                }
            }
            complexTokenTypes.Add (newTokenType);
            return true;
        }

        /// <summary>
        /// Removes the single token type.
        /// </summary>
        /// <param name="colouredTokenType">Type of the coloured token.</param>
        public void RemoveSingleTokenType (ColouredSingleTokenType colouredTokenType)
        {
            // Order matters: the type, its own descartes type and its variables go first, then
            // every product type having it as a component.
            singleTokenTypes.Remove (colouredTokenType);
            RemoveComplexTokenType (colouredTokenType.DescartesType);
            RemoveVariablesByType (colouredTokenType);

            // remove the complex token types and variables of this type
            // and set the token types of the places anachronized by these deletions to null

            ICollection<ColouredDescartesTokenType> ctTypesToDelete =
                new HashSet<ColouredDescartesTokenType> ();
            // Matches are collected first and removed afterwards, since removing inside this
            // foreach would modify the list being enumerated.
            foreach (ColouredDescartesTokenType ct in complexTokenTypes)
            {
                for (int i = 0; i < ct.Dimension; i++)
                {
                    if (ct[i].Equals (colouredTokenType))
                    {
                        ctTypesToDelete.Add (ct);
                        break;
                    }
                }
            }
            foreach (ColouredDescartesTokenType ct in ctTypesToDelete)
            {
                RemoveComplexTokenType (ct);
            }
            // Added after the removal loop so the cleanup also covers places typed with the single
            // type's own descartes type.
            ctTypesToDelete.Add (colouredTokenType.DescartesType);

            // physically set the token types of the places anachronized by these deletions to null
            CleanUpPetriNet (ctTypesToDelete);
        }

        private void CleanUpPetriNet (ICollection<ColouredDescartesTokenType> complexTypesToDelete)
        {
            foreach (ColouredPlace p in petriNet.GetColouredPlaces ())
            {
                // Places whose type was deleted are left with a null token type.
                if (complexTypesToDelete.Contains (p.TokenType))
                {
                    p.TokenType = null;
                }
            }
        }

        private void CleanUpPetriNet (ColouredDescartesTokenType tokenTypeToDelete)
        {
            foreach (ColouredPlace p in petriNet.GetColouredPlaces ())
            {
                if (tokenTypeToDelete.Equals (p.TokenType))
                {
                    p.TokenType = null;
                }
            }
        }

        /// <summary>
        /// Removes the complex token type.
        /// </summary>
        /// <param name="colouredTokenType">Type of the coloured token.</param>
        public void RemoveComplexTokenType (ColouredDescartesTokenType colouredTokenType)
        {
            complexTokenTypes.Remove (colouredTokenType);

            // physically set the token types of the places anachronized by these deletions to null
            CleanUpPetriNet (colouredTokenType);
        }

        /// <summary>
        /// Removes the variables by type.
        /// </summary>
        /// <param name="tokenType">Type of the token.</param>
        private void RemoveVariablesByType (ColouredSingleTokenType tokenType)
        {
            variables.RemoveAll (x => x.Type.Equals (tokenType));
        }

        /// <summary>
        /// Removes the variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        public void RemoveVariable (Variable variable)
        {
            variables.Remove (variable);
        }
        
        /// <summary>
        /// Resets all variables.
        /// </summary>
        public void ResetAllVariables ()
        {
            foreach (Variable variable in variables)
            {
                variable.Reset ();
            }
        }
        #endregion
    }
}

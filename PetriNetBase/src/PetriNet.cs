using System;
using System.Collections.Generic;
using System.Text;
using PetriNetBase.PNException;
using System.Xml.Serialization;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using PetriNetBase.Sensitivity;
using PetriNetBase.Mtff;
using System.Collections.ObjectModel;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;
using PetriNetBase.Reward;

namespace PetriNetBase
{
    [Serializable]
    [DefaultProperty("Name")]
    public class PetriNet : ICloneable
    {
        // Private constants

        private const Boolean debug = false;

        private Guid guid = Guid.NewGuid();

        // Private members
        private string id;
        private string name;
        private List<Element> elements;
        private List<PetriNet> subnets;
        private int nextId = 1;
        private ColouredNetData colouredNetData;
        private string globalCode;

        // Rewards and parameters
        private StateRewardConfigurationCollection stateRewardConfigurationCollection;
        private EventRewardConfigurationCollection eventRewardConfigurationCollection;
        private ComplexRewardConfigurationCollection complexRewardConfigurationCollection;
        private SensitivityNetParameterCollection sensitivityNetParameterCollection;
        private SensitivityConfigurationCollection sensitivityConfigurationCollection;
        private SensitivityConfiguration currentSensitivityConfiguration;
        private MtffFaultConfigurationCollection mtffFailureConfigurationCollection;


        /// <summary>
        /// Gets or sets the <see cref="ComplexRewardConfigurationCollection"/>, the collection of all complex reward configurations, at top level
        /// </summary>
        [Browsable(false)]
        public ComplexRewardConfigurationCollection ComplexRewardConfigurationCollection
        {
            // All top-level configuration lives on the root net. A subnet reads and writes the
            // root's field, and its own field stays unused.
            get
            {
                return GetRootNet().complexRewardConfigurationCollection;
            }
            set
            {
                // The collection is stored on the root and then pointed back at the root.
                // Assigning null clears the root's collection and skips the back-link.
                GetRootNet().complexRewardConfigurationCollection = value;
                if (value != null)
                {
                    value.Net = GetRootNet();
                }
            }
        }


        /// <summary>
        /// Gets or sets the <see cref="StateRewardConfigurationCollection"/>, the collection of all reward configurations, at top level
        /// </summary>
        [Browsable(false)]
        public StateRewardConfigurationCollection StateRewardConfigurationCollection
        {
            get
            {
                return GetRootNet().stateRewardConfigurationCollection;
            }
            set
            {
                GetRootNet().stateRewardConfigurationCollection = value;
                if (value != null)
                {
                    value.Net = GetRootNet();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EventRewardConfigurationCollection"/>, the collection of all reward configurations, at top level
        /// </summary>
        [Browsable(false)]
        public EventRewardConfigurationCollection EventRewardConfigurationCollection
        {
            get
            {
                return GetRootNet().eventRewardConfigurationCollection;
            }
            set
            {
                GetRootNet().eventRewardConfigurationCollection = value;
                if (value != null)
                {
                    value.Net = GetRootNet();
                }
            }
        }
        

        /// <summary>
        /// Gets or sets the <see cref="SensitivityNetParameterCollection"/>, the collection of all sensitivity parameter, at top level
        /// </summary>
        [Browsable(false)]
        public SensitivityNetParameterCollection SensitivityNetParameterCollection
        {
            get
            {
                return GetRootNet().sensitivityNetParameterCollection;
            }
            set
            {
                GetRootNet().sensitivityNetParameterCollection = value;
                if (value != null)
                {
                    value.PetriNet = GetRootNet();
                }
            }
        }

        /// <summary>
        /// Gets or sets the collection of all sensitivity configurations at top level
        /// </summary>
        [Browsable(false)]
        public SensitivityConfigurationCollection SensitivityConfigurationCollection
        {
            get
            {
                return GetRootNet().sensitivityConfigurationCollection;
            }
            set
            {
                GetRootNet().sensitivityConfigurationCollection = value;
                if (value != null)
                {
                    value.PetriNet = GetRootNet();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current <see cref="SensitivityConfiguration"/> of this net
        /// </summary>
        [Browsable(false)]
        public SensitivityConfiguration CurrentSensitivityConfiguration
        {
            get
            {
                return GetRootNet().currentSensitivityConfiguration;
            }
            set
            {
                // Unlike the collection setters, no back-link is set here. The configuration is
                // only referenced and is written to PNML by name.
                GetRootNet().currentSensitivityConfiguration = value;
            }
        }

        /// <summary>
        /// Gets or sets the collection of all failure, repair and trigger definitions at top level
        /// </summary>
        [Browsable(false)]
        public MtffFaultConfigurationCollection MtffFailureConfigurationCollection
        {
            get
            {
                return GetRootNet().mtffFailureConfigurationCollection;
            }
            set
            {
                GetRootNet().mtffFailureConfigurationCollection = value;
                if (value != null)
                {
                    value.Net = GetRootNet();
                }
            }
        }

        #region Properties

        /// <summary>
        /// Get the guid of the net
        /// </summary>
        [Browsable(false)]
        public Guid GuID
        {
            get
            {
                return guid;
            }
        }

        /// <summary>
        /// Gets or sets the id of the petri net.
        /// </summary>
        [Description("Id of the Petri net."),
        Category("Identity"),
        MergableProperty(false),
        Browsable(true), ReadOnly(true)]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Gets or sets the name of the petri net.
        /// </summary>
        [Description("Name of the Petri net."),
        Category("Identity"),
        MergableProperty(false)]
        public string Name
        {
            get { return name; }
            set
            {
                if (Node.CheckNodeName(value))
                    name = value;
            }
        }

        /// <summary>
        /// Gets or sets the global code of the petri net.
        /// </summary>
        [MergableProperty(false),
        Category("Operation"),
        Description("Global code."),
        Browsable(false)]
        public string GlobalCode
        {
            get { return globalCode; }
            set { globalCode = value; }
        }

        /// <summary>
        /// Gets or sets the elements of the petri net.
        /// </summary>
        [Browsable(false)]
        public List<Element> Elements
        {
            get { return elements; }
            set { elements = value; }
        }

        /// <summary>
        /// Returns a list of all available coloured token types of this net.
        /// </summary>
        [Description("Available coloured token types"),
        Browsable(true),
        Category("Coloured net"),
        DisplayName("Token types"),
        MergableProperty(false),
        Editor(typeof(ColouredTokenTypesCollectionEditor), typeof(UITypeEditor))]
        public ReadOnlyCollection<ColouredSingleTokenType> ColouredTokenTypes
        {
            get
            {
                // The root is reached either way, because ColouredNetData itself walks up to the
                // root. This branch only shortens the walk.
                if (Parent != null)
                {
                    return GetRootNet().ColouredNetData.SingleTokenTypes;
                }
                return ColouredNetData.SingleTokenTypes;
            }
        }

        /// <summary>
        /// Gets a list of all declared variables for coloured Petri nets
        /// </summary>
        [Browsable(true),
        Description("Declared variables"),
        Editor(typeof(VariableCollectionEditor), typeof(UITypeEditor)),
        Category("Coloured net"),
        MergableProperty(false)]
        public List<Variable> Variables
        {
            get
            {
                if (Parent != null)
                {
                    return GetRootNet().ColouredNetData.Variables;
                }
                return ColouredNetData.Variables;
            }
        }

        /// <summary>
        /// The coloured net related data
        /// </summary>
        [Browsable(false)]
        public ColouredNetData ColouredNetData
        {
            get
            {
                // Subnets delegate to the parent, so the whole hierarchy shares one
                // ColouredNetData, created lazily on the root on first read.
                if (Parent != null)
                {
                    return Parent.ColouredNetData;
                }
                else if (colouredNetData == null)
                {
                    // The lazy creation means the getter never returns null for a root net, even
                    // after null is assigned through the setter.
                    colouredNetData = new ColouredNetData(this);
                }
                return colouredNetData;
            }
            set
            {
                if (Parent != null)
                {
                    Parent.ColouredNetData = value;
                }
                else
                {
                    colouredNetData = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the subnets.
        /// </summary>
        [Description("Subnets of the Petri net."),
        Browsable(false),
        Editor(typeof(SubnetCollectionEditor), typeof(UITypeEditor)),
        Category("Hierarchy"),
        MergableProperty(false)]
        public List<PetriNet> Subnets
        {
            get { return subnets; }
            set { subnets = value; }
        }

        private PetriNet parent;
        /// <summary>
        /// Gets or sets the net containing this net as a subnet
        /// </summary>
        [Browsable(false)]
        public PetriNet Parent
        {
            get { return parent; }
            set
            {
                // The collections are touched only when the parent really changes, so assigning
                // the same parent again keeps the existing reward and sensitivity data.
                if (parent != value)
                {
                    // Switching between root and subnet resets this net's own state reward and
                    // sensitivity parameter fields. Becoming a root creates fresh empty ones owned
                    // by this net, while gaining a parent clears them. The fields are written
                    // directly, so the collections of any other root are left untouched.
                    stateRewardConfigurationCollection = value == null ? new StateRewardConfigurationCollection { Net = this } : null;
                    sensitivityNetParameterCollection = value == null ? new SensitivityNetParameterCollection { PetriNet = this } : null;
                }
                // The fields are written directly, so the order relative to the parent change
                // does not matter.
                parent = value;
            }
        }

        /// <summary>
        /// This field is used only on the root net. For subnets it stays 0 and is never read.
        /// </summary>
        private double logicTime;

        /// <summary>
        /// Gets or sets the logic time of the net (or the top net, if there is a parent)
        /// </summary>
        [Browsable(false),
        ReadOnly(true)]
        public double LogicTime
        {
            get
            {
                if (parent == null)
                {
                    return logicTime;
                }
                else
                {
                    return Parent.LogicTime;
                }
            }
            set
            {
                // Logic time only moves forward. A value not greater than the current root time is
                // ignored silently, so rewinding goes only through ResetLogicTime.
                if (value > LogicTime)
                {
                    if (parent == null)
                    {
                        logicTime = value;
                    }
                    else
                    {
                        // A subnet has no time of its own. The write goes up to the root, so all
                        // nets in a hierarchy share one clock.
                        Parent.LogicTime = value;
                    }
                }
            }
        }

        public String FileName { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty petri net object.
        /// </summary>
        public PetriNet()
            : base()
        {
            id = "";
            name = "";
            elements = new List<Element>();
            subnets = new List<PetriNet>();
            parent = null;
            // These assignments go through the property setters. With parent null, GetRootNet() is
            // this net, so each collection is stored here and linked back to this net.
            StateRewardConfigurationCollection = new StateRewardConfigurationCollection();
            EventRewardConfigurationCollection = new EventRewardConfigurationCollection();
            ComplexRewardConfigurationCollection = new ComplexRewardConfigurationCollection();
            SensitivityNetParameterCollection = new SensitivityNetParameterCollection();
            SensitivityConfigurationCollection = new SensitivityConfigurationCollection();
            MtffFailureConfigurationCollection = new MtffFaultConfigurationCollection();
        }

        /// <summary>
        /// Creates a petri net object with the given id and name.
        /// </summary>
        /// <param name="_Id">Id of the Petri net.</param>
        /// <param name="_Name">Name of the Petri net.</param>
        public PetriNet(string _Id, string _Name)
        {
            id = _Id;
            name = _Name;
            elements = new List<Element>();
            subnets = new List<PetriNet>();
            parent = null;
            StateRewardConfigurationCollection = new StateRewardConfigurationCollection();
            EventRewardConfigurationCollection = new EventRewardConfigurationCollection();
            ComplexRewardConfigurationCollection = new ComplexRewardConfigurationCollection();
            SensitivityNetParameterCollection = new SensitivityNetParameterCollection();
            SensitivityConfigurationCollection = new SensitivityConfigurationCollection();
            MtffFailureConfigurationCollection = new MtffFaultConfigurationCollection();
        }

        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public object Clone()
        {
            // The deep copy uses binary serialization, so every object reachable from the net,
            // including the parent and the configuration collections, must be [Serializable].
            System.IO.MemoryStream objectStream = new System.IO.MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The whole reachable graph is copied. Cloning a subnet also copies its parent chain,
            // because the parent field is serialized.
            bFormatter.Serialize(objectStream, this);
            objectStream.Position = 0;
            object clone = bFormatter.Deserialize(objectStream);
            objectStream.Close();
            return clone;
        }
        #endregion

        /// <summary>
        /// Ids are handed out only by the root, so ids stay unique across all subnets. The first
        /// call returns "id1" with nextId then 2.
        /// </summary>
        public String GetNextId()
        {
            if (parent != null)
            {
                return parent.GetNextId();
            }
            else
            {
                return "id" + (nextId++).ToString();
            }
        }

        /// <summary>
        /// SetNextId only raises the counter, never lowers it, so ids already issued cannot be
        /// handed out again.
        /// </summary>
        public void SetNextId(int id)
        {
            if (id > nextId)
            {
                nextId = id;
            }
        }

        /// <summary>
        /// Refreshes the internal next ID variable.
        /// </summary>
        /// <returns>The new id</returns>
        public int RefreshNextId()
        {
            // Refresh own next id.
            int max = -1;
            string maxId = "";
            foreach (Element e in Elements)
            {
                // Only ids at least as long as the current best are parsed, as a shortcut when
                // comparing numbers. Shorter ids are skipped even if their number would be larger,
                // such as a short numeric id after "id10".
                if (maxId.Length <= e.Id.Length)
                {
                    int num = -1;
                    try
                    {
                        // Every occurrence of "id" is removed, not only a prefix. "id12" gives 12,
                        // and an id that does not parse gives -2 so it never counts as the
                        // maximum.
                        if (!int.TryParse(e.Id.Replace("id", ""), out num))
                        {
                            num = -2;
                        }
                    }
                    catch
                    {
                    }
                    if (num > max)
                    {
                        max = num;
                        maxId = e.Id;
                    }
                }
            }
            // With ids "id3" and "id7", max becomes 7 and nextId becomes 8. If nextId is already
            // larger, it stays unchanged.
            if (max >= nextId)
            {
                nextId = max + 1;
            }

            // Refresh next id of the subnets.
            foreach (PetriNet pnet in Subnets)
            {
                // A subnet's counter is raised by the scan, but only this net's counter is
                // returned upward, and at the root that is the counter GetNextId uses.
                SetNextId(pnet.RefreshNextId());
            }

            return nextId;
        }

        #region Check for FIFO

        /// <summary>
        /// Fires the given transition if it belongs to this net and, if timed, its time has come.
        /// </summary>
        /// <param name="transition">The transition to fire</param>
        /// <param name="fromReference">Whether the call comes from a reference</param>
        /// <returns>True if the transition was fired</returns>
        public bool FireTransition(TransitionNode transition, bool fromReference)
        {
            // Only transitions held directly in this net's elements can fire here. A transition
            // from a subnet must be fired through the subnet that holds it.
            if (!elements.Contains(transition as Element))
            {
                return false;
            }
            if (transition is Transition)
            {
                Transition t = transition as Transition;
                // A timed transition whose scheduled time Tau is still ahead of the shared logic
                // time is refused, and nothing changes.
                if (t.IsTimed && t.Tau > LogicTime)
                {
                    return false;
                }
            }
            // fromReference does not affect the outcome. Every element that passes the checks
            // fires.
            transition.Fire();
            return true;
        }

        /// <summary>
        /// Sums the weights of all edges from the given place to the given transition.
        /// </summary>
        private int EdgeWeightsSum(Place place, Transition transition, bool inhibitor)
        {
            int sum = 0;
            foreach (Element element in elements)
            {
                if (element is Edge)
                {
                    Edge edge = element as Edge;
                    if (edge.Source == place && edge.Target == transition && edge.Inhibitor == inhibitor)
                    {
                        sum += edge.Weight;
                    }
                }
            }
            return sum;
        }

        public List<TransitionNode> GetEnabledTransitions(bool autoTimeStep, out bool IsDeadlock, out bool IsWaiting)
        {
            List<TransitionNode> enabledTransitions = GetEnabledOrWaitingTransitions();
            // A deadlock means nothing is enabled at all, before any time filtering. IsWaiting is
            // then set later, once timing has removed every candidate.
            IsDeadlock = enabledTransitions.Count == 0;

            // Only the first entry's priority is checked. All entries share the highest priority
            // found, so a negative value marks the whole list as timed, and this section runs only
            // then.
            if (enabledTransitions.Count > 0 && enabledTransitions[0].Priority < 0)
            {
                // Entries that are not plain transitions, such as coloured transitions, have no
                // Tau and are skipped by the timing steps.
                foreach (TransitionNode node in enabledTransitions)
                {
                    Transition t = node as Transition;
                    // A Tau is drawn only once per enabling. It is kept until the transition stops
                    // being enabled and DeleteTau clears it.
                    if (t != null && !t.IsTauSet)
                        t.SetNewTau();
                }
                if (autoTimeStep)
                {
                    //LogicTime moving forward
                    double tauMin = Double.MaxValue;
                    // The clock jumps to the earliest scheduled Tau among the enabled transitions.
                    // If Tau values are 3.0 and 5.0 and the time is 1.0, the time becomes just
                    // past 3.0.
                    foreach (TransitionNode node in enabledTransitions)
                    {
                        Transition t = node as Transition;
                        if (t != null && t.Tau < tauMin)
                            tauMin = t.Tau;
                    }
                    if (tauMin > LogicTime)
                        LogicTime = tauMin + Double.Epsilon;
                }
                List<TransitionNode> newEnabledTransitions = new List<TransitionNode>();

                foreach (TransitionNode node in enabledTransitions)
                {
                    Transition t = node as Transition;
                    // Only transitions whose time has come are kept. Without autoTimeStep, an
                    // empty result marks the net as waiting rather than deadlocked.
                    if (t == null || t.Tau <= LogicTime)
                    {
                        newEnabledTransitions.Add(node);
                    }
                }
                enabledTransitions = newEnabledTransitions;
            }

            IsWaiting = (!IsDeadlock && (enabledTransitions.Count == 0));

            return enabledTransitions;
        }

        /// <summary>
        /// Returns only the enabled transitions of the highest priority found across this net and
        /// all subnets. Enabled plain transitions that lose on priority are dropped.
        /// </summary>
        public List<TransitionNode> GetEnabledOrWaitingTransitions()
        {
            List<TransitionNode> enabledTransitions = new List<TransitionNode>();
            // With nothing enabled, max stays Int32.MinValue. The first subnet result with any
            // priority therefore takes over.
            int max = Int32.MinValue;
            foreach (Element element in elements)
            {
                if (element is Transition)
                {
                    Transition t = element as Transition;
                    if (t.ConnectedEdgesEnabled)
                    {
                        // A higher priority throws away everything collected so far, including
                        // coloured transitions, so only the top priority class survives.
                        if (t.Priority > max)
                        {
                            max = t.Priority;
                            enabledTransitions.Clear();
                            enabledTransitions.Add(t);
                        }
                        else if (t.Priority == max)
                            enabledTransitions.Add(t);
                    }
                    else
                        t.DeleteTau(); //Transition isn't enabled
                }
                else if (element is ColouredTransition)
                {
                    ColouredTransition t = element as ColouredTransition;
                    if (t.ConnectedEdgesEnabled)
                    {
                        // Coloured transitions are added with no priority comparison and do not
                        // raise max. They stay in the list until a plain transition with a higher
                        // priority clears it.
                        enabledTransitions.Add(element as ColouredTransition);
                    }
                }
            }
            foreach (PetriNet net in Subnets)
            {
                List<TransitionNode> subEnabledTransitions = net.GetEnabledOrWaitingTransitions();
                if (subEnabledTransitions != null && subEnabledTransitions.Count > 0)
                {
                    // Each subnet's list is compared by its first entry, which carries that
                    // subnet's highest priority. The subnet's list replaces or joins this net's
                    // list on that basis.
                    if (subEnabledTransitions[0].Priority > max)
                    {
                        max = subEnabledTransitions[0].Priority;
                        enabledTransitions.Clear();
                        enabledTransitions.AddRange(subEnabledTransitions);
                    }
                    else if (subEnabledTransitions[0].Priority == max)
                    {
                        enabledTransitions.AddRange(subEnabledTransitions);
                    }
                }
            }

            return enabledTransitions;
        }

        public List<TransitionNode> GetEnabledTransitions()
        {
            return GetEnabledTransitions(true);
        }

        public List<TransitionNode> GetEnabledTransitions(bool autoTimeStep)
        {
            bool IsDeadlock, IsWaiting;
            return GetEnabledTransitions(autoTimeStep, out IsDeadlock, out IsWaiting);
        }

        /// <summary>
        /// Draws the whole petri net on the surface g.
        /// </summary>
        /// <param name="g">Drawing surface.</param>
        ///<param name="appMode">Determines if transitions should be drawn in different colors if they are ready to fire depending on the application mode.</param>
        public void Draw(GraphicsAdapter g, AppMode appMode)
        {
            List<TransitionNode> enabledTransitions = new List<TransitionNode>();
            if (appMode == AppMode.TokenGameSimulationMode)
            {
                try
                {
                    // Enabledness is always evaluated on the root and without moving the clock, so
                    // drawing never advances logic time. A PetriNetException leaves nothing
                    // highlighted and drawing goes on.
                    enabledTransitions = GetRootNet().GetEnabledTransitions(false);
                }
                catch (PetriNetException)
                {
                }
            }

            // Zuerst alle kanten zeichnen
            foreach (Element element in elements)
            {
                if (element is Edge)
                {
                    element.Draw(g, appMode, enabledTransitions);
                }
            }
            // dann die anderen elemente zeichnen, damit die kanten unter diesen bleiben
            foreach (Element element in elements)
            {
                if (element is Node)
                {
                    element.Draw(g, appMode, enabledTransitions);
                }
            }
        }

        /// <summary>
        /// Adds a place object to the petri net.
        /// </summary>
        /// <param name="Coordinates">The coordiantes of the new node.</param>
        /// <returns>The added place.</returns>
        public Place AddPlace(Point Coordinates)
        {
            Place place = new Place(this);
            place.Coordinate = Coordinates;
            // The name is unique across the whole hierarchy, not just this net. If Place1 and
            // Place3 exist, this gives Place2.
            place.Name = GetNextName("Place");
            elements.Add(place);
            return place;
        }

        /// <summary>
        /// Adds a coloured place object to the petri net
        /// </summary>
        /// <param name="Coordinates">Coordinates</param>
        /// <returns>The created coloured place</returns>
        public ColouredPlace AddColouredPlace(Point Coordinates)
        {
            ColouredPlace place = new ColouredPlace(this);
            place.Coordinate = Coordinates;
            place.Name = GetNextName("CPlace");
            elements.Add(place);
            return place;
        }

        /// <summary>
        /// Adds a coloured place object to the petri net
        /// </summary>
        /// <param name="place">The coloured place</param>
        public void AddColouredPlace(ColouredPlace place)
        {
            elements.Add(place);
        }

        /// <summary>
        /// Adds a place object.
        /// </summary>
        public void AddPlace(Place place)
        {
            elements.Add(place);
        }

        /// <summary>
        /// Creates a reference place in the net of a specified coarse transition
        /// </summary>
        /// <param name="parentPlace">The place in the parent net the created one should refer to</param>
        /// <param name="coarseTransition">The coarse transition in parent net that contains the subnet where the new reference place should be created</param>
        /// <param name="direction">The direction of the reference edge (from parent to subnet or from subnet to parent)</param>
        /// <param name="edgePoints">Points of the edge between reference place in subnet and coarse transition in parent net  </param>
        /// <returns>True if everything is ok and false otherwise</returns>
        public bool CreateReferencePlaceInSubnet(Place parentPlace, CoarseTransition coarseTransition,
          VisualEdge.VisualEdgeDirection direction, List<Point> edgePoints
          
          )
        {

            ReferencePlace createdPlaceInSubnet;
            VisualEdge createdVisualEdge;
            return CreateReferencePlaceInSubnet(parentPlace, coarseTransition, direction, edgePoints, out createdPlaceInSubnet,out createdVisualEdge);
        }

        public bool CreateReferencePlaceInSubnet(Place parentPlace, CoarseTransition coarseTransition,
            VisualEdge.VisualEdgeDirection direction, List<Point> edgePoints, 
            out ReferencePlace subnetplace, out VisualEdge e
            )
        {
            #region Checking input for errors
            if (!Elements.Contains(parentPlace) || !Elements.Contains(coarseTransition))
            {
                // Both the place and the coarse transition must lie directly in this net. Elements
                // from subnets are rejected with an exception instead of a false return.
                throw new PNInvalidArgumentException((int)PNBaseErrorCode.PNPointerOutOfRange,
                  "The net doesn't contain the given place or coarse transition.");
            }
            #endregion
            Place tmpPlace = parentPlace;
            // The reference chain is followed to the original place, so the new reference always
            // points at a non-reference place, even when the caller passed a reference place.
            while (parentPlace is ReferencePlace)
            {
                parentPlace = (Place)(parentPlace as ReferencePlace).ReferenceParent;
            }
            //first create reference place in subnet of coarse transition
            subnetplace = new ReferencePlace(coarseTransition.AttachedNet, parentPlace);
            subnetplace.CopyAttributesFromOtherPlace(parentPlace);
            subnetplace.Coordinate = parentPlace.Coordinate;
            subnetplace.FillColor = VisualizeSettings.CoarsePlaceFillColor;
            subnetplace.NameVisible = false;
            coarseTransition.AttachedNet.AddPlace(subnetplace);
            parentPlace.AddChildReference(subnetplace);

            #region Create edge for the new place

           // The visual edge belongs to this net and links the place that was passed in, which may
           // be a reference place, to the coarse transition. The edge is not tied to the original
           // place found above.
           e = new VisualEdge(this, subnetplace)
            {
                PlaceEnd = tmpPlace,
                CoarseTransitionEnd = coarseTransition
            };

            // The direction argument is not used. The edge always starts with an unknown
            // direction.
            e.Direction= VisualEdge.VisualEdgeDirection.dirUnknown;

            if (edgePoints != null)
            {
                foreach (Point p in edgePoints)
                {
                    e.Points.Add(p);
                }
            }
            AddEdge(e);
            subnetplace.VisualEdge = e;
            #endregion

            // Failures surface as exceptions, so the method returns true whenever it returns at
            // all.
            return true;
        }

        /// <summary>
        /// Gets a new name for an element (e.g. Place1, Place2, ...).
        /// </summary>
        private string GetNextName(string NameBase)
        {
            PetriNet rootNet = this;
            while (rootNet.Parent != null)
            {
                rootNet = rootNet.Parent;
            }
            List<string> Names = new List<string>();
            List<string> Ids = new List<string>();
            GetElementNamesAndIds(rootNet, Names, Ids);
            int Suffix = 1;
            // The search for a free suffix runs over the names of all elements in the root and
            // every subnet. Element ids are ignored.
            while (Names.Contains(NameBase + Suffix.ToString()))
            {
                Suffix++;
            }
            return NameBase + Suffix.ToString();
        }

        /// <summary>
        /// Gets a new name for an subnet (e.g. Net1, Net2, ...).
        /// </summary>
        private string GetNextNetName(string NameBase)
        {
            PetriNet rootNet = this;
            while (rootNet.Parent != null)
            {
                rootNet = rootNet.Parent;
            }
            List<string> Names = new List<string>();
            List<string> Ids = new List<string>();
            GetNetNamesAndIds(rootNet, Names, Ids);
            int Suffix = 1;
            while (Names.Contains(NameBase + Suffix.ToString()))
            {
                Suffix++;
            }
            return NameBase + Suffix.ToString();
        }

        /// <summary>
        /// Gets a new id for an subnet (e.g. n1, n2, ...).
        /// </summary>
        private string GetNextNetId(string NameBase)
        {
            PetriNet rootNet = this;
            while (rootNet.Parent != null)
            {
                rootNet = rootNet.Parent;
            }
            List<string> Names = new List<string>();
            List<string> Ids = new List<string>();
            GetNetNamesAndIds(rootNet, Names, Ids);
            int Suffix = 1;
            // Only the ids of nets are checked here, never the ids of elements.
            while (Ids.Contains(NameBase + Suffix.ToString()))
            {
                Suffix++;
            }
            return NameBase + Suffix.ToString();
        }

        /// <summary>
        /// Adds a transition object to the petri net.
        /// </summary>
        /// <param name="Coordinates">The coordiantes of the new node.</param>
        /// <param name="orientation">The painted orientation of the transition</param>
        /// <returns>The added transition.</returns>
        public Transition AddTransition(Point Coordinates, TransitionOrientation orientation)
        {
            Transition transition = new Transition(this);
            transition.Coordinate = Coordinates;
            transition.Orientation = orientation;
            transition.Name = GetNextName("Transition");
            elements.Add(transition);
            return transition;
        }

        /// <summary>
        /// Adds a transition object to the petri net.
        /// </summary>
        /// <param name="transition">The transition</param>
        public void AddTransition(Transition transition)
        {
            elements.Add(transition);
        }

        /// <summary>
        /// Adds a coloured transition to the petri net
        /// </summary>
        /// <param name="transition">The coloured transition</param>
        public void AddColouredTransition(ColouredTransition transition)
        {
            elements.Add(transition);
        }

        /// <summary>
        /// Adds a coloured transition object to the petri net.
        /// </summary>
        /// <param name="Coordinates">The coordiantes of the new node.</param>
        /// <param name="orientation">The painted orientation of the transition</param>
        /// <returns>The added transition.</returns>
        public ColouredTransition AddColouredTransition(Point Coordinates, TransitionOrientation orientation)
        {
            ColouredTransition transition = new ColouredTransition(this);
            transition.Coordinate = Coordinates;
            transition.Orientation = orientation;
            transition.Name = GetNextName("CTransition");
            elements.Add(transition);
            return transition;
        }

        /// <summary>
        /// Creates a new edge between 2 given nodes in the net.
        /// </summary>
        /// <param name="Source">Source node.</param>
        /// <param name="Target">Target node.</param>
        /// <param name="Points">Points for the edge.</param>
        /// <returns>The new edge.</returns>
        public Edge AddEdge(Node Source, Node Target, List<Point> Points)
        {
            return AddEdge(false, Source, Target, Points);
        }
        /// <summary>
        /// Creates a new coloured edge between 2 given nodes in the net.
        /// </summary>
        /// <param name="Source">Source node.</param>
        /// <param name="Target">Target node.</param>
        /// <param name="Points">Points for the edge.</param>
        /// <returns>The new edge.</returns>
        public Edge AddColouredEdge(Node Source, Node Target, List<Point> Points)
        {
            return AddEdge(true, Source, Target, Points);
        }

        private Edge AddEdge(bool coloured, Node Source, Node Target, List<Point> Points)
        {
            Edge edge = null;
            if (!coloured)
            {
                edge = new Edge(this);
            }
            else
            {
                edge = new ColouredEdge(this);
            }
            edge.Source = Source;
            edge.Target = Target;
            if (Points != null)
            {
                foreach (Point p in Points)
                {
                    edge.Points.Add(p);
                }
            }

            elements.Add(edge);
            return edge;
        }

        private void GetNetNamesAndIds(PetriNet RootNet, List<string> Names, List<string> Ids)
        {
            Names.Add(RootNet.Name);
            Ids.Add(RootNet.Id);
            foreach (PetriNet subnet in RootNet.Subnets)
            {
                GetNetNamesAndIds(subnet, Names, Ids);
            }
        }

        /// <summary>
        /// Adds a subnet to this petri net.
        /// </summary>
        public PetriNet AddSubnet()
        {
            PetriNet rootNet = GetRootNet();

            #region Create name
            List<string> Names = new List<string>();
            List<string> Ids = new List<string>();
            GetNetNamesAndIds(rootNet, Names, Ids);
            int Suffix = 1;
            // The name and id suffixes are searched separately, and the larger one is used for
            // both. If "Net1" is free but "n1" is taken while "n2" is free, the result is
            // "Net2"/"n2", keeping the name and id numbers aligned.
            while (Names.Contains("Net" + Suffix.ToString()))
            {
                Suffix++;
            }
            int idSuf = Suffix;
            while (Ids.Contains("n" + idSuf.ToString()))
            {
                idSuf++;
            }
            // When idSuf is larger, "Net"+idSuf is not checked against Names again, so the name
            // can collide with an existing net name.
            int uniqueSuffix = Math.Max(Suffix, idSuf);

            return AddSubnet("Net" + uniqueSuffix.ToString(), "n" + uniqueSuffix.ToString());
            #endregion
        }

        /// <summary>
        /// Adds a subnet to this petri net.
        /// </summary>
        /// <param name="name">Name of the new net.</param>
        /// <param name="id">Id of the new net.</param>
        /// <returns>The added petri net.</returns>
        public PetriNet AddSubnet(string name, string id)
        {
            PetriNet net = new PetriNet();
            net.Name = name;
            net.Id = id;
            // The parent is set after the constructor has created root-level collections, so this
            // assignment clears the new net's own state reward and sensitivity parameter fields.
            net.Parent = this;
            Subnets.Add(net);
            return net;
        }

        /// <summary>
        /// Adds a coarse transition to the net.
        /// </summary>
        /// <param name="coord">Coordinates of the coarse transition.</param>
        /// <param name="net">Subnet that is assigned to this coarse transition.</param>
        /// <returns>The added coarse transition.</returns>
        public CoarseTransition AddCoarseTransition(Point coord, PetriNet net)
        {
            // The coarse transition gets no generated name or id here. It only records the subnet
            // that was passed in.
            CoarseTransition coarseTransition = new CoarseTransition(this, net);
            coarseTransition.Coordinate = coord;
            elements.Add(coarseTransition);
            return coarseTransition;
        }


        private string GetNextId(string IdBase)
        {
            PetriNet rootNet = this;
            while (rootNet.Parent != null)
            {
                rootNet = rootNet.Parent;
            }
            List<string> Names = new List<string>();
            List<string> Ids = new List<string>();
            GetElementNamesAndIds(rootNet, Names, Ids);
            int Suffix = 1;
            while (Ids.Contains(IdBase + Suffix.ToString()))
            {
                Suffix++;
            }
            return IdBase + Suffix.ToString();
        }

        /// <summary>
        /// Adds an existing edge to this petri net. Does not check if the source and target nodes exist.
        /// </summary>
        /// <param name="edge">Edge to add.</param>
        public void AddEdge(Edge edge)
        {
            // The edge is added without any check on its id, its name or its endpoints.
            elements.Add(edge);
        }

        /// <summary>
        /// Determines the element located at the given coordinates.
        /// </summary>
        /// <param name="Coordinates">Coordinates that determine the location.</param>
        /// <returns>The element at the given coordinates or null if there is no element at that location.</returns>
        public Element GetElement(Point Coordinates)
        {
            foreach (Element element in elements)
            {
                // The first match in element order wins. Edges and nodes are checked in insertion
                // order, not in drawing order.
                if (element.InSelectionArea(Coordinates))
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines the element located at the given coordinates (area in image).
        /// </summary>
        /// <param name="Coordinates">Coordinates that determine the location.</param>
        /// <returns>The element at the given coordinates or null if there is no element at that location.</returns>
        public Element GetElementArea(Point Coordinates)
        {
            foreach (Element element in elements)
            {
                if (element.InDrawingArea(Coordinates))
                {
                    return element;
                }
            }
            return null;
        }


        private bool ElementIdExist(string id)
        {
            PetriNet rootNet = this;
            while (rootNet.Parent != null)
            {
                rootNet = rootNet.Parent;
            }
            List<string> Names = new List<string>();
            List<string> Ids = new List<string>();
            GetElementNamesAndIds(rootNet, Names, Ids);

            return Ids.Contains(id);
        }

        private bool ElementNameExist(string name)
        {
            PetriNet rootNet = this;
            while (rootNet.Parent != null)
            {
                rootNet = rootNet.Parent;
            }
            List<string> Names = new List<string>();
            List<string> Ids = new List<string>();
            GetElementNamesAndIds(rootNet, Names, Ids);

            return Names.Contains(name);
        }

        private void GetElementNamesAndIds(PetriNet RootNet, List<string> Names, List<string> Ids)
        {
            foreach (Element element in RootNet.Elements)
            {
                if (element is Node)
                {
                    // Only nodes have names, so the Names list contains no edges, while Ids covers
                    // every element.
                    Names.Add((element as Node).Name);
                }
                Ids.Add(element.Id);
            }
            foreach (PetriNet pnet in RootNet.Subnets)
            {
                GetElementNamesAndIds(pnet, Names, Ids);
            }
        }

        /// <summary>
        /// Adds element while making sure that the id and the name are unique. 
        /// </summary>
        /// <param name="ElementToAdd">Element to add.</param>
        public void SafeAdd(Element ElementToAdd)
        {
            // A coarse transition always gets a fresh net name, even when its own name is already
            // unique. Its id is not checked.
            if (ElementToAdd is CoarseTransition)
            {
                (ElementToAdd as CoarseTransition).Name = GetNextNetName("Net");
            }
            else if (ElementToAdd is Node && !(ElementToAdd as Node).HasReference())
            {
                if (ElementIdExist(ElementToAdd.Id))
                {
                    // The id is checked against the whole hierarchy, and a new one is taken only
                    // on a collision. Names are not made unique for plain nodes.
                    ElementToAdd.GetNewID();
                }
            }
            elements.Add(ElementToAdd);
        }

        /// <summary>
        /// Gets the first node that has the given id. This can be placed in this net or any of its subnets.
        /// </summary>
        /// <param name="id">Id of the node.</param>
        /// <param name="node">Output: The node.</param>
        /// <returns>True if a node with the given id could be found.</returns>
        public bool GetNodeById(string id, out Node node)
        {
            bool foundNode = false;
            node = null;
            // This net's own elements are searched first, but a match in any subnet overrides that
            // result. With duplicate ids, the subnet's node is returned.
            foreach (Element element in elements)
            {
                if (element is Node)
                {
                    Node n = element as Node;
                    if (n.Id == id)
                    {
                        node = n;
                        foundNode = true;
                        break;
                    }
                }
            }

            Node subNode;
            foreach (PetriNet subnet in subnets)
            {
                bool nodeFound = subnet.GetNodeById(id, out subNode);
                if (nodeFound)
                {
                    node = subNode;
                    return true;
                }
            }

            return foundNode;
        }

        /// <summary>
        /// Resets the whole net and all subnets.
        /// </summary>
        public void ResetNet()
        {
            ResetNet(true);
        }

        /// <summary>
        /// Resets the petri net and all subnets.
        /// </summary>
        /// <param name="upDirection">If true the method calls itsself for the root net and the reset starts there. If false the method sets the tokens.</param>
        private void ResetNet(bool upDirection)
        {
            //go up to the root net
            if (upDirection)
            {
                // A reset always starts at the root, so calling it on a subnet still resets the
                // whole hierarchy and the shared clock.
                GetRootNet().ResetNet(false);
            }
            //reset from root net
            else
            {
                // Logic time is cleared first, then each element is reset, then subnets are reset
                // recursively. The root and each subnet reset the time again, which is harmless
                // because it always goes up to the root.
                ResetLogicTime();
                foreach (Element element in elements)
                {
                    element.Reset();
                }
                foreach (PetriNet net in Subnets)
                {
                    net.ResetNet(false);
                }
            }
        }


        ///<summary>
        ///Recursively called up to root net. Resets the logic time of the root net.
        ///</summary>
        public void ResetLogicTime()
        {
            // Only the root holds the clock, so the reset always walks up to the root.
            if (parent == null)
            {
                logicTime = 0;
            }
            else
            {
                parent.ResetLogicTime();
            }
        }

        #endregion

        public override string ToString()
        {
            return name;
        }


        /// <summary>
        /// Returns all nodes with the given type from the net, which have no reference (member RootNode in node class)
        /// </summary>
        /// <param name="place">Determines whether just places or just transitions are returned</param>
        /// <returns>The list of nodes which are true reference nodes</returns>
        public List<Node> GetNonReferencedNodes(bool place)
        {
            List<Node> nodes = new List<Node>();
            foreach (Element element in elements)
            {
                // && binds tighter than ||, so this reads as (Place and place) or (Transition and
                // not place). Coarse and coloured transitions that do not derive from Transition
                // are never returned.
                if (element is Place && place == true
                     || element is Transition && !place
                    )
                {
                    if (!((element as Node).HasReference()))
                    {
                        nodes.Add(element as Node);
                    }
                }
            }
            return nodes;
        }


        /// <summary>
        /// Searches the coarse transition whose subnet is the given net
        /// </summary>
        /// <param name="pnet">The subnet of the coarse transition</param>
        /// <returns>The coarse transition</returns>
        public CoarseTransition FindCoarseTransition(PetriNet pnet)
        {
            foreach (Element element in elements)
            {
                if (element is CoarseTransition && (element as CoarseTransition).AttachedNet == pnet)
                {
                    return element as CoarseTransition;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the highest net in the hierarchy
        /// </summary>
        public PetriNet GetRootNet()
        {
            PetriNet rootNet = this;
            while (rootNet.Parent != null)
            {
                rootNet = rootNet.Parent;
            }
            return rootNet;
        }

        /// <summary>
        /// Gets all edges without visual edges
        /// </summary>
        public List<Edge> GetNonVisualEdges()
        {
            List<Edge> edgeList = new List<Edge>();
            foreach (Element element in Elements)
            {
                Edge edge = element as Edge;
                // Edges of weight 0 or less are left out, so zero-weight edges count as visual.
                if(edge!=null && edge.Weight > 0)
                    edgeList.Add(edge);

            }
            foreach (PetriNet subnet in Subnets)
            {
                edgeList.AddRange(subnet.GetNonVisualEdges());
            }
            return edgeList;
        }

        /// <summary>
        /// Gets all transitions of the net
        /// </summary>
        public List<Transition> GetTransitions()
        {
            List<Transition> transitions = new List<Transition>();
            foreach (Element element in Elements)
            {
                if (element is Transition)
                {
                    transitions.Add(element as Transition);
                }
            }
            foreach (PetriNet subnet in Subnets)
            {
                transitions.AddRange(subnet.GetTransitions());
            }
            return transitions;
        }

        /// <summary>
        /// Gets all coloured transtions of the net
        /// </summary>
        public List<ColouredTransition> GetColouredTransitions()
        {
            List<ColouredTransition> transitions = new List<ColouredTransition>();
            foreach (Element element in Elements)
            {
                if (element is ColouredTransition)
                {
                    transitions.Add(element as ColouredTransition);
                }
            }
            foreach (PetriNet subnet in Subnets)
            {
                transitions.AddRange(subnet.GetColouredTransitions());
            }
            return transitions;
        }

        /// <summary>
        /// Gets all places of the net
        /// </summary>
        public List<Place> GetPlaces()
        {
            List<Place> places = new List<Place>();
            foreach (Element element in Elements)
            {
                if (element is Place)
                {
                    places.Add(element as Place);
                }
            }
            foreach (PetriNet subnet in Subnets)
            {
                places.AddRange(subnet.GetPlaces());
            }
            return places;
        }

        /// <summary>
        /// Gets all coloured places of the net
        /// </summary>
        public List<ColouredPlace> GetColouredPlaces()
        {
            List<ColouredPlace> places = new List<ColouredPlace>();
            foreach (Element element in Elements)
            {
                if (element is ColouredPlace)
                {
                    places.Add(element as ColouredPlace);
                }
            }
            foreach (PetriNet subnet in Subnets)
            {
                places.AddRange(subnet.GetColouredPlaces());
            }
            return places;
        }

        /// <summary>
        /// Gets all places without reference places
        /// </summary>
        public List<Place> GetNonVisualPlaces()
        {
            List<Place> placeList = new List<Place>();
            foreach (Element element in Elements)
            {
                Place p = element as Place;
                // Places that refer to a parent place are left out, so each place is counted once
                // across the hierarchy.
                if (p != null && !p.HasParentReference())
                {
                    placeList.Add(element as Place);
                }
            }
            foreach (PetriNet subnet in Subnets)
            {
                placeList.AddRange(subnet.GetNonVisualPlaces());
            }
            return placeList;
        }


        /// <summary>
        /// Gets the net type (memberwise and/or relation of attributes between the nets)
        /// </summary>
        public NetType GetNetType()
        {
            NetType netType = new NetType(this);
            return netType;
        }

        #region PNML

        public void WritePNML(XmlWriter writer)
        {
            // Only the root writes configuration and declarations. Subnets write a page with their
            // coarse transition, their elements and their nested subnets.
            if (Parent == null)
            {
                // The tool-specific block is written only when at least one setting is present, so
                // a net without rewards, sensitivity or failure data produces no empty block.
                if ((stateRewardConfigurationCollection != null && stateRewardConfigurationCollection.Count > 0) ||
                    (eventRewardConfigurationCollection != null && eventRewardConfigurationCollection.Count > 0) ||
                    (sensitivityNetParameterCollection != null && sensitivityNetParameterCollection.Count > 0) ||
                    (sensitivityConfigurationCollection != null && sensitivityConfigurationCollection.Count > 0) ||
                    (complexRewardConfigurationCollection != null && complexRewardConfigurationCollection.Count > 0) ||
                    (mtffFailureConfigurationCollection != null && mtffFailureConfigurationCollection.Count > 0) ||
                    currentSensitivityConfiguration != null
                    )
                {
                    XmlHelper.WriteToolspecificStart(writer);

                    if (stateRewardConfigurationCollection != null && stateRewardConfigurationCollection.Count > 0)
                    {
                        InsertXmlFromObject(writer, stateRewardConfigurationCollection, "reward-configs");
                    }
                    if (eventRewardConfigurationCollection != null && eventRewardConfigurationCollection.Count > 0)
                    {
                        InsertXmlFromObject(writer, eventRewardConfigurationCollection, "event-reward-configs");
                    }
                    if (complexRewardConfigurationCollection != null && complexRewardConfigurationCollection.Count > 0)
                    {
                        InsertXmlFromObject(writer, complexRewardConfigurationCollection, "complex-reward-configs");
                    }
                    if (mtffFailureConfigurationCollection != null && mtffFailureConfigurationCollection.Count > 0)
                    {
                        InsertXmlFromObject(writer, mtffFailureConfigurationCollection, "mtff-failure-configs");
                    }
                    if (sensitivityNetParameterCollection != null && sensitivityNetParameterCollection.Count > 0)
                    {
                        InsertXmlFromObject(writer, sensitivityNetParameterCollection, "sensitivity-parameters");
                    }
                    if (sensitivityConfigurationCollection != null && sensitivityConfigurationCollection.Count > 0)
                    {
                        InsertXmlFromObject(writer, SensitivityConfigurationCollection, "sensitivity-configs");
                    }
                    if (currentSensitivityConfiguration != null)
                    {
                        // The current configuration is stored by name only, so loading it back
                        // needs a configuration with that name in the saved collection.
                        writer.WriteElementString("current-sensitivity-config", currentSensitivityConfiguration.Name);
                    }
                    XmlHelper.WriteToolspecificEnd(writer);
                }
                // The ColouredNetData getter never returns null on the root, so the declaration
                // block is always written, even if it is empty.
                if (ColouredNetData != null)
                {
                    writer.WriteStartElement("declaration");
                    writer.WriteStartElement("structure");
                    writer.WriteStartElement("declarations");
                    foreach (ColouredSingleTokenType tokenType in ColouredNetData.SingleTokenTypes)
                    {
                        tokenType.WritePNML(writer);
                    }
                    foreach (ColouredDescartesTokenType tokenType in ColouredNetData.ComplexTokenTypes)
                    {
                        tokenType.WritePNML(writer);
                    }
                    foreach (Variable var in ColouredNetData.Variables)
                    {
                        var.WritePNML(writer);
                    }

                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
            else
            {
                writer.WriteStartElement("page");
                writer.WriteAttributeString("id", Id);
                XmlHelper.WriteToolspecificStart(writer);
                // A subnet's page must have a coarse transition in its parent that points to it.
                // Otherwise ownCT is null and the write throws.
                CoarseTransition ownCT = Parent.FindCoarseTransition(this);
                ownCT.WritePNML(writer);
                XmlHelper.WriteToolspecificEnd(writer);

                foreach (Element e in Elements)
                {
                    e.WritePNML(writer);
                }
                foreach (PetriNet pn in Subnets)
                {
                    pn.WritePNML(writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The collection is serialized into a separate string first, so the XML declaration can be
        /// left out. The resulting nodes are then copied into the main writer under the given
        /// wrapper tag.
        /// </summary>
        private void InsertXmlFromObject(XmlWriter writer, object collection, string tag)
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter xmlWriter = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                XmlSerializer serializer = new XmlSerializer(collection.GetType());
                serializer.Serialize(xmlWriter, collection);
            }
            using (System.IO.StringReader s = new System.IO.StringReader(builder.ToString()))
            {
                using (XmlReader reader = XmlReader.Create(s))
                {

                    writer.WriteStartElement(tag);
                    writer.WriteNode(reader, false);
                    writer.WriteEndElement();
                }
            }
        }
        #endregion
    }
}

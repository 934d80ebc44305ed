using System;
using PetriNetBase;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// PresenceConstraint holds a value and a place
    /// and is satisfied when the token of the value is present in the place.
    /// </summary>
    [Serializable]
    public class PresenceConstraint : Constraint
    {
        MultiValue value;
        ColouredPlace place;

        /// <summary>
        /// Evaluates this instance.
        /// </summary>
        /// <returns></returns>
        public override Constraint.ConstraintSatisfaction Eval ()
        {
            // A constant satisfaction fixed on the base Constraint takes priority over the place's
            // current tokens.
            if (constantSatisfactionSet)
            {
                return constantSatisfaction;
            }
            // The result depends on the place's current marking, so it can change between
            // evaluations.
            return BoolToSatisfaction (place.Tokens.HasElement (value.Token));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PresenceConstraint"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="place">The place.</param>
        public PresenceConstraint (MultiValue value, ColouredPlace place)
        {
            this.value = value;
            this.place = place;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public MultiValue Value
        {
            get
            {
                return value;
            }
        }

        /// <summary>
        /// Gets the place.
        /// </summary>
        /// <value>
        /// The place.
        /// </value>
        public ColouredPlace Place
        {
            get
            {
                return place;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override Constraint Clone ()
        {
            // The clone shares the same value and place objects.
            return new PresenceConstraint (value, place);
        }

        /// <summary>
        /// Accepts the specified visitor. See Visitor design pattern.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void Accept (IConstraintVisitor visitor)
        {
            visitor.Visit (this);
        }
    }
}

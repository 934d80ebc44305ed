namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// Visitor over a guard's constraint tree (see Constraint.Accept).
    /// </summary>
    public interface IConstraintVisitor
    {
        void Visit(TrueConstraint constraint);
        void Visit(PresenceConstraint constraint);
        void Visit(RelationConstraint constraint);
        void Visit(NegationConstraint constraint);
        void Visit(ANDConstraint constraint);
        void Visit(ORConstraint constraint);
    }

    /// <summary>
    /// A visitor that does nothing; subclasses override the nodes they care about.
    /// </summary>
    public abstract class EmptyConstraintVisitor : IConstraintVisitor
    {
        public virtual void Visit(TrueConstraint constraint) { }
        public virtual void Visit(PresenceConstraint constraint) { }
        public virtual void Visit(RelationConstraint constraint) { }
        public virtual void Visit(NegationConstraint constraint) { }
        public virtual void Visit(ANDConstraint constraint) { }
        public virtual void Visit(ORConstraint constraint) { }
    }
}

using System;

namespace PetriNetBase.Mtff
{
    /// <summary>
    /// A fault mode: the states satisfying the CTL expression are failed states. The Guid only ties
    /// the fault to its row in the editor; equality is over the expression.
    /// </summary>
    [Serializable]
    public class MtffFault
    {
        public MtffFault()
        {
            Guid = Guid.NewGuid();
        }

        public Guid Guid { get; set; }

        public string CtlExpression { get; set; }

        protected bool Equals(MtffFault other)
        {
            return string.Equals(CtlExpression, other.CtlExpression);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MtffFault)obj);
        }

        public override int GetHashCode()
        {
            return CtlExpression != null ? CtlExpression.GetHashCode() : 0;
        }
    }
}

namespace LtlChecker.Expressions
{
    /// <summary>
    /// Past-time operator "once", the past mirror of Future; it is rewritten through Since.
    /// </summary>
    public class Once : UnaryOperator
    {
        public Once(Node argument) : base(argument)
        { }

        public override int Precedence
        {
            get { return 7; }
        }

        public override bool IsInNegationNormalForm
        {
            get { return false; }
        }

        /// <summary>
        /// O a becomes True S a, and that Since is normalized in turn, so the result is never a
        /// Once node.
        /// </summary>
        public override Node ToNegationNormalForm()
        {
            return new Since(new True(), Argument).ToNegationNormalForm();
        }

        public override string Symbol
        {
            get { return "O"; }
        }

        public override bool IsFuture
        {
            get { return false; }
        }

        public override bool IsPureFuture
        {
            get { return false; }
        }

        /// <summary>
        /// Purely past exactly when the argument is.
        /// </summary>
        public override bool IsPurePast
        {
            get { return Argument.IsPurePast; }
        }

        public override bool IsBasic
        {
            get { return false; }
        }
    }
}

/*
 * The base of operator nodes, adding the Symbol text that is used when printing them.
 */
namespace LtlChecker.Expressions
{
    public abstract class Operator : Node
    {
        public abstract string Symbol { get; }
    }
}

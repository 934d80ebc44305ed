#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// A state of the firing-order search: the marking reached and the firings still to do. Equal
    /// by value, so subtree omission can keep visited states in a hash set.
    /// </summary>
    class MarkingRemainderPair
    {
        public Vector Marking { get; private set; }
        public Vector Remainder { get; private set; }

        public MarkingRemainderPair(Vector marking, Vector remainder)
        {
            Marking = marking;
            Remainder = remainder;
        }

        public override bool Equals(object obj)
        {
            MarkingRemainderPair other = obj as MarkingRemainderPair;
            return other != null && Marking.Equals(other.Marking) && Remainder.Equals(other.Remainder);
        }

        public override int GetHashCode()
        {
            return Marking.GetHashCode() * 397 ^ Remainder.GetHashCode();
        }
    }
}

/*
 * Pools sealed mutable two-item tuples, one pool for each closed generic type. GetInstance reuses
 * a popped instance by overwriting both items, or builds a new one when the pool is empty. Dispose
 * resets both items to their defaults and pushes the object back onto the static stack. Equals and
 * GetHashCode use the current items, so an instance stored as a dictionary key must not be changed
 * or disposed while it is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Common
{
    //Same as Tuple, but it's disposable
    public sealed class DisposableTuple<T,U> : IDisposable
    {
        private DisposableTuple()
        { }

        public T Item1 { get; set; }
        public U Item2 { get; set; }



        static DisposableTuple()
        {
            StackMaxSize = 500;
        }

        private static Stack<DisposableTuple<T, U>> oldInsts = new Stack<DisposableTuple<T, U>>();
        public static int StackMaxSize { get; set; }
        public static DisposableTuple<T, U> GetInstance(T item1, U item2)
        {
            if (oldInsts.Count > 0)
            {
                var tmp = oldInsts.Pop();
                tmp.Item1 = item1;
                tmp.Item2 = item2;
                return tmp;
            }
            else
            {
                return new DisposableTuple<T,U>() { Item1 = item1, Item2 = item2 };
            }
        }

        /// <summary>
        /// Pushes only while the count is at most StackMaxSize, so up to 501 are kept by default;
        /// resetting to default drops references to the old items so they can be collected.
        /// </summary>
        private static void PushInstance(DisposableTuple<T,U> instance)
        {
            if (oldInsts.Count <= StackMaxSize)
            {
                instance.Item1 = default(T);
                instance.Item2 = default(U);
                oldInsts.Push(instance);
            }
        }

            

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            PushInstance(this);
        }

        public Tuple<T,U> AsTuple()
        {
            return new Tuple<T, U>(Item1,Item2);
        }

        public override bool Equals(object obj)
        {
            var set2 = (DisposableTuple<T,U>)obj;
            return Item1.Equals(set2.Item1) && Item2.Equals(set2.Item2);
        }

        private static int CombineHashCodes(int h1, int h2)
        {
            return (((h1 << 5) + h1) ^ h2);
        }

        /// <summary>
        /// Both items must be non-null, as their GetHashCode and Equals are called directly; the
        /// value follows CombineHashCodes, h1 * 33 XOR h2.
        /// </summary>
        public override int GetHashCode()
        {
            return CombineHashCodes( Item1.GetHashCode(), Item2.GetHashCode()); 
        }
    }
}

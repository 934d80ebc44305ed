/*
 * Three-item version of the pooled tuple. GetInstance pops and overwrites an instance or allocates
 * a new one. Dispose clears all three items to default and returns the object to its per-type
 * stack, which holds at most StackMaxSize + 1 entries. AsTuple gives an immutable copy for use
 * after the pooled object has been reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Common
{
    //Same as Tuple, but it's disposable
    public sealed class DisposableTuple<T,U,V> : IDisposable
    {
        private DisposableTuple()
        { }

        public T Item1 { get; set; }
        public U Item2 { get; set; }
        public V Item3 { get; set; }

        static DisposableTuple()
        {
            StackMaxSize = 500;
        }

        private static Stack<DisposableTuple<T, U, V>> oldInsts = new Stack<DisposableTuple<T, U, V>>();
        public static int StackMaxSize { get; set; }
        public static DisposableTuple<T, U, V> GetInstance(T item1, U item2, V item3)
        {
            if (oldInsts.Count > 0)
            {
                var tmp = oldInsts.Pop();
                tmp.Item1 = item1;
                tmp.Item2 = item2;
                tmp.Item3 = item3;
                return tmp;
            }
            else
            {
                return new DisposableTuple<T,U, V>() { Item1 = item1, Item2 = item2, Item3 = item3 };
            }
        }

        private static void PushInstance(DisposableTuple<T, U, V> instance)
        {
            if (oldInsts.Count <= StackMaxSize)
            {
                instance.Item1 = default(T);
                instance.Item2 = default(U);
                instance.Item3 = default(V);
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

        public Tuple<T,U,V> AsTuple()
        {
            return new Tuple<T, U, V>(Item1, Item2, Item3);
        }

        /// <summary>
        /// obj must be a DisposableTuple with the same type arguments, otherwise the cast throws
        /// InvalidCastException; items are compared in order and the first mismatch ends the check.
        /// </summary>
        public override bool Equals(object obj)
        {
            var set2 = (DisposableTuple<T,U,V>)obj;
            return Item1.Equals(set2.Item1) && Item2.Equals(set2.Item2) && Item3.Equals(set2.Item3);
        }

        private static int CombineHashCodes(int h1, int h2)
        {
            return (((h1 << 5) + h1) ^ h2);
        }

        /// <summary>
        /// Hashes the last two items first and then folds in Item1; for the ints 1, 2 and 3 the
        /// inner value is 2 * 33 ^ 3 = 65 and the result is 1 * 33 ^ 65 = 96.
        /// </summary>
        public override int GetHashCode()
        {
            return CombineHashCodes( Item1.GetHashCode(),
                CombineHashCodes(Item2.GetHashCode(),Item3.GetHashCode()) );
        }
    }
}

/*
 * Pools mutable pairs of a 64-bit number and a value of type U. GetInstance hands them out and
 * Dispose returns them to a static stack, with one stack for each U. PushInstance clears both
 * items so pooled objects hold no old values. AsTuple copies the current items into an immutable
 * Tuple that stays valid after the instance is reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Common
{
    //Same as Tuple, but it's disposable
    public class DisposableLongTuple<U> : IDisposable
    {
        private DisposableLongTuple()
        { }

        public Int64 Item1 { get; set; }
        public U Item2 { get; set; }

        static DisposableLongTuple()
        {
            StackMaxSize = 500;
        }
        
        /// <summary>
        /// Static fields exist once per closed generic type, so DisposableLongTuple&lt;int&gt; and
        /// DisposableLongTuple&lt;string&gt; keep separate pools, each with its own StackMaxSize.
        /// </summary>
        private static Stack<DisposableLongTuple<U>> oldInsts = new Stack<DisposableLongTuple<U>>();
        public static int StackMaxSize { get; set; }
        public static DisposableLongTuple<U> GetInstance(Int64 item1, U item2)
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
                return new DisposableLongTuple<U>() { Item1 = item1, Item2 = item2 };
            }
        }

        private static void PushInstance(DisposableLongTuple<U> instance)
        {
            if (oldInsts.Count <= StackMaxSize)
            {
                instance.Item1 = 0;
                instance.Item2 = default(U);
                oldInsts.Push(instance);
            }
        }

            

 

        public Tuple<Int64,U> AsTuple()
        {
            return new Tuple<Int64, U>(Item1, Item2);
        }



        private static int CombineHashCodes(int h1, int h2)
        {
            return (((h1 << 5) + h1) ^ h2);
        }

        /// <summary>
        /// Item2 must be non-null here and in Equals, since its methods are called directly. A long
        /// hashes as its low 32 bits XOR its high 32 bits, so Item1 = 5 gives 5 and the result is
        /// 165 ^ h2.
        /// </summary>
        public override int GetHashCode()
        {
            return CombineHashCodes(Item1.GetHashCode(), Item2.GetHashCode()); 
        }

        public override bool Equals(object obj)
        {
            var set2 = (DisposableLongTuple<U>)obj;
            return Item1 == set2.Item1 && Item2.Equals(set2.Item2);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            PushInstance(this);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Common
{
    //Same as IJPair, but it's disposable
    public class DisposableIJPair : IDisposable
    {
        private DisposableIJPair()
        { }

        public int I { get; private set; }
        public int J { get; private set; }

        static DisposableIJPair()
        {
            StackMaxSize = 500;
        }
        
        private static Stack<DisposableIJPair> oldInsts = new Stack<DisposableIJPair>();
        public static int StackMaxSize { get; set; }
        public static DisposableIJPair GetInstance(int i, int j)
        {
            if (oldInsts.Count > 0)
            {
                var tmp = oldInsts.Pop();
                tmp.I = i;
                tmp.J = j;
                return tmp;
            }
            else
            {
                return new DisposableIJPair() { I = i, J = j };
            }
        }

        /// <summary>
        /// Keeps the instance while the pool count is at most StackMaxSize, so up to 501 are held
        /// by default and any beyond that are left to the garbage collector. A disposed pair must
        /// not be used again, since a later GetInstance may hand it out with new values.
        /// </summary>
        private static void PushInstance(DisposableIJPair instance)
        {
            if (oldInsts.Count <= StackMaxSize)
            {
                instance.I = 0;
                instance.J = 0;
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

        public override bool Equals(object obj)
        {
            var set2 = (DisposableIJPair) obj;
            return I.Equals(set2.I) && J.Equals(set2.J);
        }

        /// <summary>
        /// Computes h1 * 33 (shift by 5 plus h1) XOR h2, wrapping on overflow; for I = 2 and J = 3
        /// the hash is 66 ^ 3 = 65.
        /// </summary>
        private static int CombineHashCodes(int h1, int h2)
        {
            return (((h1 << 5) + h1) ^ h2);
        }

        public override int GetHashCode()
        {
            return CombineHashCodes(I, J);
        }

    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// A disposable HashSet specialized to integers.
    /// </summary>
    public class IntSet : HashSet<int>, IDisposable
    {
        /// <summary>
        /// The old instances stack for reuse.
        /// </summary>
        private static Stack<IntSet> intSets = new Stack<IntSet>();
        /// <summary>
        /// Gets or sets the stack max size.
        /// </summary>
        /// <value>The stack max size.</value>
        public static int StackMaxSize { get; set; }

        static IntSet()
        {
            StackMaxSize = 500;
        }

        /// <summary>
        /// Gets a disposable instance from the factory.
        /// </summary>
        /// <returns>The disposable instance from the factory.</returns>
        public static IntSet GetInstance()
        {
            // Always returns an empty set, because instances are cleared before they are pooled.
            if (intSets.Count == 0)
            {
                return new IntSet();
            }

            var ret = intSets.Pop();
            return ret;
        }

        /// <summary>
        /// Pushes the instance to the old instances stack for reuse.
        /// </summary>
        /// <param name="instance">The instance.</param>
        private static void PushInstance(IntSet instance)
        {
            // Past about StackMaxSize pooled sets, disposed ones are left to the garbage
            // collector.
            if (intSets.Count <= StackMaxSize)
            {
                instance.Clear();
                intSets.Push(instance);
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="IntSet"/> class from being created.
        /// </summary>
        private IntSet()
        {
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            PushInstance(this);
        }
    }
}

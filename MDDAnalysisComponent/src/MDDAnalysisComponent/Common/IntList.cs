using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// A disposable List specialized to integers.
    /// </summary>
    public class IntList : List<int>, IDisposable
    {
        /// <summary>
        /// The old instances stack for reuse.
        /// </summary>
        private static Stack<IntList> intLists = new Stack<IntList>();
        /// <summary>
        /// Gets or sets the stack max size.
        /// </summary>
        /// <value>The stack max size.</value>
        public static int StackMaxSize { get; set; }

        static IntList()
        {
            StackMaxSize = 500;
        }

        /// <summary>
        /// Gets a disposable instance from the factory.
        /// </summary>
        /// <returns>The disposable instance from the factory.</returns>
        public static IntList GetInstance()
        {
            // Always returns an empty list; unlike DisposableList, large lists are pooled too.
            if (intLists.Count == 0)
            {
                return new IntList();
            }

            var ret = intLists.Pop();
            return ret;
        }

        /// <summary>
        /// Pushes the instance to the old instances stack for reuse.
        /// </summary>
        /// <param name="instance">The instance.</param>
        private static void PushInstance(IntList instance)
        {
            // Clear keeps capacity, so pooled lists keep their largest backing array.
            if (intLists.Count <= StackMaxSize)
            {
                instance.Clear();
                intLists.Push(instance);
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="IntList"/> class from being created.
        /// </summary>
        private IntList()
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

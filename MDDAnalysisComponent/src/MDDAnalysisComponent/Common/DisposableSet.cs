using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// A disposable HashSet that is reused through a factory method.
    /// </summary>
    public class DisposableSet<T> : HashSet<T>, IDisposable
    {
        /// <summary>
        /// The old instances stack for reuse.
        /// </summary>
        private static Stack<DisposableSet<T>> oldInsts = new Stack<DisposableSet<T>>();
        /// <summary>
        /// Gets or sets the stack max size.
        /// </summary>
        /// <value>The stack max size.</value>
        public static int StackMaxSize { get; set; }

        static DisposableSet()
        {
            StackMaxSize = 500;
        }

        /// <summary>
        /// Gets a disposable instance from the factory.
        /// </summary>
        /// <returns>The disposable instance from the factory.</returns>
        public static DisposableSet<T> GetInstance()
        {
            // A reused set keeps its internal capacity from earlier use but is always empty.
            if (oldInsts.Count == 0)
            {
                return new DisposableSet<T>();
            }

            var ret = oldInsts.Pop();
            return ret;
        }

        /// <summary>
        /// Pushes the instance to the old instances stack for reuse.
        /// </summary>
        /// <param name="instance">The instance.</param>
        private static void PushInstance(DisposableSet<T> instance)
        {
            if (oldInsts.Count <= StackMaxSize)
            {
                // Clear keeps the set's buckets, so pooled sets can stay as large as their biggest
                // earlier content.
                instance.Clear();
                oldInsts.Push(instance);
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="DisposableSet&lt;T&gt;"/> class from being created.
        /// </summary>
        private DisposableSet()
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

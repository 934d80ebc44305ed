using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// A disposable list can be instantiated through a factory method 
    /// and can be disposed. This improves performance because it is 
    /// reused as much as possible.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DisposableList<T> : List<T>, IDisposable
    {
        /// <summary>
        /// The static stack for old instances from where they are reused.
        /// </summary>
        private static Stack<DisposableList<T>> oldInsts = new Stack<DisposableList<T>>();
        /// <summary>
        /// Gets or sets the stack max size.
        /// </summary>
        /// <value>The stack max size.</value>
        public static int StackMaxSize { get; set; }

        static DisposableList()
        {
            StackMaxSize = 500;
        }

        /// <summary>
        /// Gets a disposable list from the factroy.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        /// <returns>The disposable list.</returns>
        public static DisposableList<T> GetInstance(int capacity=4)
        {
            // The capacity argument only applies to a newly created list; a pooled list keeps
            // whatever capacity it had, up to 100.
            if (oldInsts.Count == 0)
            {
                return new DisposableList<T>(capacity);
            }

            var ret = oldInsts.Pop();
            return ret;
        }

        /// <summary>
        /// Pushes the instance to the old instances stack, where it can be reused if possible.
        /// </summary>
        /// <param name="instance">The instance to reuse.</param>
        private static void PushInstance(DisposableList<T> instance)
        {
            // Lists that grew above 100 capacity are dropped instead of pooled, so the pool never
            // holds large backing arrays.
            if (instance.Capacity > 100)
            {
                // lists with big capacity are unnecessarily occupying space in the memory
                return;
            }

            if (oldInsts.Count <= StackMaxSize)
            {
                // Cleared before pooling, so GetInstance always returns an empty list.
                instance.Clear();
                oldInsts.Push(instance);
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="DisposableList&lt;T&gt;"/> class from being created.
        /// </summary>
        private DisposableList()
        {
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="DisposableList&lt;T&gt;"/> class from being created.
        /// </summary>
        /// <param name="size">The initial size.</param>
        private DisposableList(int size): base(size)
        {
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

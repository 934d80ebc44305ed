/*
 * Groups trace entries under a name and text while bounding how many children it keeps. The first
 * capacity/2 children stay for good, later ones go into a queue that drops its oldest entry once
 * full, and Children inserts a "..." marker once anything has been dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MDDAnalysisComponent.Tracer.Entries
{
    public class ContainerEntry : ITracerEntry
    {
        private bool overflowed = false;
        private int capacity = 20;
        private List<ITracerEntry> childrenStart = new List<ITracerEntry>();
        private Queue<ITracerEntry> childrenEnd = new Queue<ITracerEntry>();

        public ContainerEntry(int capacity = 20)
        {
            this.capacity = capacity;
        }

        public ContainerEntry(String name, String text, int capacity = 20)
        {
            this.Name = name;
            this.Text = text;
            this.capacity = capacity;
        }

        public ContainerEntry(String name, String text, ITracerEntry[] children, int capacity = 20)
        {
            this.Name = name;
            this.Text = text;
            this.capacity = capacity;
            foreach (ITracerEntry child in children)
                this.Add(child);
        }

        public virtual String Name { get; set; }
        public virtual String Text { get; set; }
        public virtual String GraphViz { get { return null; } set { } }

        public bool IsOverflowed
        {
            get { return overflowed; }
        }

        /// <summary>
        /// With capacity 20, children 1 to 10 go to childrenStart and the queue then grows to 11.
        /// From the 22nd add on, each add drops the oldest queued child, so 21 are kept. A capacity
        /// of 0 or below never drops anything: every child goes to the queue, and the drop check
        /// needs capacity &gt; 0.
        /// </summary>
        public virtual void Add(ITracerEntry child)
        {
            if (childrenStart.Count < this.capacity / 2)
            {
                childrenStart.Add(child);
                return;
            }

            if (this.capacity > 0 &&  childrenEnd.Count > this.capacity / 2)
            {
                this.overflowed = true;
                childrenEnd.Dequeue();
            }

            childrenEnd.Enqueue(child);
        }

        public virtual IEnumerable<ITracerEntry> Children
        {
            get
            {
                // The marker is a fresh Data built on each read and placed between the kept head
                // and the kept tail.
                if (this.overflowed)
                {
                    return childrenStart.Concat(new ITracerEntry[] { new Data() { Name = "...", Text = "Some data have been dropped here to reduce the size of the trace."} }).Concat(childrenEnd);
                }
                else
                {
                    return childrenStart.Concat(childrenEnd);
                }
            }
        }
    }
}

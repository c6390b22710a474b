using System;
using System.Collections.Generic;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Implements a limited size queue that discards elements in the
    /// order they are placed in
    /// </summary>
    /// <typeparam name="T">Type of elements to contain</typeparam>
    class LimitedElementQueue<T> : Queue<T>
    {
        /// <summary>
        /// Gets or sets the queue size limit
        /// </summary>
        int? maxCapacity { get; set; }
        /// <summary>
        /// Implements an infinite size queue
        /// </summary>
        public LimitedElementQueue()
        {
            maxCapacity = new int?();
        }
        /// <summary>
        /// Implements a limited size queue
        /// </summary>
        /// <param name="capacity">Maximum number of elements</param>
        public LimitedElementQueue(int capacity)
        {
            maxCapacity = new int?(capacity);
        }
        /// <summary>
        /// Add a new element to this queue
        /// </summary>
        /// <param name="newElement">Element</param>
        public new void Add(T newElement)
        {
            // Any exception is swallowed, so Add never throws; the element is then not added.
            try
            {
                // With no capacity the nullable comparison is false, so nothing is dropped. With
                // capacity 3 and 3 items, the oldest is removed first and Count stays at 3.
                if (Count >= maxCapacity)
                    this.Dequeue(); // drop off the first element
                base.Enqueue(newElement);
            }
            catch { }
        }
    }
}

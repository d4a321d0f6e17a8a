/*
 * Holds two SynchronizedQueue instances and exposes them as Active and Inactive according to
 * isUseBlock1. The two properties always return different queues, and Swap reassigns the flag that
 * decides which is which.
 */
using App;

namespace App
{
   public  class DoubleBufferedQueue<T>
    {
        /// <summary>
        /// Starts false, so queue2 is Active until the flag changes.
        /// </summary>
        bool isUseBlock1;
        SynchronizedQueue<T> queue1 = new SynchronizedQueue<T>();
        SynchronizedQueue<T> queue2 = new SynchronizedQueue<T>();

        public SynchronizedQueue<T> Active
        {
            get
            {
                if (isUseBlock1)
                    return queue1;
                else
                    return queue2;
            }
        }

        public SynchronizedQueue<T> Inactive
        {
            get
            {
                if (isUseBlock1)
                    return queue2;
                else
                    return queue1;
            }
        }
        /// <summary>
        /// Swaps the roles of the two blocks.
        /// </summary>
        public void Swap()
        {
            // Locks both queue objects in a fixed order, queue1 then queue2. Each queue's own
            // methods lock its inner list instead, so these locks do not hold off Enqueue or
            // Dequeue. The new flag comes from one of two read values, chosen by the current one.
            lock (queue1)
            {
                lock (queue2)
                {
                    if (isUseBlock1)
                    {
                        isUseBlock1 = EmbeddedReader.ReadInt(12) != 0;
                    }
                    else
                    {
                        isUseBlock1 = EmbeddedReader.ReadInt(16) != 0;
                    }
                }
            }
        }
    }
}

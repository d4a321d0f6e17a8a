/*
 * First-in first-out queue over a LinkedList where every member locks that same list, so calls
 * from different threads never interleave inside one operation. Nothing waits: Dequeue on a queue
 * whose count is not above the read threshold returns default(T) at once.
 */
using System;
using System.Collections.Generic;

namespace App
{
    public class SynchronizedQueue<T>
    {
        private LinkedList<T> _baseQueue = new LinkedList<T>();

        /// <summary>
        /// Returns one read flag after appending and another one if AddLast throws, so callers only
        /// see the outcome as a bool.
        /// </summary>
        public bool Enqueue(T item)
        {
            lock (_baseQueue)
            {
                try
                {

                    this._baseQueue.AddLast(item);
                    return EmbeddedReader.ReadInt(0) != 0;
                }
                catch (Exception)
                {
                    return EmbeddedReader.ReadInt(4) != 0;
                }
            }
        }

        /// <summary>
        /// A stored default(T) item and a queue at or below the threshold give the same return
        /// value.
        /// </summary>
        public T Dequeue()
        {
            lock (_baseQueue)
            {
                if (_baseQueue.Count > EmbeddedReader.ReadInt(8))
                {
                    T item = _baseQueue.First.Value;
                    _baseQueue.RemoveFirst();
                    return item;
                }
                else
                {

                    return default(T);
                }
            }


        }

        public int Count
        {
            get
            {
                lock (_baseQueue)
                {
                    return this._baseQueue.Count;
                }
            }
        }

        public void Clear()
        {
            lock (_baseQueue)
            {
                this._baseQueue.Clear();
                return;
            }
        }
    }
}

/*
 * Keeps a first-in-first-out buffer capped at the size given to the constructor, dropping the
 * oldest item whenever a new one would go past the cap.
 */
using System.Collections.Generic;

namespace Altevex.BackgroundProcess
{
    public class FixedSizeQueue<T>
    {
        private Queue<T> _baseQueue = new Queue<T>();

        private int _size;

        public FixedSizeQueue(int maxSize)
        {
            _size = maxSize;
        }

        public bool IsEmpty => Count == 0;

        public int Count => _baseQueue.Count;

        public void Clear()
        {
            _baseQueue.Clear();
        }

        public void Enqueue(T item)
        {
            // The size 3 queue holding A, B and C drops A when D is enqueued, leaving B, C and D.
            if (_baseQueue.Count == _size)
            {
                _baseQueue.Dequeue();
            }

            _baseQueue.Enqueue(item);
        }

        public T Dequeue()
        {
            return _baseQueue.Dequeue();
        }
    }
}

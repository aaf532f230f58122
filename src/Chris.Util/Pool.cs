namespace Chris.Util
{
    using System.Collections.Generic;

    /// <summary>
    /// An object pool that reuses T objects; callers clear what they get.
    /// </summary>
    public class Pool<T> where T : new()
    {
        private Queue<T> queue = new Queue<T>();

        /// <summary>
        /// Takes an object from the pool, or a new one when the pool is empty.
        /// </summary>
        public T Get()
        {
            lock (queue)
            {
                if (queue.Count > 0)
                {
                    return queue.Dequeue();
                }
                return new T();
            }
        }

        /// <summary>
        /// Puts an object back for reuse.
        /// </summary>
        public void Put(T item)
        {
            lock (queue)
            {
                queue.Enqueue(item);
            }
        }
    }
}

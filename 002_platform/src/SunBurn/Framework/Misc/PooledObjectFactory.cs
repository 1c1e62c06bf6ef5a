using System;
using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Misc
{
    /// <summary>
    /// Base object pooling logic.
    /// </summary>
    public class PooledObjectFactory<T> where T : new()
    {
        private readonly List<T> _LostObjects = new List<T>();
        protected Stack<T> _UnusedObjectPool = new Stack<T>();
        protected int _LostObjectCount;

        /// <summary>
        /// Alloc a new object from the pool.
        /// </summary>
        public virtual T New()
        {
            // Counts objects handed out and not yet freed.
            ++_LostObjectCount;
            T value;
            // For value types, default(T) is already a usable instance, so only reference types
            // are created through Activator.
            if (_UnusedObjectPool.Count < 1)
                value = default(T) != null ? default(T) : Activator.CreateInstance<T>();
            else
                value = _UnusedObjectPool.Pop();
            // Every handed-out object is tracked so that FreeAll can return it to the pool.
            _LostObjects.Add(value);
            return value;
        }

        /// <summary>
        /// Free an object back into the pool.
        /// </summary>
        public virtual void Free(T obj)
        {
            --_LostObjectCount;
            _UnusedObjectPool.Push(obj);
            // Remove searches the list linearly, so each Free costs time in proportion to the
            // number of outstanding objects.
            _LostObjects.Remove(obj);
        }

        /// <summary>
        /// Free all outstanding lost objects.
        /// </summary>
        public virtual void FreeAll()
        {
            foreach (T value in _LostObjects)
            {
                --_LostObjectCount;
                _UnusedObjectPool.Push(value);
            }
            _LostObjects.Clear();
        }

        /// <summary>
        /// Clear all unused objects.
        /// </summary>
        public virtual void Clear()
        {
            FreeAll();
            // Outstanding objects are freed first, so clearing the stack drops them too, and New
            // allocates fresh objects afterwards.
            _UnusedObjectPool.Clear();
        }
    }
}

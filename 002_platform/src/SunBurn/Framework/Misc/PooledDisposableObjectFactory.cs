/*
 * Pools disposable objects. Clear, also reached through Unload, disposes every pooled object and
 * then throws if any objects were still handed out.
 */
using System;
using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Framework.Misc
{
    /// <summary>
    /// Like a PooledObjectFactory, but for disposible objects.
    /// </summary>
    public class PooledDisposableObjectFactory<T> : PooledObjectFactory<T>, IUnloadable where T : IDisposable, new()
    {
        public override void Clear()
        {
            // This is read before FreeAll, which lowers the count once for each outstanding
            // object.
            int lost = _LostObjectCount;
            FreeAll();
            foreach (T value in _UnusedObjectPool)
                value.Dispose();
            _UnusedObjectPool.Clear();
            if(lost > 0)
                throw new Exception("Some tracked pool objects were not disposed.");
        }

        public void Unload()
        {
            Clear();
        }
    }
}

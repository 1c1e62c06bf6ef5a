using System;
using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// Represents memory resources tracked directly by a graphics device.
    /// </summary>
    public abstract class GraphicsResource : IDisposable
    {
        /// <summary>
        /// Holds at most one linked resource per type argument. Lookup uses the exact T given, not
        /// the runtime type of the stored object.
        /// </summary>
        private readonly Dictionary<Type, IDisposable> _LinkedResources = new Dictionary<Type, IDisposable>();

        /// <summary>
        /// Whether this resource has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get; private set;
        }

        /// <summary>
        /// Attempts to find resources derived from the current resource. This is intended for
        /// use by cross-platform components to share device/platform specific data in a type-safe manner.
        /// </summary>
        /// <typeparam name="T">Type of the resource to find.</typeparam>
        /// <returns>True if a resource was found, false otherwise.</returns>
        public bool FindLinkedResource<T>(out T resource) where T : class, IDisposable
        {
            resource = null;
            IDisposable linkedResource;
            // Returns true whenever an entry exists for T, even if the stored value is null.
            if (!_LinkedResources.TryGetValue(typeof(T), out linkedResource))
                return false;
            resource = linkedResource as T;
            return true;
        }

        /// <summary>
        /// Associates the resource <see cref="FindLinkedResource"/>. Supercedes any
        /// former linked resource of the same type. This is intended for
        /// use by cross-platform components to share device/platform specific data in a type-safe manner.
        /// </summary>
        /// <typeparam name="T">Type of the resource to find.</typeparam>
        /// <param name="resource">Linked resource to store.</param>
        public void SetLinkedResource<T>(T resource) where T : class, IDisposable
        {
            IDisposable old;
            Type resourceType = typeof(T);
            // The previous resource for T is disposed before being replaced, including when the
            // same instance is passed again.
            if (_LinkedResources.TryGetValue(resourceType, out old))
                old.Dispose();
            _LinkedResources[resourceType] = resource;
        }

        /// <summary>
        /// Disposes all resources that were found through <see cref="FindLinkedResource"/> and
        /// placed with <see cref="SetLinkedResource"/>.
        /// </summary>
        public virtual void Dispose()
        {
            // Calls after the first do nothing.
            if (IsDisposed)
                return;

            foreach (var pair in _LinkedResources)
                pair.Value.Dispose();
            _LinkedResources.Clear();
            IsDisposed = true;
        }
    }
}

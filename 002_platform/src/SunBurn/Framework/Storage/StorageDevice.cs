using System;

namespace BraveTo.SunBurn.Framework.Storage
{
    #region StorageDevice base class

    /// <summary>
    /// Platform independent access to user storage.
    /// </summary>
    public abstract class StorageDevice : IDisposable
    {
        /// <summary>
        /// Releases whatever the platform's storage device holds.
        /// </summary>
        public abstract void Dispose();


        /// <summary>
        /// Called when the platform's target window changes.
        /// </summary>
        public abstract void SetTargetWindow( object window );
    }

    #endregion
}

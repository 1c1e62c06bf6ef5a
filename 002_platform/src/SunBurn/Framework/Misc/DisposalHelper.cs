using System;

namespace BraveTo.SunBurn.Framework.Misc
{
    #region DisposalHelper

    /// <summary>
    /// Helpers for releasing disposable objects.
    /// </summary>
    public static class DisposalHelper
    {
        /// <summary>
        /// Disposes the object, if any, and clears the reference.
        /// </summary>
        public static void SafeDispose<T>( ref T obj ) where T : class, IDisposable
        {
            if ( obj == null )
                return;

            obj.Dispose();
            obj = null;
        }
    }

    #endregion
}

using System;

namespace BraveTo.SunBurn.Framework.Graphics
{
    #region AlternateDrawingSurface class
    /// <summary>
    /// Base window class for graphics adapter.
    /// </summary>
    public abstract class AlternateDrawingSurface : IDisposable
    {
        public abstract IPresentationParameters PresentationParameters
        {
            get;
        }

        public abstract void Dispose();
    }
    #endregion
}

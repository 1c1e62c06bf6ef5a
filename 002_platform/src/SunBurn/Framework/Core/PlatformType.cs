namespace BraveTo.SunBurn.Framework.Core
{
    #region PlatformType

    /// <summary>
    /// Identifies the implementation a platform runs on.
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// Microsoft XNA Game Studio 4.0.
        /// </summary>
        Xna,
        /// <summary>
        /// Windows Phone (no multisampled render targets).
        /// </summary>
        WindowsPhone
    }

    #endregion
}

namespace BraveTo.SunBurn.Framework.Core
{
    #region IUnloadable

    /// <summary>
    /// An object owning resources that can be released on demand (and loaded again later).
    /// </summary>
    public interface IUnloadable
    {
        /// <summary>
        /// Releases the resources the object owns.
        /// </summary>
        void Unload();
    }

    #endregion
}

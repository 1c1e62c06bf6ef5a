
namespace BraveTo.SunBurn.Framework.Storage {
    #region FileAccessMode

    /// <summary>
    /// Specifies how and when a file is accessible.
    /// </summary>
    public enum FileAccessMode {
        /// <summary>
        /// File can be read only.
        /// </summary>
        Read = 1,
        /// <summary>
        /// File can be written but not read.
        /// </summary>
        Write = 2,
        /// <summary>
        /// File can be read or written.
        /// </summary>
        ReadWrite = 3
    }

    #endregion FileAccessMode
}

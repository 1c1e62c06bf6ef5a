namespace BraveTo.SunBurn.Framework.Storage {
    #region FileOpenMode

    /// <summary>
    /// Specifies how a file should be opened.
    /// </summary>
    public enum FileOpenMode {
        /// <summary>
        /// Always create a new file (overwriting an existing file.)
        /// </summary>
        Create = 2,
        /// <summary>
        /// Create a new file, or continue with an existing one always.
        /// </summary>
        OpenOrCreate = 4,
        /// <summary>
        /// Open the file and, if it does not exist, don't create a new file.
        /// </summary>
        Open = 3,
        /// <summary>
        /// Create a new file, unless the target file already exists. In that
        /// case, open the existing file.
        /// </summary>
        CreateIfNew = 1
    }

    #endregion FileOpenMode
}

namespace BraveTo.SunBurn.Framework.Graphics.Textures {
    #region TextureAddressMode

    /// <summary>
    /// Types of addressing modes for a texture.
    /// </summary>
    public enum TextureAddressMode {
        /// <summary>
        /// Indicates that the texture should wrap about the bounds of it's coordinates.
        /// </summary>
        Wrap,
        /// <summary>
        /// Indicates that the texture should clamp to the bounds of it's coordinates.
        /// </summary>
        Clamp,
        /// <summary>
        /// Indicates that the texture should mirror though the bound of the texture.
        /// </summary>
        Mirror,
    }

    #endregion TextureAddressMode
}

namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    #region TextureFilter

    /// <summary>
    /// Filtering used when sampling a texture: minification, magnification and between mip levels.
    /// The order matches the values stored in effect files.
    /// </summary>
    public enum TextureFilter
    {
        /// <summary>
        /// Linear filtering everywhere.
        /// </summary>
        Linear,

        /// <summary>
        /// Point filtering everywhere.
        /// </summary>
        Point,

        /// <summary>
        /// Anisotropic filtering.
        /// </summary>
        Anisotropic,

        /// <summary>
        /// Linear minification and magnification, point between mip levels.
        /// </summary>
        LinearMipPoint,

        /// <summary>
        /// Point minification and magnification, linear between mip levels.
        /// </summary>
        PointMipLinear,

        /// <summary>
        /// Linear minification, point magnification, linear between mip levels.
        /// </summary>
        MinLinearMagPointMipLinear,

        /// <summary>
        /// Linear minification, point magnification, point between mip levels.
        /// </summary>
        MinLinearMagPointMipPoint,

        /// <summary>
        /// Point minification, linear magnification, linear between mip levels.
        /// </summary>
        MinPointMagLinearMipLinear,

        /// <summary>
        /// Point minification, linear magnification, point between mip levels.
        /// </summary>
        MinPointMagLinearMipPoint
    }

    #endregion TextureFilter
}

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    #region EffectParameterType

    /// <summary>
    /// Defines the value types of effect parameters. The order matches the values stored in effect files.
    /// </summary>
    public enum EffectParameterType
    {
        /// <summary>
        /// No value.
        /// </summary>
        Void,

        /// <summary>
        /// Boolean value.
        /// </summary>
        Bool,

        /// <summary>
        /// 32-bit integer value.
        /// </summary>
        Int32,

        /// <summary>
        /// 32-bit float value.
        /// </summary>
        Single,

        /// <summary>
        /// String value.
        /// </summary>
        String,

        /// <summary>
        /// Texture of any dimension.
        /// </summary>
        Texture,

        /// <summary>
        /// 1D texture.
        /// </summary>
        Texture1D,

        /// <summary>
        /// 2D texture.
        /// </summary>
        Texture2D,

        /// <summary>
        /// 3D texture.
        /// </summary>
        Texture3D,

        /// <summary>
        /// Cube texture.
        /// </summary>
        TextureCube
    }

    #endregion EffectParameterType
}

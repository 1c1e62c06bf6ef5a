namespace BraveTo.SunBurn.Framework.Graphics.Textures {
    /// <summary>
    /// Specifies the face of a cube map.
    /// </summary>
    public enum CubeMapFace {
        /// <summary>
        /// Right side of the cube map.
        /// </summary>
        PositiveX,
        /// <summary>
        /// Left side of the cube map.
        /// </summary>
        NegativeX,
        /// <summary>
        /// Top of the cube map.
        /// </summary>
        PositiveY,
        /// <summary>
        /// Bottom of the cube map.
        /// </summary>
        NegativeY,
        /// <summary>
        /// Front of the cube map.
        /// </summary>
        PositiveZ,
        /// <summary>
        /// Back of the cube map.
        /// </summary>
        NegativeZ
    }
}

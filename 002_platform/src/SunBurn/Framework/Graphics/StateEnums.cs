namespace BraveTo.SunBurn.Framework.Graphics
{
    #region Blend

    /// <summary>
    /// Factor applied to a source or destination color or alpha while blending.
    /// </summary>
    public enum Blend
    {
        /// <summary>
        /// Each component is multiplied by zero.
        /// </summary>
        Zero,

        /// <summary>
        /// Each component is multiplied by one.
        /// </summary>
        One,

        /// <summary>
        /// Each component is multiplied by the source alpha.
        /// </summary>
        SourceAlpha,

        /// <summary>
        /// Each component is multiplied by one minus the source alpha.
        /// </summary>
        InverseSourceAlpha
    }

    /// <summary>
    /// Operation combining the weighted source and destination values while blending.
    /// </summary>
    public enum BlendFunction
    {
        /// <summary>
        /// Source and destination are added.
        /// </summary>
        Add
    }

    /// <summary>
    /// Color channels the frame buffer accepts writes to.
    /// </summary>
    [global::System.Flags]
    public enum ColorWriteChannels
    {
        /// <summary>
        /// Red channel.
        /// </summary>
        Red = 1,

        /// <summary>
        /// Green channel.
        /// </summary>
        Green = 2,

        /// <summary>
        /// Blue channel.
        /// </summary>
        Blue = 4,

        /// <summary>
        /// Alpha channel.
        /// </summary>
        Alpha = 8,

        /// <summary>
        /// All channels.
        /// </summary>
        All = Red | Green | Blue | Alpha
    }

    #endregion Blend

    #region Clear

    /// <summary>
    /// Buffers a device clear operation affects.
    /// </summary>
    [global::System.Flags]
    public enum ClearOptions
    {
        /// <summary>
        /// The color target.
        /// </summary>
        Target = 1,

        /// <summary>
        /// The depth buffer.
        /// </summary>
        DepthBuffer = 2,

        /// <summary>
        /// The stencil buffer.
        /// </summary>
        Stencil = 4
    }

    #endregion Clear

    #region Depth and Rasterizer

    /// <summary>
    /// Test applied when comparing a new value against the stored one (depth, stencil, shadow samplers).
    /// The order matches the values stored in effect files.
    /// </summary>
    public enum CompareFunction
    {
        /// <summary>
        /// The test always passes.
        /// </summary>
        Always,

        /// <summary>
        /// The test never passes.
        /// </summary>
        Never,

        /// <summary>
        /// Passes if the new value is less than the stored value.
        /// </summary>
        Less,

        /// <summary>
        /// Passes if the new value is less than or equal to the stored value.
        /// </summary>
        LessEqual,

        /// <summary>
        /// Passes if the new value equals the stored value.
        /// </summary>
        Equal,

        /// <summary>
        /// Passes if the new value is greater than or equal to the stored value.
        /// </summary>
        GreaterEqual,

        /// <summary>
        /// Passes if the new value is greater than the stored value.
        /// </summary>
        Greater,

        /// <summary>
        /// Passes if the new value differs from the stored value.
        /// </summary>
        NotEqual
    }

    /// <summary>
    /// Which triangle faces are culled, by their winding order on screen.
    /// </summary>
    public enum CullMode
    {
        /// <summary>
        /// No faces are culled.
        /// </summary>
        None,

        /// <summary>
        /// Faces with counter-clockwise winding are culled.
        /// </summary>
        CullCounterClockwiseFace
    }

    #endregion Depth and Rasterizer
}

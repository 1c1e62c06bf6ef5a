namespace BraveTo.SunBurn.Framework.Graphics {
    #region Depth

    /// <summary>
    /// Specifies the requested bit depth for depth buffers.
    /// </summary>
    public enum DepthFormat {
        /// <summary>
        /// No depth buffer is present.
        /// </summary>
        None,

        /// <summary>
        /// Request a 16-bit depth buffer.
        /// </summary>
        /// <remarks>
        /// This may be upgraded to a 24-bit depth buffer.
        /// </remarks>
        Depth16,

        /// <summary>
        /// Request a 24-bit depth buffer.
        /// </summary>
        /// <remarks>
        /// This may be upgraded to a 32-bit depth buffer.
        /// </remarks>
        Depth24,

        /// <summary>
        /// Request a 24-bit depth buffer with an 8-bit stencil channel.
        /// </summary>
        /// <remarks>
        /// This may be upgraded to a 24-bit depth and 8-bit stencil buffer 
        /// or a 32-bit depth buffer with an 8-bit stencil. Order of preference
        /// is depth 24 stencil 8, depth 32, and then depth 16.
        /// </remarks>
        Depth24Stencil8
    }

    #endregion Depth

    #region Fill

    /// <summary>
    /// Geometric fill mode.
    /// </summary>
    public enum FillMode {
        /// <summary>
        /// Solid mode.
        /// </summary>
        Solid,
        /// <summary>
        /// Wire frame mode.
        /// </summary>
        WireFrame
    }

    #endregion Fill

    #region IPresentationParameters

    /// <summary>
    /// Specifies the type of windows device to perform 3D rendering in.
    /// </summary>
    public interface IPresentationParameters {
        /// <summary>
        /// Specifies the amount of colors that can be output to the device surface.
        /// </summary>
        Textures.SurfaceFormat BackBufferFormat { get; }
        /// <summary>
        /// Indicates if the back buffer should automatically match the window size.
        /// </summary>
        bool ResizeToTargetWindow { get; }
        /// <summary>
        /// Indicates the height, in pixels, of the back buffer. 
        /// </summary>
        /// <remarks>
        /// This value is only effective if <see cref="ResizeToTargetWindow"/> is false.
        /// </remarks>
        int BackBufferHeight { get; }
        /// <summary>
        /// Indicates the width, in pixels, of the back buffer.
        /// </summary>
        /// <remarks>
        /// This value is only effective if <see cref="ResizeToTargetWindow"/> is false.
        /// </remarks>
        int BackBufferWidth { get; }
        /// <summary>
        /// Specifies the amount of depth this window will support. 
        /// </summary>
        DepthFormat DepthStencilFormat { get; }
        /// <summary>
        /// Indicates if the window occupies the full screen or just the window.
        /// </summary>
        bool FullScreen { get; }
        /// <summary>
        /// Specifies the amount of multi-sampling during device surface preparation.
        /// </summary>
        int MultiSampleCount { get; }
        /// <summary>
        /// Indicates if gamma correction should be used by this device.
        /// </summary>
        bool GammaCorrection { get; }
        /// <summary>
        /// Indicates if vertical synchronization should be used for rendering.
        /// </summary>
        bool VerticalSynchronization { get; }
    }

    #endregion IPresentationParameters

    #region PrimitiveType

    /// <summary>
    /// Type of primitive.
    /// </summary>
    public enum PrimitiveType {
        /// <summary>
        /// Triangle list.
        /// </summary>
        TriangleList,
        /// <summary>
        /// Triangle strip.
        /// </summary>
        TriangleStrip,
        /// <summary>
        /// Line list.
        /// </summary>
        LineList,
        /// <summary>
        /// Line strip.
        /// </summary>
        LineStrip
    }

    #endregion PrimitiveType
}

using System;
using BraveTo.SunBurn.Framework.Graphics.Textures;

namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// An implementation of IPresentationParameters used for initializing the graphics device.
    /// </summary>
    public class PresentationParameters : IPresentationParameters
    {
        #region Private Variables

        /// <summary>
        /// Every instance is filled through the nine-argument constructor. The parameterless one
        /// gives 800 x 450, resize on, windowed, no gamma correction, Color, Depth24Stencil8, two
        /// samples and v-sync on.
        /// </summary>
        private SurfaceFormat format;
        private bool autoresize;
        private int height;
        private int width;
        private DepthFormat depth;
        private bool fullscreen;
        private int multisample;
        private bool gammacorrection;
        private bool vsync;

        #endregion

        #region Public Properties

        /// <summary>
        /// A SurfaceFormat value that represents the Color format of the render target on the GraphicsDevice.
        /// </summary>
        public SurfaceFormat BackBufferFormat
        {
            get { return this.format; }
            set { this.format = value; }
        }

        /// <summary>
        /// Indicates whether to resize graphics device back buffer when the target window is resized.
        /// </summary>
        public bool ResizeToTargetWindow
        {
            get { return this.autoresize; }
            set { this.autoresize = value; }
        }

        /// <summary>
        /// Height of the associated graphics device back buffer.
        /// </summary>
        public int BackBufferHeight
        {
            // Stored as given; this class never keeps it in step with the window, even when
            // ResizeToTargetWindow is set.
            get { return this.height; }
            set { this.height = value; }
        }

        /// <summary>
        /// Width of the associated graphics device back buffer.
        /// </summary>
        public int BackBufferWidth
        {
            get { return this.width; }
            set { this.width = value; }
        }

        /// <summary>
        /// A DepthFormat value that represents the DepthStencil Buffer format of the render target on the GraphicsDevice.
        /// </summary>
        public DepthFormat DepthStencilFormat
        {
            get { return this.depth; }
            set { this.depth = value; }
        }

        /// <summary>
        /// Indicates whether or not the GraphicsDevice should try to switch to Fullscreen mode and avoid
        /// Desktop Bit-depth conversions. Unused if not Fullscreen or each time the GraphicsDevice is reset.
        /// </summary>
        public bool FullScreen
        {
            get { return this.fullscreen; }
            set { this.fullscreen = value; }
        }

        /// <summary>
        /// Gets or Sets the number of Multi-sample buffers and locations per pixel.
        /// </summary>
        public int MultiSampleCount
        {
            // Stored as given; zero or negative counts are not rejected here.
            get { return this.multisample; }
            set { this.multisample = value; }
        }

        /// <summary>
        /// Indicates whether the device should automatically adjust gamma to linear space when reading/writing shader data.
        /// </summary>
        public bool GammaCorrection
        {
            get { return this.gammacorrection; }
            set { this.gammacorrection = value; }
        }

        /// <summary>
        /// Indicates whether to enable/disable vertical synchronization. This operation requires
        /// the device to be reset to affect changes.
        /// </summary>
        public bool VerticalSynchronization
        {
            get { return this.vsync; }
            set { this.vsync = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new PresentationParameters instance.
        /// </summary>
        public PresentationParameters()
            : this(
                800,
                450,
                true,
                false,
                false,
                SurfaceFormat.Color,
                DepthFormat.Depth24Stencil8,
                2,
                true)
        {
        }

        /// <summary>
        /// Constructs a new PresentationParameters instance using the values from another.
        /// </summary>
        /// <param name="presentationParameters">The PresentationParameters instance to copy values from.</param>
        public PresentationParameters(IPresentationParameters presentationParameters)
            : this(
                presentationParameters.BackBufferWidth,
                presentationParameters.BackBufferHeight,
                presentationParameters.ResizeToTargetWindow,
                presentationParameters.FullScreen,
                presentationParameters.GammaCorrection,
                presentationParameters.BackBufferFormat,
                presentationParameters.DepthStencilFormat,
                presentationParameters.MultiSampleCount,
                presentationParameters.VerticalSynchronization)
        {
        }

        /// <summary>
        /// Constructs a new PresentationParameters instance with the specified values.
        /// </summary>
        /// <param name="backbufferwidth">The width of the graphics device back buffer.</param>
        /// <param name="backbufferheight">The height of the graphics device back buffer.</param>
        /// <param name="resizetotargetwindow">Whether the back buffer should always match the target window's size.</param>
        /// <param name="fullscreen">Whether window should always be fullscreen when graphics device is reset.</param>
        /// <param name="gammacorrection">Whether to automatically correct gamma.</param>
        /// <param name="backbufferformat">A SurfaceFormat value that represents the color format of the device's back buffer.</param>
        /// <param name="depthstencilformat">A DepthFormat value that represents the depth/stencil format of the device's z-buffer.</param>
        /// <param name="multisamplecount">Count of Multi-sample buffers and locations per pixel.</param>
        /// <param name="verticalsynchronization">Whether to enable v-sync. This only applies if the device needs to be reset to apply changes.</param>
        public PresentationParameters(
            int backbufferwidth,
            int backbufferheight,
            bool resizetotargetwindow,
            bool fullscreen,
            bool gammacorrection,
            SurfaceFormat backbufferformat,
            DepthFormat depthstencilformat,
            int multisamplecount,
            bool verticalsynchronization)
        {
            // The parameter order (gamma correction before the back buffer format) differs from
            // this assignment order. Positional callers must follow the parameter list. The
            // setters only store values, so the assignment order has no effect. Nothing here
            // validates width, height or sample count.
            this.BackBufferWidth = backbufferwidth;
            this.BackBufferHeight = backbufferheight;
            this.ResizeToTargetWindow = resizetotargetwindow;
            this.FullScreen = fullscreen;
            this.BackBufferFormat = backbufferformat;
            this.DepthStencilFormat = depthstencilformat;
            this.MultiSampleCount = multisamplecount;
            this.GammaCorrection = gammacorrection;
            this.VerticalSynchronization = verticalsynchronization;
        }

        #endregion
    }
}

using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// Contains blend state data for the device.
    /// </summary>
    public abstract class BlendState 
    {
        #region Private Variables

        private BlendFunction blendFunctionAlpha;
        private Blend destBlendAlpha;
        private Blend srcBlendAlpha;
        private BlendFunction blendFunctionColor;
        private Blend destBlendColor;
        private Blend srcBlendColor;
        private ColorWriteChannels writeChannels;

        #endregion

        #region Public Properties

        /// <summary>
        /// Operation when combining alpha source and destination blend values.
        /// </summary>
        public BlendFunction AlphaBlendFunction
        {
            get { return this.blendFunctionAlpha; }
            set
            {
                this.blendFunctionAlpha = value;
            }
        }

        /// <summary>
        /// Destination blend factor for alpha (RGBA)
        /// </summary>
        public Blend AlphaDestinationBlend
        {
            get { return this.destBlendAlpha; }
            set
            {
                this.destBlendAlpha = value;
            }
        }

        /// <summary>
        /// Source blend factor for alpha (RGBA)
        /// </summary>
        public Blend AlphaSourceBlend
        {
            get { return this.srcBlendAlpha; }
            set
            {
                this.srcBlendAlpha = value;
            }
        }

        /// <summary>
        /// Operation when combining color source and destination blend values.
        /// </summary>
        public BlendFunction ColorBlendFunction
        {
            get { return this.blendFunctionColor; }
            set
            {
                this.blendFunctionColor = value;
            }
        }

        /// <summary>
        /// Destination blend factor for color (RGB)
        /// </summary>
        public Blend ColorDestinationBlend
        {
            get { return this.destBlendColor; }
            set
            {
                this.destBlendColor = value;
            }
        }

        /// <summary>
        /// Source blend factor for color (RGB)
        /// </summary>
        public Blend ColorSourceBlend
        {
            get { return this.srcBlendColor; }
            set
            {
                this.srcBlendColor = value;
            }
        }

        /// <summary>
        /// Gets or sets channels available for writting.
        /// </summary>
        public ColorWriteChannels ColorWriteChannels
        {
            get { return this.writeChannels; }
            set
            {
                this.writeChannels = value;
            }
        }

        #endregion

        #region Constructors / Properties / Methods

        /// <summary>
        /// Creates a new BlendState instance.
        /// </summary>
        public BlendState()
        {
            // These defaults compute src * 1 + dst * 0, so the source replaces the destination,
            // the same result as Opaque.
            AlphaBlendFunction = BlendFunction.Add;
            AlphaDestinationBlend = Blend.Zero;
            AlphaSourceBlend = Blend.One;
            ColorBlendFunction = BlendFunction.Add;
            ColorDestinationBlend = Blend.Zero;
            ColorSourceBlend = Blend.One;
            ColorWriteChannels = ColorWriteChannels.All;
        }

        /// <summary>
        /// The state that represents the default additive color blending.
        /// </summary>
        public static readonly BlendState Additive;

        /// <summary>
        /// The state that represents the default alpha blending.
        /// </summary>
        public static readonly BlendState AlphaBlend;

        /// <summary>
        /// The state that represents the default color blending.
        /// </summary>
        public static readonly BlendState NonPremultiplied;

        /// <summary>
        /// The state that represents no blending (no transparency).
        /// </summary>
        public static readonly BlendState Opaque;

        /// <summary>
        /// Runs before the first use of the type, including the first instance created, so
        /// Platform.Instance and its graphics device must already exist; the presets are built
        /// through CreateBlendState.
        /// </summary>
        static BlendState()
        {
            // Only the factors are set; the functions stay Add and the write channels stay All
            // from the constructor. Result is src * srcAlpha + dst, e.g. source 0.5 with alpha 0.5
            // over 0.2 gives 0.45. The fields are readonly but the setters are public, so changing
            // a preset changes it for every user.
            Additive = Platform.Instance.GraphicsDevice.CreateBlendState();
            Additive.ColorSourceBlend = Blend.SourceAlpha;
            Additive.AlphaSourceBlend = Blend.SourceAlpha;
            Additive.ColorDestinationBlend = Blend.One;
            Additive.AlphaDestinationBlend = Blend.One;

            // Expects premultiplied color: src + dst * (1 - srcAlpha), e.g. source 0.4 with alpha
            // 0.5 over 0.2 gives 0.5.
            AlphaBlend = Platform.Instance.GraphicsDevice.CreateBlendState();
            AlphaBlend.ColorSourceBlend = Blend.One;
            AlphaBlend.AlphaSourceBlend = Blend.One;
            AlphaBlend.ColorDestinationBlend = Blend.InverseSourceAlpha;
            AlphaBlend.AlphaDestinationBlend = Blend.InverseSourceAlpha;

            // Source is scaled by its own alpha first: src * srcAlpha + dst * (1 - srcAlpha).
            NonPremultiplied = Platform.Instance.GraphicsDevice.CreateBlendState();
            NonPremultiplied.ColorSourceBlend = Blend.SourceAlpha;
            NonPremultiplied.AlphaSourceBlend = Blend.SourceAlpha;
            NonPremultiplied.ColorDestinationBlend = Blend.InverseSourceAlpha;
            NonPremultiplied.AlphaDestinationBlend = Blend.InverseSourceAlpha;

            // Same factors as the constructor defaults, set here explicitly.
            Opaque = Platform.Instance.GraphicsDevice.CreateBlendState();
            Opaque.ColorSourceBlend = Blend.One;
            Opaque.AlphaSourceBlend = Blend.One;
            Opaque.ColorDestinationBlend = Blend.Zero;
            Opaque.AlphaDestinationBlend = Blend.Zero;
        }

        #endregion
    }
}

using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Textures;

namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// Contains texture sampling state data for the device.
    /// </summary>
    public abstract class SamplerState
    {
        #region Public Properties

        /// <summary>
        /// Filtering used when the texture is minified, magnified or mip-mapped.
        /// </summary>
        public TextureFilter Filter { get; set; }

        /// <summary>
        /// Addressing of u coordinates outside 0 to 1.
        /// </summary>
        public TextureAddressMode AddressU { get; set; }

        /// <summary>
        /// Addressing of v coordinates outside 0 to 1.
        /// </summary>
        public TextureAddressMode AddressV { get; set; }

        /// <summary>
        /// Addressing of w coordinates outside 0 to 1.
        /// </summary>
        public TextureAddressMode AddressW { get; set; }

        #endregion

        #region Constructors / Presets

        /// <summary>
        /// Creates a new SamplerState instance, with linear filtering and wrapped addressing.
        /// </summary>
        public SamplerState()
        {
            Filter = TextureFilter.Linear;
            AddressU = TextureAddressMode.Wrap;
            AddressV = TextureAddressMode.Wrap;
            AddressW = TextureAddressMode.Wrap;
        }

        /// <summary>
        /// The state with linear filtering and wrapped addressing.
        /// </summary>
        public static readonly SamplerState LinearWrap;

        /// <summary>
        /// The state with linear filtering and clamped addressing.
        /// </summary>
        public static readonly SamplerState LinearClamp;

        static SamplerState()
        {
            LinearWrap = Platform.Instance.GraphicsDevice.CreateSamplerState();

            LinearClamp = Platform.Instance.GraphicsDevice.CreateSamplerState();
            LinearClamp.AddressU = TextureAddressMode.Clamp;
            LinearClamp.AddressV = TextureAddressMode.Clamp;
            LinearClamp.AddressW = TextureAddressMode.Clamp;
        }

        #endregion
    }
}

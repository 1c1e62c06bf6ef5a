using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// Contains rasterizer state data for the device.
    /// </summary>
    public abstract class RasterizerState
    {
        #region Public Properties

        /// <summary>
        /// Which triangle faces are culled.
        /// </summary>
        public CullMode CullMode { get; set; }

        /// <summary>
        /// Whether triangles are filled or drawn as wire frames.
        /// </summary>
        public FillMode FillMode { get; set; }

        #endregion

        #region Constructors / Presets

        /// <summary>
        /// Creates a new RasterizerState instance, culling counter-clockwise faces and filling solid.
        /// </summary>
        public RasterizerState()
        {
            CullMode = CullMode.CullCounterClockwiseFace;
            FillMode = FillMode.Solid;
        }

        /// <summary>
        /// The state that culls no faces.
        /// </summary>
        public static readonly RasterizerState CullNone;

        /// <summary>
        /// The state that culls counter-clockwise faces.
        /// </summary>
        public static readonly RasterizerState CullCounterClockwise;

        static RasterizerState()
        {
            CullNone = Platform.Instance.GraphicsDevice.CreateRasterizerState();
            CullNone.CullMode = CullMode.None;

            CullCounterClockwise = Platform.Instance.GraphicsDevice.CreateRasterizerState();
        }

        #endregion
    }
}

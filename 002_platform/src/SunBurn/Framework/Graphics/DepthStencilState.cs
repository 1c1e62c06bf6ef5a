using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// Contains depth buffer state data for the device.
    /// </summary>
    public abstract class DepthStencilState
    {
        #region Public Properties

        /// <summary>
        /// Whether the depth test is performed.
        /// </summary>
        public bool DepthBufferEnable { get; set; }

        /// <summary>
        /// Whether passing pixels write their depth into the depth buffer.
        /// </summary>
        public bool DepthBufferWriteEnable { get; set; }

        /// <summary>
        /// Test a pixel's depth must pass against the stored depth.
        /// </summary>
        public CompareFunction DepthBufferFunction { get; set; }

        #endregion

        #region Constructors / Presets

        /// <summary>
        /// Creates a new DepthStencilState instance, with depth testing and writing enabled.
        /// </summary>
        public DepthStencilState()
        {
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
            DepthBufferFunction = CompareFunction.LessEqual;
        }

        /// <summary>
        /// The state that tests and writes depth.
        /// </summary>
        public static readonly DepthStencilState Default;

        /// <summary>
        /// The state that tests depth without writing it.
        /// </summary>
        public static readonly DepthStencilState DepthRead;

        /// <summary>
        /// The state that neither tests nor writes depth.
        /// </summary>
        public static readonly DepthStencilState None;

        static DepthStencilState()
        {
            Default = Platform.Instance.GraphicsDevice.CreateDepthStencilState();

            DepthRead = Platform.Instance.GraphicsDevice.CreateDepthStencilState();
            DepthRead.DepthBufferWriteEnable = false;

            None = Platform.Instance.GraphicsDevice.CreateDepthStencilState();
            None.DepthBufferEnable = false;
            None.DepthBufferWriteEnable = false;
        }

        #endregion
    }
}

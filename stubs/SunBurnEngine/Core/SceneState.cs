// Stand-in for the SunBurn engine (not rebuilt): the per-frame scene state (camera, frustum, time, frame buffers).
using BraveTo.SunBurn.Engine.Rendering;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Engine.Core
{
    /// <summary>
    /// What the managers read about the frame being rendered.
    /// </summary>
    public interface ISceneState
    {
        /// <summary>
        /// The camera's view matrix.
        /// </summary>
        Matrix View { get; }

        /// <summary>
        /// The camera's projection matrix.
        /// </summary>
        Matrix Projection { get; }

        /// <summary>
        /// The frustum of view x projection.
        /// </summary>
        BoundingFrustum ViewFrustum { get; }

        /// <summary>
        /// The frame's game time.
        /// </summary>
        GameTime GameTime { get; }

        /// <summary>
        /// The buffers the frame renders into.
        /// </summary>
        FrameBuffers FrameBuffers { get; }
    }

    /// <summary>
    /// The scene state the program fills at the start of each frame.
    /// </summary>
    public class SceneState : ISceneState
    {
        #region Fields

        private Matrix _View = Matrix.Identity;
        private Matrix _Projection = Matrix.Identity;
        private BoundingFrustum _ViewFrustum = new BoundingFrustum( Matrix.Identity );
        private GameTime _GameTime = new GameTime();
        private readonly FrameBuffers _FrameBuffers = new FrameBuffers();

        #endregion

        #region Properties

        /// <summary>
        /// The camera's view matrix.
        /// </summary>
        public Matrix View
        {
            get { return _View; }
        }

        /// <summary>
        /// The camera's projection matrix.
        /// </summary>
        public Matrix Projection
        {
            get { return _Projection; }
        }

        /// <summary>
        /// The frustum of view x projection.
        /// </summary>
        public BoundingFrustum ViewFrustum
        {
            get { return _ViewFrustum; }
        }

        /// <summary>
        /// The frame's game time.
        /// </summary>
        public GameTime GameTime
        {
            get { return _GameTime; }
        }

        /// <summary>
        /// The buffers the frame renders into.
        /// </summary>
        public FrameBuffers FrameBuffers
        {
            get { return _FrameBuffers; }
        }

        #endregion

        /// <summary>
        /// Sets the camera and time of the frame about to be rendered.
        /// </summary>
        public void BeginFrameRendering( Matrix view, Matrix projection, GameTime gameTime )
        {
            _View = view;
            _Projection = projection;
            _ViewFrustum = new BoundingFrustum( view * projection );
            _GameTime = gameTime;
        }
    }
}

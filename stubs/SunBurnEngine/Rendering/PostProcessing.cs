// Stand-in for the SunBurn engine (not rebuilt): post-processors that render the frame into their own target
// and the manager that runs them around each frame.
using System.Collections.Generic;
using BraveTo.SunBurn.Engine.Components;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Textures;

namespace BraveTo.SunBurn.Engine.Rendering
{
    /// <summary>
    /// A post-processor with its own render target: while the frame renders, the target is the device's
    /// render target; at the end of the frame the earlier targets come back and the processor draws its
    /// target into them.
    /// </summary>
    public abstract class BaseRenderTargetPostProcessor
    {
        #region Fields

        private readonly RenderTargetBinding[] _PreviousTargets = new RenderTargetBinding[GraphicsDevice.MaximumActiveRenderTargets];
        private RenderTarget2D _ProcessorRenderTarget;
        private ISceneState _SceneState;

        #endregion

        #region Properties

        /// <summary>
        /// The target the frame is rendered into while this processor runs.
        /// </summary>
        public RenderTarget2D ProcessorRenderTarget
        {
            get { return _ProcessorRenderTarget; }
        }

        /// <summary>
        /// The scene state of the frame being rendered.
        /// </summary>
        public ISceneState SceneState
        {
            get { return _SceneState; }
        }

        #endregion

        #region Frame

        /// <summary>
        /// Applies the user's system preferences.
        /// </summary>
        public abstract void ApplyPreferences( ISystemPreferences preferences );

        /// <summary>
        /// Keeps the scene state, makes the target at the back buffer's size and sets it on the device.
        /// </summary>
        public virtual void BeginFrameRendering( ISceneState sceneState )
        {
            GraphicsDevice device = Platform.Instance.GraphicsDevice;
            int width = device.PresentationParameters.BackBufferWidth;
            int height = device.PresentationParameters.BackBufferHeight;

            _SceneState = sceneState;
            if ( _ProcessorRenderTarget == null || _ProcessorRenderTarget.Width != width || _ProcessorRenderTarget.Height != height )
            {
                if ( _ProcessorRenderTarget != null )
                    _ProcessorRenderTarget.Dispose();
                _ProcessorRenderTarget = device.CreateRenderTarget2D( width, height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0 );
            }
            device.GetRenderTargets( _PreviousTargets );
            device.SetRenderTarget( _ProcessorRenderTarget );
        }

        /// <summary>
        /// Gives the device back the targets set before <see cref="BeginFrameRendering"/>.
        /// </summary>
        public virtual void EndFrameRendering()
        {
            Platform.Instance.GraphicsDevice.SetRenderTargets( _PreviousTargets );
        }

        #endregion
    }

    /// <summary>
    /// Runs the scene's post-processors: the first added processes the rendered frame first.
    /// </summary>
    public class PostProcessManager : BaseManager, IRenderableManager
    {
        #region Fields

        private readonly List<BaseRenderTargetPostProcessor> _Processors = new List<BaseRenderTargetPostProcessor>();

        #endregion

        /// <summary>
        /// Creates the post-process manager of a scene interface.
        /// </summary>
        public PostProcessManager( SceneInterface sceneInterface )
            : base( sceneInterface )
        {
        }

        /// <summary>
        /// Adds a processor to the end of the chain.
        /// </summary>
        public void AddPostProcessor( BaseRenderTargetPostProcessor processor )
        {
            _Processors.Add( processor );
        }

        #region IRenderableManager

        /// <summary>
        /// Begins the processors last to first, so the first one's target receives the scene.
        /// </summary>
        public void BeginFrameRendering( ISceneState sceneState )
        {
            for ( int i = _Processors.Count - 1; i >= 0; i-- )
                _Processors[i].BeginFrameRendering( sceneState );
        }

        /// <summary>
        /// Ends the processors first to last, each drawing into the next one's target and the last into the back buffer.
        /// </summary>
        public void EndFrameRendering()
        {
            for ( int i = 0; i < _Processors.Count; i++ )
                _Processors[i].EndFrameRendering();
        }

        /// <summary>
        /// Hands the preferences to every processor.
        /// </summary>
        public override void ApplyPreferences( ISystemPreferences preferences )
        {
            foreach ( BaseRenderTargetPostProcessor processor in _Processors )
                processor.ApplyPreferences( preferences );
        }

        /// <summary>
        /// Removes every processor.
        /// </summary>
        public override void Clear()
        {
            _Processors.Clear();
        }

        #endregion
    }
}

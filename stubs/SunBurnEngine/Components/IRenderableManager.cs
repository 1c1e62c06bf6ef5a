// Stand-in for the SunBurn engine (not rebuilt): the managers a scene interface updates and renders each frame.
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Engine.Components
{
    /// <summary>
    /// A manager the scene interface calls around the rendering of each frame.
    /// </summary>
    public interface IRenderableManager : IManager
    {
        /// <summary>
        /// Called when a frame starts rendering with the frame's scene state.
        /// </summary>
        void BeginFrameRendering( ISceneState sceneState );

        /// <summary>
        /// Called when the frame's rendering ends.
        /// </summary>
        void EndFrameRendering();
    }

    /// <summary>
    /// A manager the scene interface updates each frame.
    /// </summary>
    public interface IUpdatableManager : IManager
    {
        /// <summary>
        /// Updates the manager.
        /// </summary>
        void Update( GameTime gameTime );
    }
}

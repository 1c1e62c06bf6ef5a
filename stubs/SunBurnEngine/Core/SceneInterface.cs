// Stand-in for the SunBurn engine (not rebuilt): the scene interface that owns the managers and runs them each frame.
using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Engine.Common;
using BraveTo.SunBurn.Engine.Components;
using BraveTo.SunBurn.Engine.Lights;
using BraveTo.SunBurn.Engine.Rendering;
using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Engine.Core
{
    /// <summary>
    /// Owns the scene's managers. Each frame the program calls <see cref="Update"/>, then
    /// <see cref="BeginFrameRendering"/> and <see cref="EndFrameRendering"/> around its own drawing.
    /// </summary>
    public class SceneInterface : IManagerServiceProvider
    {
        #region Fields

        private readonly List<IManager> _Managers = new List<IManager>();
        private readonly ObjectManager _ObjectManager;
        private readonly LightManager _LightManager;
        private readonly PostProcessManager _PostProcessManager;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a scene interface with its object, light and post-process managers.
        /// </summary>
        public SceneInterface()
        {
            _ObjectManager = new ObjectManager( this );
            _LightManager = new LightManager( this );
            _PostProcessManager = new PostProcessManager( this );
            AddManager( _ObjectManager );
            AddManager( _LightManager );
        }

        #endregion

        #region Properties

        /// <summary>
        /// Submits and updates the scene's entities.
        /// </summary>
        public ObjectManager ObjectManager
        {
            get { return _ObjectManager; }
        }

        /// <summary>
        /// Holds the scene's lights.
        /// </summary>
        public LightManager LightManager
        {
            get { return _LightManager; }
        }

        /// <summary>
        /// Runs the post-processors around each frame; it begins first and ends last.
        /// </summary>
        public PostProcessManager PostProcessManager
        {
            get { return _PostProcessManager; }
        }

        #endregion

        #region IManagerServiceProvider

        /// <summary>
        /// Adds a manager, kept in <see cref="IManagerService.ManagerProcessOrder"/> order.
        /// </summary>
        public void AddManager( IManager manager )
        {
            int index = _Managers.Count;
            while ( index > 0 && _Managers[index - 1].ManagerProcessOrder > manager.ManagerProcessOrder )
                index--;
            _Managers.Insert( index, manager );
        }

        /// <summary>
        /// Gets the manager of the given type.
        /// </summary>
        public T GetManager<T>( bool required ) where T : class
        {
            foreach ( IManager manager in _Managers )
            {
                if ( manager is T )
                    return (T)manager;
            }
            if ( _PostProcessManager is T )
                return _PostProcessManager as T;
            if ( required )
                throw new Exception( "No manager of type " + typeof( T ).Name + " in the scene interface." );
            return null;
        }

        #endregion

        #region Frame

        /// <summary>
        /// Hands the preferences to every manager.
        /// </summary>
        public void ApplyPreferences( ISystemPreferences preferences )
        {
            foreach ( IManager manager in _Managers )
                manager.ApplyPreferences( preferences );
            _PostProcessManager.ApplyPreferences( preferences );
        }

        /// <summary>
        /// Updates the updatable managers in order (the object manager updates the entities).
        /// </summary>
        public void Update( GameTime gameTime )
        {
            foreach ( IManager manager in _Managers.ToArray() )
            {
                if ( manager is IUpdatableManager )
                    ( (IUpdatableManager)manager ).Update( gameTime );
            }
        }

        /// <summary>
        /// Starts the frame: the post-processors take the render target, then the renderable managers begin in order.
        /// </summary>
        public void BeginFrameRendering( ISceneState sceneState )
        {
            _PostProcessManager.BeginFrameRendering( sceneState );
            foreach ( IManager manager in _Managers.ToArray() )
            {
                if ( manager is IRenderableManager )
                    ( (IRenderableManager)manager ).BeginFrameRendering( sceneState );
            }
        }

        /// <summary>
        /// Ends the frame: the renderable managers end (and draw) in order, then the post-processors run.
        /// </summary>
        public void EndFrameRendering()
        {
            foreach ( IManager manager in _Managers.ToArray() )
            {
                if ( manager is IRenderableManager )
                    ( (IRenderableManager)manager ).EndFrameRendering();
            }
            _PostProcessManager.EndFrameRendering();
        }

        /// <summary>
        /// Unloads every manager.
        /// </summary>
        public void Unload()
        {
            foreach ( IManager manager in _Managers )
                manager.Unload();
            _PostProcessManager.Unload();
        }

        #endregion
    }
}

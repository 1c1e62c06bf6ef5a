// Stand-in for the SunBurn engine (not rebuilt): the object manager that submits scene entities and updates them.
using System.Collections.Generic;
using BraveTo.SunBurn.Engine.Components;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Engine.Common
{
    /// <summary>
    /// Holds the scene's entities and updates those whose update type asks for it.
    /// </summary>
    public class ObjectManager : BaseManager, IUpdatableManager
    {
        #region Fields

        private readonly List<ISceneEntity> _Entities = new List<ISceneEntity>();

        #endregion

        /// <summary>
        /// Creates the object manager of a scene interface.
        /// </summary>
        public ObjectManager( SceneInterface sceneInterface )
            : base( sceneInterface )
        {
        }

        #region Entities

        /// <summary>
        /// Takes an entity into the scene and tells it so.
        /// </summary>
        public void Submit( ISceneEntity entity )
        {
            if ( _Entities.Contains( entity ) )
                return;
            _Entities.Add( entity );
            entity.OnSubmittedToManager( this );
        }

        /// <summary>
        /// Takes an entity out of the scene and tells it so.
        /// </summary>
        public void Remove( ISceneEntity entity )
        {
            if ( _Entities.Remove( entity ) )
                entity.OnRemovedFromManager( this );
        }

        /// <summary>
        /// Updates each entity whose update type is not <see cref="UpdateType.None"/>.
        /// </summary>
        public void Update( GameTime gameTime )
        {
            foreach ( ISceneEntity entity in _Entities.ToArray() )
            {
                if ( entity.UpdateType != UpdateType.None )
                    entity.Update( gameTime );
            }
        }

        #endregion

        #region IManager

        /// <summary>
        /// Removes every entity.
        /// </summary>
        public override void Clear()
        {
            foreach ( ISceneEntity entity in _Entities.ToArray() )
                Remove( entity );
        }

        #endregion
    }
}

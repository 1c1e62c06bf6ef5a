// Stand-in for the SunBurn engine (not rebuilt): scene entities, the objects an object manager submits and updates.
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace BraveTo.SunBurn.Engine.Core
{
    /// <summary>
    /// How often the object manager updates an entity.
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Never updated.
        /// </summary>
        None,

        /// <summary>
        /// Updated each frame, as an entity that moves or changes.
        /// </summary>
        Dynamic,

        /// <summary>
        /// Updated each frame, always.
        /// </summary>
        Always
    }

    /// <summary>
    /// An object placed in the scene.
    /// </summary>
    public interface ISceneEntity
    {
        /// <summary>
        /// The entity's name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The entity's world transform.
        /// </summary>
        Matrix World { get; set; }

        /// <summary>
        /// How often the entity is updated.
        /// </summary>
        UpdateType UpdateType { get; set; }

        /// <summary>
        /// Updates the entity.
        /// </summary>
        void Update( GameTime gameTime );

        /// <summary>
        /// Called once the manager took the entity in.
        /// </summary>
        void OnSubmittedToManager( IManagerService manager );

        /// <summary>
        /// Called once the manager let the entity go.
        /// </summary>
        void OnRemovedFromManager( IManagerService manager );
    }

    /// <summary>
    /// Base scene entity: name, world transform, update type and the hooks the managers and the editor call.
    /// </summary>
    public class SceneEntity : ISceneEntity, IFullSerializable
    {
        #region Fields

        private string _Name;
        private Matrix _World = Matrix.Identity;
        private UpdateType _UpdateType = UpdateType.None;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an unnamed entity.
        /// </summary>
        public SceneEntity()
            : this( null, true )
        {
        }

        /// <summary>
        /// Creates a named entity.
        /// </summary>
        public SceneEntity( string name, bool visible )
        {
            _Name = name;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The entity's name.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// The entity's world transform.
        /// </summary>
        public Matrix World
        {
            get { return _World; }
            set { _World = value; }
        }

        /// <summary>
        /// How often the object manager updates the entity.
        /// </summary>
        public UpdateType UpdateType
        {
            get { return _UpdateType; }
            set { _UpdateType = value; }
        }

        #endregion

        #region Hooks

        /// <summary>
        /// Called each frame by the object manager unless the update type is <see cref="Core.UpdateType.None"/>.
        /// </summary>
        public virtual void Update( GameTime gameTime )
        {
        }

        /// <summary>
        /// Called once the manager took the entity in.
        /// </summary>
        public virtual void OnSubmittedToManager( IManagerService manager )
        {
        }

        /// <summary>
        /// Called once the manager let the entity go.
        /// </summary>
        public virtual void OnRemovedFromManager( IManagerService manager )
        {
        }

        /// <summary>
        /// Called when the editor creates the entity, before it is submitted.
        /// </summary>
        public virtual void OnCreatedInEditor()
        {
        }

        #endregion

        #region IFullSerializable

        /// <summary>
        /// Saves the name and world transform.
        /// </summary>
        public void GetObjectData( SerializationData info )
        {
            SerializationHelper.SerializeFieldOrEnum( ref _Name, info, "Name" );
            SerializationHelper.SerializeFieldOrEnum( ref _World, info, "World" );
        }

        /// <summary>
        /// Restores the name and world transform.
        /// </summary>
        public void SetObjectData( SerializationData info )
        {
            _Name = SerializationHelper.DeserializeField<string>( info, "Name" );
            _World = SerializationHelper.DeserializeField<Matrix>( info, "World" );
        }

        #endregion
    }
}

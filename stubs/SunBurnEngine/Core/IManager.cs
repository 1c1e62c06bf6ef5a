// Stand-in for the SunBurn engine (not rebuilt): the manager interfaces and the provider that holds managers.

namespace BraveTo.SunBurn.Engine.Core
{
    /// <summary>
    /// A service kept by a scene interface: entities are told which service took them in.
    /// </summary>
    public interface IManagerService
    {
        /// <summary>
        /// Managers are processed from the lowest order to the highest.
        /// </summary>
        int ManagerProcessOrder { get; set; }
    }

    /// <summary>
    /// A manager owned by a scene interface.
    /// </summary>
    public interface IManager : IManagerService
    {
        /// <summary>
        /// The scene interface that owns this manager.
        /// </summary>
        IManagerServiceProvider OwnerSceneInterface { get; }

        /// <summary>
        /// Applies the user's system preferences.
        /// </summary>
        void ApplyPreferences( ISystemPreferences preferences );

        /// <summary>
        /// Removes everything the manager holds.
        /// </summary>
        void Clear();

        /// <summary>
        /// Releases what the manager loaded.
        /// </summary>
        void Unload();
    }

    /// <summary>
    /// Holds managers and hands them out by type.
    /// </summary>
    public interface IManagerServiceProvider
    {
        /// <summary>
        /// Adds a manager; it is processed by its <see cref="IManagerService.ManagerProcessOrder"/>.
        /// </summary>
        void AddManager( IManager manager );

        /// <summary>
        /// Gets the manager of the given type; when <paramref name="required"/> and none is found an exception is thrown,
        /// otherwise null is returned.
        /// </summary>
        T GetManager<T>( bool required ) where T : class;
    }

    /// <summary>
    /// What the scene interface's own managers share: their owner, their order, and unloading by clearing.
    /// </summary>
    public abstract class BaseManager : IManager
    {
        private readonly SceneInterface _SceneInterface;

        /// <summary>
        /// Creates a manager of a scene interface.
        /// </summary>
        protected BaseManager( SceneInterface sceneInterface )
        {
            _SceneInterface = sceneInterface;
        }

        /// <summary>
        /// The scene interface that owns this manager.
        /// </summary>
        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return _SceneInterface; }
        }

        /// <summary>
        /// Managers are processed from the lowest order to the highest.
        /// </summary>
        public int ManagerProcessOrder { get; set; }

        /// <summary>
        /// Nothing to apply.
        /// </summary>
        public virtual void ApplyPreferences( ISystemPreferences preferences )
        {
        }

        /// <summary>
        /// Removes everything the manager holds.
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Removes everything the manager holds.
        /// </summary>
        public void Unload()
        {
            Clear();
        }
    }
}

namespace GameLibrary
{
    /// <summary>
    /// Where a storage request stands.
    /// </summary>
    public enum SavingState
    {
        /// <summary>
        /// No request made yet.
        /// </summary>
        None,
        ShowStorageDevice,
        ShowingStorageDevice,
        OpeningContainer,
        OpeningContainerAsync,
        StorageSelected,
        SavingComplete
    }

    /// <summary>
    /// What a storage request does once the container is open.
    /// </summary>
    public enum StorageOperation
    {
        Save,
        Load
    }

    /// <summary>
    /// Saves and loads the player's data; a request runs over several frames through <see cref="UpdateStorage"/>.
    /// </summary>
    public abstract class StorageManager
    {
        /// <summary>
        /// The operation of the current request.
        /// </summary>
        public StorageOperation operation;

        /// <summary>
        /// Where the current request stands; SavingComplete once it is done.
        /// </summary>
        public SavingState savingState;

        /// <summary>
        /// Starts a request.
        /// </summary>
        public abstract void CreateStorageRequest( StorageOperation operation );

        /// <summary>
        /// Moves the current request on; called once a frame.
        /// </summary>
        public abstract void UpdateStorage();

        /// <summary>
        /// Loads the player's data, or gives a new player its first items and saves them.
        /// </summary>
        public abstract void LoadOrCreate();
    }
}

namespace BraveTo.SunBurn.Framework.System.Serialization {
    #region IFullSerializable

    /// <summary>
    /// Specifies the requirements of a serializable object.
    /// </summary>
    public interface IFullSerializable {
        /// <summary>
        /// Gets object data to be serialized.
        /// </summary>
        /// <param name="info">Serialization data to modify to contain object data.</param>
        void GetObjectData(SerializationData info);

        /// <summary>
        /// Sets object data from deserialization.
        /// </summary>
        /// <param name="info">Serialization data that contains object data.</param>
        void SetObjectData(SerializationData info);
    }

    #endregion IFullSerializable
}

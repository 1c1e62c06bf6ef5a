using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    /// <summary>
    /// Modifies the particle position according to the velocity. This is a built in modifier
    /// Exists as a class for serialization purpose.
    /// </summary>
    internal class AddVelocityModifier : IParticleModifier, IFullSerializable
    {
        /// <summary>
        /// Constructs a <see cref="AddVelocityModifier"/>.
        /// </summary>
        public AddVelocityModifier()
        {}

        /// <summary>
        /// Updates the particle position based on its velocity.
        /// </summary>
        /// <param name="vertex">The <see cref="ParticleVertex"/> to update.</param>
        /// <param name="currentTime">The current time, in seconds.</param>
        /// <param name="elapsedTime">The time elapsed since the last update.</param>
        /// <param name="duration">The amount time, in seconds, that the particle system should last.</param>
        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            vertex.Position += vertex.Velocity * elapsedTime;
        }

        #region IFullSerializable

        /// <summary>
        /// Serialize this object. 
        /// </summary>
        /// <param name="info"></param>
        public void GetObjectData(SerializationData info)
        {
        }

        /// <summary>
        /// Initialize this instance based on serialized data. 
        /// </summary>
        /// <param name="info">Data used to deserialize this instance.</param>
        public void SetObjectData(SerializationData info)
        {
        }

        #endregion // IFullSerializable
    }
}

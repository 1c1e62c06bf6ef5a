using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    /// <summary>
    /// Modifies the particle velocity according to the specified force vector.
    /// </summary>
    public class LinearForceModifier : IParticleModifier, IFullSerializable
    {
        private Vector3 force;

        /// <summary>
        /// Gets or sets the force that is applied to the particle.
        /// </summary>
        public Vector3 Force { get { return force; } set { force = value; } }

        /// <summary>
        /// Constructs a <see cref="LinearForceModifier"/>.
        /// </summary>
        public LinearForceModifier()
        {
        }

        /// <summary>
        /// Constructs a <see cref="LinearForceModifier"/>.
        /// </summary>
        /// <param name="force">The force that is applied to the particle.</param>
        public LinearForceModifier(Vector3 force)
        {
            this.force = force;
        }

        /// <summary>
        /// Applies a force to the particle.
        /// </summary>
        /// <param name="vertex">The particle to modify.</param>
        /// <param name="currentTime">The current time, in seconds.</param>
        /// <param name="elapsedTime">The amount of time elapsed since the last update.</param>
        /// <param name="duration">The duration, in seconds, of the effect.</param>
        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            vertex.Velocity += force * elapsedTime;
        }

        #region IFullSerializable

        /// <summary>
        /// Serialize this object. 
        /// </summary>
        /// <param name="info"></param>
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref force, info, "Force");
        }

        /// <summary>
        /// Initialize this instance based on serialized data. 
        /// </summary>
        /// <param name="info">Data used to deserialize this instance.</param>
        public void SetObjectData(SerializationData info)
        {
            force = SerializationHelper.DeserializeField<Vector3>(info, "Force");
        }

        #endregion // IFullSerializable
    }
}

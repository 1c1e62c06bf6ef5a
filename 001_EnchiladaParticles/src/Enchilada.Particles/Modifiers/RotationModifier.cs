using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    public class RotationModifier : IParticleModifier, IFullSerializable
    {
        private Vector3 rotation;

        public Vector3 Rotation { get { return rotation; } set { rotation = value; } }

        /// <summary>
        /// Constructs a <see cref="RotationModifier"/>.
        /// </summary>
        public RotationModifier()
        {
        }

        /// <summary>
        /// Constructs a <see cref="RotationModifier"/>.
        /// </summary>
        /// <param name="rotation">The <see cref="Vector3"/> used to rotate the particle.</param>
        public RotationModifier(Vector3 rotation)
        {
            this.rotation = rotation;
        }

        /// <summary>
        /// Rotates the particle.
        /// </summary>
        /// <param name="vertex">The <see cref="ParticleVertex"/> to update.</param>
        /// <param name="currentTime">The current time, in seconds.</param>
        /// <param name="elapsedTime">The time elapsed since the last update.</param>
        /// <param name="duration">The amount time, in seconds, that the particle system should last.</param>
        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            vertex.Rotation += rotation * elapsedTime;
        }

        #region IFullSerializable

        /// <summary>
        /// Serialize this object. 
        /// </summary>
        /// <param name="info"></param>
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref rotation, info, "Rotation");
       }

        /// <summary>
        /// Initialize this instance based on serialized data. 
        /// </summary>
        /// <param name="info">Data used to deserialize this instance.</param>
        public void SetObjectData(SerializationData info)
        {
            rotation = SerializationHelper.DeserializeField<Vector3>(info, "Rotation");
        }

        #endregion // IFullSerializable
    }
}

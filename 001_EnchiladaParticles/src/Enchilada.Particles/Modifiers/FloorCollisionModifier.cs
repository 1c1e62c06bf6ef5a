using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    /// <summary>
    /// Special modifier that handles simple collisions with the world floor.
    /// Velocity is flipped in Y when the particle falls below world height. Position
    /// is reset to the block world height.
    /// </summary>
    public class FloorCollisionModifier : IParticleModifier, IFullSerializable
    {
        private float damping;
        private float height;

        public float Damping { get { return damping; } set { damping = value; } }

        public float Height { get { return height; } set { height = value; } }

        public FloorCollisionModifier()
        {
        }

        public FloorCollisionModifier(float height, float damping)
        {
            this.damping = damping;
            this.height = height;
        }

        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            if (vertex.Position.Y < height)
            {
                vertex.Position.Y = height;
                vertex.Velocity.Y = -(vertex.Velocity.Y / damping);
            }
        }

        #region IFullSerializable

        /// <summary>
        /// Serialize this object. 
        /// </summary>
        /// <param name="info"></param>
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref damping, info, "Damping");
            SerializationHelper.SerializeFieldOrEnum(ref height, info, "Height");
        }

        /// <summary>
        /// Initialize this instance based on serialized data. 
        /// </summary>
        /// <param name="info">Data used to deserialize this instance.</param>
        public void SetObjectData(SerializationData info)
        {
            damping = SerializationHelper.DeserializeField<float>(info, "Damping");
            height = SerializationHelper.DeserializeField<float>(info, "Height");
        }

        #endregion // IFullSerializable
    }
}

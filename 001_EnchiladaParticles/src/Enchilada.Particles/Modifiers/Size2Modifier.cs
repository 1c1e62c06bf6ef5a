using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    /// <summary>
    /// Linearlly interpolate between two size values from initial and final over the lifetime of
    /// the particle.
    /// </summary>
    public class Size2Modifier : IParticleModifier, IFullSerializable
    {
        private float initialSize;
        private float finalSize;

        public float InitialSize
        {
            get { return initialSize; }
            set { initialSize = value; }
        }

        public float FinalSize
        {
            get { return finalSize; }
            set { finalSize = value; }
        }

        public Size2Modifier()
        {
        }

        public Size2Modifier(float initialSize, float finalSize)
        {
            InitialSize = initialSize;
            FinalSize = finalSize;
        }

        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            float particleAge = currentTime - vertex.Time; // age in seconds
            float r = particleAge / duration;
            vertex.Size = InitialSize + (FinalSize-InitialSize)*r;
        }

        #region IFullSerializable

        /// <summary>
        /// Serialize this object. 
        /// </summary>
        /// <param name="info"></param>
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref initialSize, info, "InitialSize");
            SerializationHelper.SerializeFieldOrEnum(ref finalSize, info, "FinalSize");
        }

        /// <summary>
        /// Initialize this instance based on serialized data. 
        /// </summary>
        /// <param name="info">Data used to deserialize this instance.</param>
        public void SetObjectData(SerializationData info)
        {
            initialSize = SerializationHelper.DeserializeField<float>(info, "InitialSize");
            finalSize = SerializationHelper.DeserializeField<float>(info, "FinalSize");
        }

        #endregion // IFullSerializable
    }
}

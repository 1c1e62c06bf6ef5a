using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    /// <summary>
    /// Linearlly interpolate through a set of 3 alpha values between initial, median,
    /// and final. At the median age, the interpolation begins from that value.
    /// </summary>
    public class Alpha3Modifier : IParticleModifier, IFullSerializable
    {
        /// <summary>
        /// Linear interpolation state. MedianAge splits the normalized lifetime into two segments,
        /// initial to median and median to final.
        /// </summary>
        private float initialAlpha;
        private float medianAlpha;
        private float finalAlpha;
        private float medianAge; // normalized median age

        public float InitialAlpha { get { return initialAlpha; } set { initialAlpha = value; } }

        public float MedianAlpha { get { return medianAlpha; } set { medianAlpha = value; } }

        public float FinalAlpha { get { return finalAlpha; } set { finalAlpha = value; } }

        /// <summary>
        /// The median age must be beween 0 and 1;
        /// </summary>
        public float MedianAge { get { return medianAge; } set { medianAge = value; } }

        public Alpha3Modifier()
        {
        }

        /// <param name="initialAlpha">0-1 </param>
        /// <param name="medianAlpha">0-1 for the median alpha</param>
        /// <param name="finalAlpha">0-1 for the final alpha</param>
        /// <param name="medianAge">this is a value between 0 and 1 that represents the point in time when the median color is reached</param>
        public Alpha3Modifier(float initialAlpha, float medianAlpha, float finalAlpha, float medianAge)
        {
            InitialAlpha = initialAlpha; 
            FinalAlpha = finalAlpha; 
            MedianAlpha = medianAlpha; 
            MedianAge = medianAge;
        }

        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            // Seconds since the particle was created, divided by duration: 0 at birth, 1 at the
            // end. Created at 2 s, now 3.5 s, duration 3 s gives 0.5.
            float particleAge = (currentTime - vertex.Time) / duration; // normalized age
            // A particle exactly at MedianAge takes the second branch with r = 0, so both segments
            // meet at MedianAlpha.
            if (particleAge < MedianAge)
            {
                float r = particleAge / MedianAge;
                // The cast truncates. Initial 1, median 0.5, MedianAge 0.25 and age 0.125 give r =
                // 0.5 and 255 * 0.75 = 191.25, stored as 191.
                vertex.Color.A = (byte)(255*(InitialAlpha + (MedianAlpha - InitialAlpha) * r));
            }
            else
            {
                // Remaps MedianAge..1 onto 0..1. With MedianAge 0.25, age 0.625 gives r = 0.375 /
                // 0.75 = 0.5.
                float r = (particleAge - MedianAge) / (1 - MedianAge);
                vertex.Color.A = (byte)(255 * (MedianAlpha + (FinalAlpha - MedianAlpha) * r));
            }
        }

        #region IFullSerializable

        /// <summary>
        /// Serialize this object. 
        /// </summary>
        /// <param name="info"></param>
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref initialAlpha, info, "InitialAlpha");
            SerializationHelper.SerializeFieldOrEnum(ref medianAlpha, info, "MedianAlpha");
            SerializationHelper.SerializeFieldOrEnum(ref finalAlpha, info, "FinalAlpha");
            SerializationHelper.SerializeFieldOrEnum(ref medianAge, info, "MedianAge");
        }

        /// <summary>
        /// Initialize this instance based on serialized data. 
        /// </summary>
        /// <param name="info">Data used to deserialize this instance.</param>
        public void SetObjectData(SerializationData info)
        {
            initialAlpha = SerializationHelper.DeserializeField<float>(info, "InitialAlpha");
            medianAlpha = SerializationHelper.DeserializeField<float>(info, "MedianAlpha");
            finalAlpha = SerializationHelper.DeserializeField<float>(info, "FinalAlpha");
            medianAge = SerializationHelper.DeserializeField<float>(info, "MedianAge");
        }

        #endregion // IFullSerializable
    }
}

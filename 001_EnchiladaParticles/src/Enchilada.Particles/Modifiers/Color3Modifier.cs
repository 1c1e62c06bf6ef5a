using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    /// <summary>
    /// Interpolates RGB through three colors on the same two-segment age curve as Alpha3Modifier.
    /// The vertex alpha passes through unchanged, so alpha can be driven by a separate modifier.
    /// </summary>
    public class Color3Modifier : IParticleModifier, IFullSerializable
    {
        private Color initialColor;
        private Color medianColor;
        private Color finalColor;
        private float medianAge; // normalized median age

        public Color InitialColor { get { return initialColor; } set { initialColor = value; } }

        public Color MedianColor { get { return medianColor; } set { medianColor = value; } }

        public Color FinalColor { get { return finalColor; } set { finalColor = value; } }
        
        /// <summary>
        /// The median age must be beween 0 and 1. 
        /// </summary>
        public float MedianAge { get { return medianAge; } set { medianAge = value; } }

        /// <summary>
        /// Constructs a <see cref="Color3Modifier"/>
        /// </summary>
        public Color3Modifier()
        {
        }

        /// <param name="initialColor">Color (alpha is ignored) at the start of the system lifetime</param>
        /// <param name="medianColor">Color (alpha is ignored) at the median point in the system lifetime</param>
        /// <param name="finalColor">Color (alpha is ignored) at the end of the system lifetime</param>
        /// <param name="medianAge">Normalized value between 0 and 1 representing as 0 as start of lifetime and 1 is end of lifetime.
        /// This represens the percentage of time when the system should have the median color.</param>
        public Color3Modifier(Color initialColor, Color medianColor, Color finalColor, float medianAge)
        {
            InitialColor = initialColor; 
            FinalColor = finalColor; 
            MedianColor = medianColor; 
            MedianAge = medianAge;
        }

        /// <summary>
        /// Modifies the current <see cref="Color"/> of the specified particle by linearly interpolating a color between the start,
        /// median, and end colors. The transition from start to median and median to end occurs when user specified ages are reached.
        /// </summary>
        /// <param name="vertex">The <see cref="ParticleVertex"/> to update.</param>
        /// <param name="currentTime">The current time, in seconds.</param>
        /// <param name="elapsedTime">The time elapsed since the last update.</param>
        /// <param name="duration">The amount time, in seconds, that the particle system should last.</param>
        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            // All three endpoints carry the vertex's current alpha, so Lerp between them returns
            // that same alpha and only RGB changes. Any alpha held in the stored colors never
            // reaches the vertex.
            Color c0 = new Color(InitialColor, vertex.Color.A);

            Color c1 = new Color(MedianColor, vertex.Color.A);

            Color c2 = new Color(FinalColor, vertex.Color.A);
            
            float particleAge = (currentTime - vertex.Time) / duration; // normalized age
            // Strict less-than sends age == MedianAge to the second branch, where r = 0 yields
            // MedianColor.
            if (particleAge < MedianAge)
            {
                float r = particleAge / MedianAge;
                vertex.Color = Color.Lerp(c0, c1, r);
            }
            else
            {
                // Same remap as the first branch. MedianAge 0.4 and age 0.7 give r = 0.3 / 0.6 =
                // 0.5, halfway from median to final.
                float r = (particleAge - MedianAge) / (1 - MedianAge);
                vertex.Color = Color.Lerp(c1, c2, r);
            }
        }

        #region IFullSerializable

        /// <summary>
        /// Serialize this object. 
        /// </summary>
        /// <param name="info"></param>
        public void GetObjectData(SerializationData info)
        {
            // Only RGB is stored, as a Vector3. The lost alpha has no effect because Apply
            // replaces it with the vertex alpha.
            Vector3 initC = initialColor.ToVector3(); SerializationHelper.SerializeFieldOrEnum(ref initC, info, "InitialColor");
            Vector3 medianC = medianColor.ToVector3(); SerializationHelper.SerializeFieldOrEnum(ref medianC, info, "MedianColor");
            Vector3 finalC = finalColor.ToVector3(); SerializationHelper.SerializeFieldOrEnum(ref finalC, info, "FinalColor");
            SerializationHelper.SerializeFieldOrEnum(ref medianAge, info, "MedianAge");
        }

        /// <summary>
        /// Initialize this instance based on serialized data. 
        /// </summary>
        /// <param name="info">Data used to deserialize this instance.</param>
        public void SetObjectData(SerializationData info)
        {
            // Keys must match those written in GetObjectData.
            initialColor = new Color(SerializationHelper.DeserializeField<Vector3>(info, "InitialColor"));
            medianColor = new Color(SerializationHelper.DeserializeField<Vector3>(info, "MedianColor"));
            finalColor = new Color(SerializationHelper.DeserializeField<Vector3>(info, "FinalColor"));
            medianAge = SerializationHelper.DeserializeField<float>(info, "MedianAge");
        }

        #endregion // IFullSerializable
    }
}

using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    /// <summary>
    /// The Size3Modifier takes a Vector3 whose three values represent three different phases of the particle life.
    /// This is combined with an age at which the particle should make the transition between two of the stages.
    /// Modifies the size of a particle over time, so that the following graph is shown;
    /// X = InitialSize, Y = MedianSize, Z = FinalSize, and W = MedianAge
    ///
    /// Y |
    ///   |                  *
    ///   |           *     | |
    ///   |          | |   | | |
    /// X |---*      | |   | | |-*
    ///   |___ ______|_|___|_|_|_ _ Z
    ///      W     |
    ///            |d
    ///
    /// Where d is duration, the age of the particle when it dies
    /// </summary>
    public class Size3Modifier : IParticleModifier, IFullSerializable
    {
        private float initialSize;
        private float medianSize;
        private float finalSize;
        private float medianAge;

        /// <summary>
        /// The size of the particle in the beginning age
        /// </summary>
        public float InitialSize { get { return initialSize; } set { initialSize = value; } }

        /// <summary>
        /// The size of the particle in the median age
        /// </summary>
        public float MedianSize { get { return medianSize; } set { medianSize = value; } }

        /// <summary>
        /// The size of the particle in the final age
        /// </summary>
        public float FinalSize { get { return finalSize; } set { finalSize = value; } }

        /// <summary>
        /// The age between the InitialSize and FinalSize
        /// </summary>
        public float MedianAge { get { return medianAge; } set { medianAge = value; } }

        public Size3Modifier()
        {
        }

        public Size3Modifier(float initialSize, float medianSize, float finalSize, float medianAge)
        {
            InitialSize = initialSize;
            FinalSize = finalSize;
            MedianSize = medianSize;
            MedianAge = medianAge;
        }
        
        /// <summary>
        /// Interpolates linearly from InitialSize to MedianSize up to MedianAge, then from
        /// MedianSize to FinalSize at duration. Expects 0 &lt; MedianAge &lt; duration. Ages past
        /// duration are not clamped and extrapolate beyond FinalSize. Example: Initial 1, Median 4,
        /// Final 0, MedianAge 2, duration 6. Age 1 gives 1 + 3 * 0.5 = 2.5, and age 4 gives 4 - 4 *
        /// (2 / 4) = 2.
        /// </summary>
        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            // Age counts from the time stamp stored on the vertex, not from elapsed.
            float age = currentTime - vertex.Time;
            float percentage;
            float newSize;

            // With MedianAge 0 the first phase is skipped, since a non-negative age always takes
            // the second branch.
            if (age < MedianAge)
            {
                percentage = age/MedianAge;
                newSize = InitialSize + ((MedianSize - InitialSize)*percentage);
                vertex.Size = newSize;
            }
            else
            {
                // Divides by duration - MedianAge, so duration equal to MedianAge gives an
                // infinite or NaN size.
                percentage = (age - MedianAge)/(duration - MedianAge);
                newSize = MedianSize + ((FinalSize - MedianSize)*percentage);
                vertex.Size = newSize;
            }
        }

        /// <summary>
        /// Key names here must match SetObjectData exactly, or saved values will not load.
        /// </summary>
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref this.initialSize, info, "InitialSize");
            SerializationHelper.SerializeFieldOrEnum(ref this.medianSize, info, "MedianSize");
            SerializationHelper.SerializeFieldOrEnum(ref this.finalSize, info, "FinalSize");
            SerializationHelper.SerializeFieldOrEnum(ref this.medianAge, info, "MedianAge");
        }

        public void SetObjectData(SerializationData info)
        {
            this.initialSize = SerializationHelper.DeserializeField<float>(info, "InitialSize");
            this.medianSize = SerializationHelper.DeserializeField<float>(info, "MedianSize");
            this.finalSize = SerializationHelper.DeserializeField<float>(info, "FinalSize");
            this.medianAge = SerializationHelper.DeserializeField<float>(info, "MedianAge");
        }
    }
}

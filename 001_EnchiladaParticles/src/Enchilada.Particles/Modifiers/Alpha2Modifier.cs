/*
 * Fades each particle's alpha linearly from InitialAlpha to FinalAlpha over its lifetime and
 * writes the result into the vertex color as a byte; only the two alpha values are serialized.
 */
using BraveTo.SunBurn.Framework.System.Serialization;
namespace Enchilada.Particles.Modifiers
{
    public class Alpha2Modifier : IParticleModifier, IFullSerializable
    {
        private float initialAlpha;
        private float finalAlpha;
        public float InitialAlpha { get { return initialAlpha; } set { initialAlpha = value; } }
        public float FinalAlpha { get { return finalAlpha; } set { finalAlpha = value; } }
        public Alpha2Modifier() { }
        public Alpha2Modifier(float initialAlpha, float finalAlpha)
        {
            InitialAlpha = initialAlpha;
            FinalAlpha = finalAlpha;
        }
        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            var age = currentTime - vertex.Time;
            // Fraction of the lifetime elapsed since the vertex's birth time; it is not clamped,
            // so an age past duration carries the fade beyond FinalAlpha.
            var lerpAmount = age / duration;
            // Alphas are expected in 0..1 and scaled to 0..255; for example, 1 to 0 at half life
            // gives 255 * 0.5 = 127.5, which the cast truncates to 127.
            vertex.Color.A = (byte)(255.0f * (InitialAlpha + (FinalAlpha - InitialAlpha) * lerpAmount));
        }

        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref this.initialAlpha, info, "InitialAlpha");
            SerializationHelper.SerializeFieldOrEnum(ref this.finalAlpha, info, "FinalAlpha");
        }

        public void SetObjectData(SerializationData info)
        {
            this.initialAlpha = SerializationHelper.DeserializeField<float>(info, "InitialAlpha");
            this.finalAlpha = SerializationHelper.DeserializeField<float>(info, "FinalAlpha");
        }
    }
}

/*
 * Blends each particle's RGB linearly from InitialColor to FinalColor over its lifetime and leaves
 * its current alpha untouched, so it can run alongside an alpha modifier in either order.
 */
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;
namespace Enchilada.Particles.Modifiers
{
    public class Color2Modifier : IParticleModifier, IFullSerializable
    {
        private Color initialColor;
        private Color finalColor;

        public Color InitialColor { get { return initialColor; } set { initialColor = value; } }
        public Color FinalColor { get { return finalColor; } set { finalColor = value; } }
        public Color2Modifier() { }
        public Color2Modifier(Color initialColor, Color finalColor)
        {
            InitialColor = initialColor;
            FinalColor = finalColor;
        }

        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            var age = currentTime - vertex.Time;
            // Age over duration: 0 at birth and 1 at the end of the lifetime.
            var lerpAmount = age / duration;
            // Both endpoints take the vertex's current alpha, so the lerp changes only the color
            // channels.
            var start = new Color(InitialColor, (int)vertex.Color.A);
            var end = new Color(FinalColor, (int)vertex.Color.A);
            vertex.Color = Color.Lerp(start, end, lerpAmount);
        }

        public void GetObjectData(SerializationData info)
        {
            // Saved as Vector3, which drops alpha; Apply never reads the stored colors' alpha, so
            // it loses nothing it depends on.
            var sInitialColor = initialColor.ToVector3();
            var sFinalColor = finalColor.ToVector3();
            SerializationHelper.SerializeFieldOrEnum(ref sInitialColor, info, "InitialColor");
            SerializationHelper.SerializeFieldOrEnum(ref sFinalColor, info, "FinalColor");
        }

        public void SetObjectData(SerializationData info)
        {
            this.initialColor = new Color(SerializationHelper.DeserializeField<Vector3>(info, "InitialColor"));
            this.finalColor = new Color(SerializationHelper.DeserializeField<Vector3>(info, "FinalColor"));
        }
    }
}

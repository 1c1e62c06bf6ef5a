/*
 * Adds a random acceleration to each particle's velocity, scaled by the frame's elapsed time.
 */
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;
using System;
namespace Enchilada.Particles.Modifiers
{
    public class RandomForceModifier : IParticleModifier, IFullSerializable
    {
        private Vector3Range range;
        private Vector3 particleForce;

        public Vector3Range Range { get { return range; } set { range = value; } }

        public RandomForceModifier() { }
        public RandomForceModifier(Vector3Range range) { this.range = range; }

        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            // A new force is drawn only on the first vertex of each four-vertex particle and kept
            // in a field for the other three, so this relies on vertices arriving in index order.
            if (index % 4 == 0) particleForce = range.NextValue();
            // For example, a force of (0, 2, 0) with elapsedTime 0.5 adds 1 to the Y velocity.
            vertex.Velocity = vertex.Velocity + particleForce * elapsedTime;
        }

        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref this.range, info, "Range");
        }

        public void SetObjectData(SerializationData info)
        {
            this.range = SerializationHelper.DeserializeField<Vector3Range>(info, "Range");
        }
    }
}

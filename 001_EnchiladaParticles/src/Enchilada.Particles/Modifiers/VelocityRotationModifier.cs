/*
 * Turns each particle to follow its velocity by setting only the Z rotation, computed from the
 * normalized velocity direction; it has no settings, so its serialization methods read and write
 * nothing.
 */
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;
using System;
namespace Enchilada.Particles.Modifiers
{
    public class VelocityRotationModifier : IParticleModifier, IFullSerializable
    {
        public VelocityRotationModifier() { }
        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsedTime, float duration)
        {
            // Compute rotation
            var vectorToObject = vertex.Velocity;
            var worldUp = Vector3.Up;
            vectorToObject.Normalize();
            worldUp.Normalize();
            var at = Vector3.Cross(worldUp, vectorToObject);
            var up = Vector3.Cross(vectorToObject, at);

            var lam = 1.57079637f + (float)Math.Atan2(vectorToObject.Y, -vectorToObject.Z);
            // Angle between the direction and the YZ plane: velocity (1, 0, 0) gives pi/2, and (0,
            // 1, 0) gives 0.
            var lam1 = (float)Math.Atan2(vectorToObject.X, Math.Sqrt(vectorToObject.Y * vectorToObject.Y + vectorToObject.Z * vectorToObject.Z));
            var lam2 = 0.0f;
            vertex.Rotation = new Vector3(0.0f, 0.0f, lam1);
        }

        public void GetObjectData(SerializationData info)
        {
        }

        public void SetObjectData(SerializationData info)
        {
        }
    }
}

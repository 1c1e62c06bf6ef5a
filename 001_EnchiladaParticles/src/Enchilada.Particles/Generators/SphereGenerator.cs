/*
 * Places each new particle at a random point on or inside a sphere around the world translation,
 * after filling its colour, size, velocity and rotation from the emitter's initial ranges. The
 * radius and surface flag come from the constructor or from SetObjectData, which reads the same
 * keys that GetObjectData writes.
 */
using System;
using Enchilada.Particles.Extensions;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Generators
{
    /// <summary>
    /// Positions the vertices in a sphere shape.
    /// </summary>
    public class SphereGenerator : IParticleGenerator, IFullSerializable
    {
        /// <summary>
        /// Shared by every instance, so all sphere generators draw from one random sequence.
        /// </summary>
        static Random r = new Random();

        private float radius;
        private bool surface;

        public SphereGenerator()
        {
        }

        public SphereGenerator(float radius, bool surface)
        {
            this.radius = radius;
            this.surface = surface;
        }
        
        public void Generate(ref Matrix world, ParticleEmitter emitter, ref ParticleVertex vertex)
        {
            vertex.Color = emitter.InitialColor.NextValue();
            vertex.Size = emitter.InitialSize.NextValue();
            vertex.Velocity = emitter.InitialVelocity.NextValue();
            vertex.Rotation = emitter.InitialRotation.NextValue();

            // A random point in the cube from -1 to 1 on each axis, normalized to a unit
            // direction.
            Vector3 direction = r.NextVector3(-Vector3.One, Vector3.One);
            direction.Normalize();
            // With surface set, every offset has length radius; otherwise it is a random length up
            // to radius, so radius 2 gives a point on or within 2 units.
            float distance = radius;
            if (!surface)
            {
                distance = r.NextFloat(0, radius);
            }
            Vector3 position = direction*distance;
            
            vertex.Position = world.Translation + position;
        }

        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref this.radius, info, "Radius");
            SerializationHelper.SerializeFieldOrEnum(ref this.surface, info, "Surface");
        }

        public void SetObjectData(SerializationData info)
        {
            this.radius = SerializationHelper.DeserializeField<float>(info, "Radius");
            this.surface = SerializationHelper.DeserializeField<bool>(info, "Surface");
        }
    }
}

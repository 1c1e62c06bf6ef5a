using Enchilada.Particles.Extensions;
using System;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Generators
{
    /// <summary>
    /// Generates particle vertices in a box distribution.
    /// </summary>
    public class BoxGenerator : IParticleGenerator, IFullSerializable
    {

        private static Random r = new Random();
        private Vector3 boxSize;

        public BoxGenerator()
        {
        }

        public BoxGenerator(Vector3 boxSize)
        {
            this.boxSize = boxSize;
        }

        public Vector3 BoxSize { get { return boxSize; } set { boxSize = value; } }

        /// <summary>
        /// Initializes a new particle vertex.
        /// </summary>
        /// <param name="vertex">The new <see cref="ParticleVertex"/>.</param>
        public void Generate(ref Matrix world, ParticleEmitter emitter, ref ParticleVertex vertex)
        {
            vertex.Color = emitter.InitialColor.NextValue();
            vertex.Size = emitter.InitialSize.NextValue();
            vertex.Velocity = emitter.InitialVelocity.NextValue();
            vertex.Rotation = emitter.InitialRotation.NextValue();
            Vector3 rp = r.NextVector3(Vector3.Zero, boxSize) - (boxSize / 2.0f);
            vertex.Position = world.Translation + rp;
        }

        #region IFullSerializable

        /// <summary>
        /// Serialize this object. 
        /// </summary>
        /// <param name="info"></param>
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref boxSize, info, "BoxSize");
        }

        /// <summary>
        /// Initialize this instance based on serialized data. 
        /// </summary>
        /// <param name="info">Data used to deserialize this instance.</param>
        public void SetObjectData(SerializationData info)
        {
            boxSize = SerializationHelper.DeserializeField<Vector3>(info, "BoxSize");
        }

        #endregion // IFullSerializable
    }
}

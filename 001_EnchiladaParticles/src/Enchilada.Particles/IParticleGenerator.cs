using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles
{
    /// <summary>
    /// Responsible for setting the initial position of the vertices within the particle model
    /// </summary>
    public interface IParticleGenerator 
    {
        /// <summary>
        /// Generates a particle
        /// </summary>
        /// <param name="emitter">the emitter the particle will be attached to</param>
        /// <param name="vertex">particle data</param>
        void Generate(ref Matrix world, ParticleEmitter emitter, ref ParticleVertex vertex);
    }
}

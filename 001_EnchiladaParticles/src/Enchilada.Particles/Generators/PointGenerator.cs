using BraveTo.SunBurn.Framework.Primitives;

namespace Enchilada.Particles.Generators
{
    /// <summary>
    /// Positions all the vertices in the same place. This is usually in the World position.
    /// All Particles will have the same position, use modifiers to move them.
    /// </summary>
    public class PointGenerator : IParticleGenerator
    {
        public PointGenerator()
        {
        }
        
        /// <summary>
        /// Only the translation of world is read, so its rotation and scale never affect where
        /// particles start.
        /// </summary>
        public void Generate(ref Matrix world, ParticleEmitter emitter, ref ParticleVertex vertex)
        {
            vertex.Color = emitter.InitialColor.NextValue();
            vertex.Size = emitter.InitialSize.NextValue();
            vertex.Velocity = emitter.InitialVelocity.NextValue();
            vertex.Rotation = emitter.InitialRotation.NextValue();
            // Every particle starts on the same point; velocity and modifiers spread them.
            vertex.Position = world.Translation;
        }
    }
}

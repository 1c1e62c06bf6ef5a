namespace Enchilada.Particles
{
    /// <summary>
    /// Responsible for altering a particle's properties over time.
    /// </summary>
    public interface IParticleModifier
    {
        /// <summary>
        /// Applies the modifier to the particle.
        /// </summary>
        /// <param name="index">1-4 index, 4 indices per particle</param>
        /// <param name="vertex">particle data</param>
        /// <param name="duration">particle life</param>
        void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsed, float duration);
    }
}

namespace Enchilada.Particles
{
    /// <summary>
    /// Signature for a callback when a particle is altered.
    /// </summary>
    /// <param name="index">1-4 index, 4 indices per particle</param>
    /// <param name="vertex">particle data</param>
    /// <param name="duration">particle life</param>
    public delegate void ParticleModifier(int index, ref ParticleVertex vertex, float currentTime, float elapsed, float duration);
}

namespace Enchilada.Particles
{
    /// <summary>
    /// Interface for receiving particle events. Used by ParticleEmitter to forward events to all attached modifiers, that
    /// implement this interface
    /// </summary>
    public interface IRecieveEvents
    {
        /// <summary>
        /// Unlike IParticleModifier.Apply, Create and Die receive no elapsed time.
        /// </summary>
        void Create(int index, ref ParticleVertex vertex, float currentTime, float duration);
        void Die(int index, ref ParticleVertex vertex, float currentTime, float duration);
    }
}

namespace Enchilada.Particles
{
    /// <summary>
    /// This enum defines how particles should be generated over time from the Emitter.
    /// This is used by ParticleEmitters to determine if and when they should be released.
    /// </summary>
    public enum TriggerMode
    {
        /// <summary>
        /// Emits particles continuous
        /// </summary>
        Continuous,
        /// <summary>
        /// Emits particles exactly one time, within the emitter time to life
        /// </summary>
        Burst,
        /// <summary>
        /// Emits particles periodically for the specified quantity
        /// </summary>
        BurstRepeat,
        /// <summary>
        /// Emits particles in random bursts of the specified quantity
        /// </summary>
        BurstRandom
    }
}

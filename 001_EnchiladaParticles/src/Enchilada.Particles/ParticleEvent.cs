namespace Enchilada.Particles
{
    /// <summary>
    /// Describes the type of particle event
    /// </summary>
    public enum ParticleEvent
    {
        /// <summary>
        /// Update is the zero value, the default for an unset event.
        /// </summary>
        Update = 0,
        Create,
        Die
    }
}

namespace Enchilada.Particles
{
    /// <summary>
    /// Determines how the Emitters render into the scene
    /// </summary>
    public enum BlendMode
    {
        /// <summary>
        /// Zero value, so an unset BlendMode renders opaque.
        /// </summary>
        Opaque = 0,
        AlphaBlend,
        NonPremultiplied,
        Additive
    }
}

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    /// <summary>
    /// Platform implementations supply the name; nothing else is exposed here.
    /// </summary>
    public abstract class EffectTechnique
    {
        /// <summary>
        /// Gets the name of the technique.
        /// </summary>
        /// <value>The name.</value>
        public abstract string Name { get; }
    }
}

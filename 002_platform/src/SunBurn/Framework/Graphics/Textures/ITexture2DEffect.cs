using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Textures {
    /// <summary>
    /// Specifies the requirements of an effect that can have a 2D texture set.
    /// </summary>
    public interface ITexture2DEffect {
        /// <summary>
        /// Gets or sets a 2D texture to be used on an effect.
        /// </summary>
        Texture2D Texture { get; set; }
    }
}

using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Sprites {
    /// <summary>
    /// Specifies the requirements of a sprite effect.
    /// </summary>
    public interface ISpriteEffect {
        /// <summary>
        /// Gets or sets the projection to use for this sprite effect.
        /// </summary>
        /// <remarks>
        /// Typically orthographic.
        /// </remarks>
        Matrix Projection { get; set; }
    }
}

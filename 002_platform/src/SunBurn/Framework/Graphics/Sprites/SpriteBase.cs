using BraveTo.SunBurn.Framework.Primitives;
using XnaMatrix = BraveTo.SunBurn.Framework.Primitives.Matrix;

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
        XnaMatrix Projection { get; set; }
    }
}

using XnaVector2 = BraveTo.SunBurn.Framework.Primitives.Vector2;
using XnaVector3 = BraveTo.SunBurn.Framework.Primitives.Vector3;
using XnaVector4 = BraveTo.SunBurn.Framework.Primitives.Vector4;

namespace BraveTo.SunBurn.Framework.Graphics.Sprites {
    /// <summary>
    /// Specifies the requirements of an object that can be converted into a sprite.
    /// </summary>
    public interface ISpriteConvertible {
        /// <summary>
        /// Instructs the convertible to provide its sprite representation including size,
        /// position, and other necessary graphical details.
        /// </summary>
        /// <param name="sprite">Sprite object to initialize.</param>
        /// <param name="spriteCorner">Corner to the sprite's position.</param>
        void SetData(Sprite sprite, ref XnaVector2 spriteCorner);

        /// <summary>
        /// Instructs the convertible to provide its sprite representation including size,
        /// position, and other necessary graphical details.
        /// </summary>
        /// <param name="sprite">Sprite object to initialize.</param>
        /// <param name="spriteCorner">Corner to the sprite's position.</param>
        /// <param name="projectionScale">Projection scale-- the reciprocal of sprite batch dimensions.</param>
        /// <param name="projectionOffset">Projection offset (-1 for x, and 1 for y.)</param>
        void SetData(Sprite sprite, ref XnaVector2 spriteCorner, ref XnaVector2 projectionScale, ref XnaVector2 projectionOffset);
    }
}

using BraveTo.SunBurn.Framework.Primitives;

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
        void SetData(Sprite sprite, ref Vector2 spriteCorner);

        /// <summary>
        /// Instructs the convertible to provide its sprite representation including size,
        /// position, and other necessary graphical details.
        /// </summary>
        /// <param name="sprite">Sprite object to initialize.</param>
        /// <param name="spriteCorner">Corner to the sprite's position.</param>
        /// <param name="projectionScale">Projection scale-- the reciprocal of sprite batch dimensions.</param>
        /// <param name="projectionOffset">Projection offset (-1 for x, and 1 for y.)</param>
        void SetData(Sprite sprite, ref Vector2 spriteCorner, ref Vector2 projectionScale, ref Vector2 projectionOffset);
    }
}

using BraveTo.SunBurn.Framework.Graphics.Buffers.Formats;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

namespace GameLibrary
{
    /// <summary>
    /// The framework's immediate sprite renderer, drawing text with the font texture's sprite effect.
    /// </summary>
    public class SpriteBatch : SpriteImmediateRenderer<VertexPositionColorTexture>
    {
        /// <summary>
        /// Draws a line of text at its unscaled size, its upper left corner at the position.
        /// </summary>
        public void DrawText( Font font, string text, Vector2 position, Color color )
        {
            DrawText( font, font.Texture.GetEffect<SpriteEffect>(), text, position, color, Vector2.One, 0f );
        }
    }
}

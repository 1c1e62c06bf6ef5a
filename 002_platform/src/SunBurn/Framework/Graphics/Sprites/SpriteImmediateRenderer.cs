using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Sprites
{
    /// <summary>
    /// Immediate mode renderer for 2d sprites.
    /// </summary>
    public class SpriteImmediateRenderer<T> where T : struct, ISpriteConvertible, IVertexFormat
    {
        /// <summary>
        /// Sprites queued by Draw and DrawText wait here until End uploads and clears them.
        /// </summary>
        private readonly SpritePooledCollection _Sprites = new SpritePooledCollection();
        private readonly SpriteBuffer<T> _SpriteBuffer = new SpriteBuffer<T>();

        private SpriteSortMode _SortMode;
        private BlendState _BlendState;
        private SamplerState _SamplerState;
        private DepthStencilState _DepthStencilState;
        private RasterizerState _RasterizerState;

        /// <summary>
        /// Begins a drawing operation.
        /// </summary>
        /// <param name="sortMode">Mode used to sort the sprites. Specify deferred to ignore.</param>
        public void Begin(SpriteSortMode sortMode)
        {
            // Begin only records state and touches no device. It does not clear the queue, so
            // sprites drawn since the last End are still included.
            _SortMode = sortMode;
            // Defaults are alpha blending, linear clamped sampling, no depth test and no culling.
            // With no culling, flipped or negative-size sprites still show.
            _BlendState = BlendState.AlphaBlend;
            _SamplerState = SamplerState.LinearClamp;
            _DepthStencilState = DepthStencilState.None;
            _RasterizerState = RasterizerState.CullNone;
        }

        /// <summary>
        /// Begins a drawing operation.
        /// </summary>
        /// <param name="sortMode">Mode used to sort the sprites.</param>
        /// <param name="blendState">States used during blending.</param>
        public void Begin(SpriteSortMode sortMode, BlendState blendState)
        {
            _SortMode = sortMode;
            _BlendState = blendState;
            _SamplerState = SamplerState.LinearClamp;
            _DepthStencilState = DepthStencilState.None;
            _RasterizerState = RasterizerState.CullNone;
        }

        /// <summary>
        /// Begins a drawing operation.
        /// </summary>
        /// <param name="sortMode">Mode used to sort the sprites.</param>
        /// <param name="blendState">States used during blending.</param>
        /// <param name="samplerState">States used for texture sampling.</param>
        /// <param name="depthStencilState">States used for depth/stencil comparisons.</param>
        /// <param name="rasterizerState">States used for culling and fill.</param>
        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState,
                          DepthStencilState depthStencilState, RasterizerState rasterizerState)
        {
            _SortMode = sortMode;
            _BlendState = blendState;
            _SamplerState = samplerState;
            _DepthStencilState = depthStencilState;
            _RasterizerState = rasterizerState;
        }

        /// <summary>
        /// Draw a sprite without a texture, using the passed effect.
        /// </summary>
        /// <param name="effect">Effect used to render this sprite.</param>
        /// <param name="position">Specifies the position of the sprite (the center or top left, based on centerOrigin).</param>
        /// <param name="size">Specifies the size of the sprite.</param>
        /// <param name="color">Specifies a color blend. Use Color.White for no change.</param>
        /// <param name="centerOrigin">True to draw the sprite from it's center, false to draw from the lower left corner.</param>
        public void Draw(Effect effect, Vector2 position, Vector2 size, Color color, bool centerOrigin)
        {
            Sprite sprite = _Sprites.AddNew();
            sprite.Set(effect, position, size, Vector2.Zero, color, centerOrigin);
        }

        /// <summary>
        /// Draw a sprite without a texture, using the passed effect.
        /// </summary>
        /// <param name="effect">Effect used to render this sprite.</param>
        /// <param name="position">Specifies the position of the sprite (the center or top left, based on centerOrigin).</param>
        /// <param name="size">Specifies the size of the sprite.</param>
        /// <param name="color">Specifies a color blend. Use Color.White for no change.</param>
        /// <param name="layerDepth">Draw depth of the sprite, lower values are on top of higher values given the same effect.</param>
        /// <param name="centerOrigin">True to draw the sprite from it's center, false to draw from the lower left corner.</param>
        public void Draw(Effect effect, Vector2 position, Vector2 size, Color color, float layerDepth, bool centerOrigin)
        {
            Sprite sprite = _Sprites.AddNew();
            sprite.Set(effect, position, size, Vector2.Zero, color, centerOrigin);
            // Assigned after Set, so this depth overrides whatever Set leaves in LayerDepth.
            sprite.LayerDepth = layerDepth;
        }

        /// <summary>
        /// Draw a sprite without a texture, using the passed effect.
        /// </summary>
        /// <param name="effect">Effect used to render this sprite.</param>
        /// <param name="position">Specifies the position of the sprite (the center or top left, based on centerOrigin).</param>
        /// <param name="size">Specifies the size of the sprite.</param>
        /// <param name="rotation">Radians describing clockwise rotation.</param>
        /// <param name="origin">Normalized (0-1) origin of the sprite.</param>
        /// <param name="color">Specifies a color blend. Use Color.White for no change.</param>
        /// <param name="layerDepth">Draw depth of the sprite, lower values are on top of higher values given the same effect.</param>
        /// <param name="uvPosition">Specifies the position into the texture at which to begin UV sampling.</param>
        /// <param name="uvSize">Specifies the size of the region used to sample the texture.</param>
        /// <param name="centerOrigin">True to draw the sprite from it's center, false to draw from the lower left corner.</param>
        public void Draw(Effect effect, Vector2 position, Vector2 size, float rotation, Vector2 origin, Color color, float layerDepth, Vector2 uvPosition, Vector2 uvSize, bool centerOrigin)
        {
            Sprite sprite = _Sprites.AddNew();
            sprite.Set(effect, position, size, origin, color, centerOrigin);
            sprite.Rotation = rotation;
            sprite.LayerDepth = layerDepth;
            sprite.UVPosition = uvPosition;
            sprite.UVSize = uvSize;
        }

        /// <summary>
        /// Draw a sprite using the passed effect.
        /// </summary>
        /// <param name="effect">Effect used to render this sprite.</param>
        /// <param name="texture">Texture applied to this sprite.</param>
        /// <param name="position">Specifies the position of the sprite (the center or top left, based on centerOrigin).</param>
        /// <param name="color">Specifies a color blend. Use Color.White for no change.</param>
        /// <param name="centerOrigin">True to draw the sprite from it's center, false to draw from the lower left corner.</param>
        public void Draw(Effect effect, Texture2D texture, Vector2 position, Color color, bool centerOrigin)
        {
            Sprite sprite = _Sprites.AddNew();
            // Vector2.One goes in the scale slot, so the texture draws at unit scale.
            sprite.Set(effect, texture, position, Vector2.One, Vector2.Zero, color, centerOrigin);
        }

        /// <summary>
        /// Draw a sprite using the passed effect.
        /// </summary>
        /// <param name="effect">Effect used to render this sprite.</param>
        /// <param name="texture">Texture applied to this sprite.</param>
        /// <param name="position">Specifies the position of the sprite (the center or top left, based on centerOrigin).</param>
        /// <param name="color">Specifies a color blend. Use Color.White for no change.</param>
        /// <param name="layerDepth">Draw depth of the sprite, lower values are on top of higher values given the same effect.</param>
        /// <param name="centerOrigin">True to draw the sprite from it's center, false to draw from the lower left corner.</param>
        public void Draw(Effect effect, Texture2D texture, Vector2 position, Color color, float layerDepth, bool centerOrigin)
        {
            Sprite sprite = _Sprites.AddNew();
            sprite.Set(effect, texture, position, Vector2.One, Vector2.Zero, color, centerOrigin);
            sprite.LayerDepth = layerDepth;
        }

        /// <summary>
        /// Draw a sprite using the passed effect.
        /// </summary>
        /// <param name="effect">Effect used to render this sprite.</param>
        /// <param name="texture">Texture applied to this sprite.</param>
        /// <param name="position">Specifies the position of the sprite (the center or top left, based on centerOrigin).</param>
        /// <param name="scale">Specifies a scaling factor of the sprite.</param>
        /// <param name="rotation">Radians describing counter-clockwise rotation about the center.</param>
        /// <param name="origin">Center of scaling and rotation, in pixels of the texture, or of the source rectangle when one is given.</param>
        /// <param name="color">Specifies a color blend. Use Color.White for no change.</param>
        /// <param name="layerDepth">Draw depth of the sprite, lower values are on top of higher values given the same effect.</param>
        /// <param name="sourceRectangle">If defined, sample from this texture rectangle.</param>
        /// <param name="centerOrigin">True to draw the sprite from it's center, false to draw from the lower left corner.</param>
        /// <param name="flipHorizontal">True to flip the sprite about the UV horizontal axis.</param>
        /// <param name="flipVertical">True to flip the sprite about the UV vertical axis.</param>
        public void Draw
            (
                Effect effect,
                Texture2D texture,
                Vector2 position,
                Vector2 scale,
                float rotation,
                Vector2 origin,
                Color color,
                float layerDepth,
                Rectangle? sourceRectangle,
                bool centerOrigin,
                bool flipHorizontal,
                bool flipVertical
            )
        {
            Sprite sprite = _Sprites.AddNew();
            sprite.Set(effect, texture, position, scale, origin, color, centerOrigin);
            sprite.Rotation = rotation;
            sprite.LayerDepth = layerDepth;
            if (sourceRectangle != null)
            {
                var source = sourceRectangle.Value;
                // A source rectangle replaces the size with its pixel size times scale. For
                // example, a 32x16 rectangle at scale (2,2) gives a 64x32 sprite.
                sprite.Size.X = source.Width*scale.X;
                sprite.Size.Y = source.Height*scale.Y;
                // The pixel origin is normalised to 0-1 against the rectangle. For example, origin
                // (16,8) on a 32x16 rectangle gives (0.5,0.5). A zero width or height gives an
                // infinite or NaN origin.
                sprite.Origin.X = origin.X/source.Width;
                sprite.Origin.Y = origin.Y/source.Height;
                sprite.SetUVsBasedOnTexture(texture, source.X, source.Y, source.Right, source.Bottom);
            }
            // Flipping runs after the source rectangle, so it mirrors the chosen region rather
            // than the whole texture.
            if (flipHorizontal)
            {
                // The UV start moves to the far edge and the size is negated, so sampling runs
                // backwards over the same span. For example, U 0.25 with size 0.5 becomes U 0.75
                // with size -0.5.
                sprite.UVPosition.X += sprite.UVSize.X;
                sprite.UVSize.X *= -1;
            }
            if (flipVertical)
            {
                sprite.UVPosition.Y += sprite.UVSize.Y;
                sprite.UVSize.Y *= -1;
            }
        }

        /// <summary>
        /// Draw basic text to the screen. WriteText from the font class may provide further utility. 
        /// </summary>
        /// <param name="text">Text to draw.</param>
        /// <param name="position">Position of the upper left corner.</param>
        /// <param name="color">Color of the font.</param>
        /// <param name="scale">Scale for each text pixel location.</param>
        /// <param name="depth">Draw depth of the text, lower values are on top of higher values given the same effect.</param>
        public void DrawText(Font font, Effect effect, string text, Vector2 position, Color color, Vector2 scale, float depth)
        {
            // The font writes its glyph sprites into the same queue, so text is sorted and drawn
            // with the other sprites at End.
            font.WriteText(_Sprites, effect, text, position, color, scale, depth);
        }

        /// <summary>
        /// Finishes immediate rendering, with a custom projection matrix.
        /// </summary>
        /// <param name="customProjection">Pixel to clip space transform for this drawing operation.</param>
        public void End(Matrix customProjection)
        {
            // Device state is applied before upload and draw, so the states from the last Begin
            // cover the whole batch.
            GraphicsDevice device = Platform.Instance.GraphicsDevice;

            device.BlendState = _BlendState;
            device.DepthStencilState = _DepthStencilState;
            device.RasterizerState = _RasterizerState;
            device.SetSamplerState(_SamplerState, 0);
            // The sort mode recorded at Begin is handed to the buffer with the queued sprites.
            _SpriteBuffer.SetData(_Sprites, _SortMode);
            _SpriteBuffer.Draw(customProjection, _SamplerState);
            // The queue is cleared only after drawing. If anything above throws, the sprites stay
            // queued and go out with the next End.
            _Sprites.Clear();
        }

        /// <summary>
        /// Finishes immediate rendering.
        /// </summary>
        public void End()
        {
            GraphicsDevice device = Platform.Instance.GraphicsDevice;

            device.BlendState = _BlendState;
            device.DepthStencilState = _DepthStencilState;
            device.RasterizerState = _RasterizerState;
            device.SetSamplerState(_SamplerState, 0);
            // Same sequence as End(Matrix), but the buffer draws with its own projection.
            _SpriteBuffer.SetData(_Sprites, _SortMode);
            _SpriteBuffer.Draw(_SamplerState);
            _Sprites.Clear();
        }
    }
}

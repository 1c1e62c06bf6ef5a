using System;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Sprites
{
    /// <summary>
    /// A representation of a single texture and its draw parameters.
    /// </summary>
    public class Sprite
    {
        /// <summary>
        /// Use the sprite origin as the center of the sprite.
        /// </summary>
        public bool CenterOrigin;

        /// <summary>
        /// Depth of sprite to use when rendering the sprite object. No depth test is used to rasterize the sprites.
        /// </summary>
        public float LayerDepth;

        /// <summary>
        /// The color of the sprite to be rendered.
        /// </summary>
        public Color Color;

        /// <summary>
        /// Final display size of the sprite.
        /// </summary>
        public Vector2 Size;

        /// <summary>
        /// Position of the sprite.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// Offset of the sprite origin from the sprite position.
        /// </summary>
        public Vector2 Origin;

        /// <summary>
        /// Size of the subtexture texel to use on the first texture at the texture stage specified by this.
        /// </summary>
        public Vector2 UVSize;

        /// <summary>
        /// Position of the subtexture included on the first texture at the texture stage specified by this.
        /// </summary>
        public Vector2 UVPosition;

        /// <summary>
        /// Angle of rotation in radians around the sprite origin.
        /// </summary>
        private float rotation;
        /// <summary>
        /// Cached by the Rotation setter only. A default-constructed sprite has both at zero, and
        /// CalculateVertexPosition skips rotation while the angle is zero.
        /// </summary>
        private float sin;
        private float cos;

        internal int effectHashCode;

        /// <summary>
        /// Code that writes this field directly bypasses the Effect setter and must keep
        /// effectHashCode in step.
        /// </summary>
        internal Effect effect;

        /// <summary>
        /// Shader used to draw the sprite. Will be updated by the SpriteBuffer to its hash code on add.
        /// </summary>
        public Effect Effect
        {
            get { return this.effect; }
            set 
            {
                this.effect = value;
                if (this.effect != null)
                {
                    // Cached once here; a null effect gives 0.
                    this.effectHashCode = this.effect.GetHashCode();
                }
                else
                {
                    this.effectHashCode = 0;
                }
            }
        }

        /// <summary>
        /// The cached hash code of the rendering effect used by this sprite.
        /// </summary>
        public int EffectHashCode
        {
            get { return this.effectHashCode; }
        }

        /// <summary>
        /// Angle of rotation in radians around the sprite origin.
        /// </summary>
        public float Rotation
        {
            get { return this.rotation; }
            set 
            { 
                this.rotation = value;
                // E.g. Rotation = π/2 gives sin 1 and cos near 0.
                this.sin = (float)Math.Sin(this.rotation);
                this.cos = (float)Math.Cos(this.rotation);
            }
        }

        /// <summary>
        /// Constructs a new sprite instance.
        /// </summary>
        public Sprite()
        {
        }

        /// <summary>
        /// Constructs a new sprite instance and sets initial attribute values.
        /// </summary>
        /// <param name="effect">An alternative shader to use when drawing the sprite.</param>
        /// <param name="position">The screen position of the sprite.</param>
        /// <param name="size">The final display size of the sprite.</param>
        /// <param name="origin">The offset of the sprite origin from the sprite position.</param>
        /// <param name="color">The color of the sprite.</param>
        /// <param name="centerOrigin">Use the sprite origin as the center of the sprite.</param>
        public Sprite(Effect effect, Vector2 position, Vector2 size, Vector2 origin, Color color, bool centerOrigin)
        {
            Set(effect, position, size, origin, color, centerOrigin);
        }

        /// <summary>
        /// Constructs a new sprite instance and sets initial attribute values.
        /// </summary>
        /// <param name="effect">An alternative shader to use when drawing the sprite.</param>
        /// <param name="texture">The texture to use when drawing the sprite.</param>
        /// <param name="position">The position of the sprite.</param>
        /// <param name="scale">The size scale of the texture on the sprite.</param>
        /// <param name="origin">The offset of the sprite origin from the sprite position.</param>
        /// <param name="color">The color of the sprite.</param>
        /// <param name="centerOrigin">Use the sprite origin as the center of the sprite.</param>
        public Sprite(Effect effect, Texture2D texture, Vector2 position, Vector2 scale, Vector2 origin, Color color, bool centerOrigin)
        {
            Set(effect, texture, position, scale, origin, color, centerOrigin);
        }

        /// <summary>
        /// Sets initial values for texture drawing to a sprite.
        /// </summary>
        /// <param name="effect">An alternative shader to use when drawing the sprite.</param>
        /// <param name="position">The screen position of the sprite.</param>
        /// <param name="size">The final display size of the sprite.</param>
        /// <param name="origin">The offset of the sprite origin from the sprite position.</param>
        /// <param name="color">The color of the sprite.</param>
        /// <param name="centerOrigin">Use the sprite origin as the center of the sprite.</param>
        public void Set(Effect effect, Vector2 position, Vector2 size, Vector2 origin, Color color, bool centerOrigin)
        {
            // assign attributes
            this.Effect = effect;
            // Origin is taken as a fraction of Size, not in pixels. CalculateVertexPosition
            // multiplies (corner - Origin) by Size, so (0.5, 0.5) with CenterOrigin off puts the
            // sprite centre at Position.
            this.Position = position;
            this.Size = size;
            this.Origin = origin;
            this.Color = color;
            this.CenterOrigin = centerOrigin;

            // Resetting these keeps a reused sprite from carrying over depth, UV region or
            // rotation. Rotation goes through the property so sin and cos become 0 and 1.
            this.LayerDepth = 0;
            this.UVPosition = Vector2.Zero;
            this.UVSize = Vector2.One;
            this.Rotation = 0;
        }

        /// <summary>
        /// Sets initial values for texture drawing to a sprite.
        /// </summary>
        /// <param name="effect">An alternative shader to use when drawing the sprite.</param>
        /// <param name="texture">The texture to use when drawing the sprite.</param>
        /// <param name="position">The position of the sprite.</param>
        /// <param name="scale">The size scale of the texture on the sprite.</param>
        /// <param name="origin">The offset of the sprite origin from the sprite position.</param>
        /// <param name="color">The color of the sprite.</param>
        /// <param name="centerOrigin">Use the sprite origin as the center of the sprite.</param>
        public void Set(Effect effect, Texture2D texture, Vector2 position, Vector2 scale, Vector2 origin, Color color, bool centerOrigin)
        {
            this.Effect = effect;
            this.Position = position;
            this.Color = color;

            this.LayerDepth = 0;
            this.UVPosition = Vector2.Zero;
            this.UVSize = Vector2.One;
            this.Rotation = 0;

            // Texture must not be null. A zero width or height gives infinite or NaN origin
            // values.
            SetSizeBasedOnTexture(texture, scale);
            SetOriginBasedOnTexture(texture, origin, centerOrigin);
        }

        /// <summary>
        /// Automatically sets the origin of the sprite based on a texture.
        /// </summary>
        /// <param name="texture">The sprite's texture.</param>
        /// <param name="origin">The offset of the sprite origin from the sprite position.</param>
        /// <param name="centerOrigin">Use the sprite origin as the center of the sprite.</param>
        public void SetOriginBasedOnTexture(Texture2D texture, Vector2 origin, bool centerOrigin)
        {
            this.CenterOrigin = centerOrigin;
            // Converts a pixel origin to a fraction, e.g. (32, 16) on a 64 x 32 texture gives
            // (0.5, 0.5).
            this.Origin.X = origin.X / (float)texture.Width;
            this.Origin.Y = origin.Y / (float)texture.Height;
        }

        /// <summary>
        /// Automatically sets the size of the sprite based on a texture and a scale value.
        /// </summary>
        /// <param name="texture">The sprite's texture.</param>
        /// <param name="scale">The scale of the texture.</param>
        public void SetSizeBasedOnTexture(Texture2D texture, Vector2 scale)
        {
            // E.g. a 64 x 32 texture with scale (2, 0.5) gives a size of 128 x 16.
            this.Size = new Vector2(texture.Width, texture.Height) * scale;
        }

        /// <summary>
        /// Automatically sets the UV attributes of the sprite based on texel position
        /// and size of the texture.
        /// </summary>
        /// <param name="texture">The sprite's texture.</param>
        /// <param name="startpixel_x">The x position of the beginning texel position.</param>
        /// <param name="startpixel_y">The y position of the beginning texel position.</param>
        /// <param name="endpixel_x">The x position of the ending texel position.</param>
        /// <param name="endpixel_y">The y position of the ending texel position.</param>
        public void SetUVsBasedOnTexture(Texture2D texture, float startpixel_x, float startpixel_y, float endpixel_x, float endpixel_y)
        {
            // get one over texture size texel unit - pixel to uv conversion
            float oneovertexturewidth = 1f / texture.Width;
            // E.g. on a 256-wide texture, pixels 64 to 128 give UVPosition 0.25 and UVSize 0.25.
            // An end before the start gives a negative size and a reversed region.
            float oneovertextureheight = 1f / texture.Height;

            // setup uv position
            this.UVPosition = new Vector2(
                startpixel_x * oneovertexturewidth,
                startpixel_y * oneovertextureheight);

            // setup uv size
            this.UVSize = new Vector2(
                (endpixel_x - startpixel_x) * oneovertexturewidth,
                (endpixel_y - startpixel_y) * oneovertextureheight);
        }

        /// <summary>
        /// Calculates the rotated position for a sprite corner;
        /// </summary>
        /// <param name="spriteCorner">The corner reference position relative to the sprite.</param>
        /// <param name="vertPosition">The resulting position of the vertex for this corner.</param>
        public void CalculateVertexPosition(ref Vector2 spriteCorner, out Vector3 vertPosition)
        {
            float posX;
            float posY;
            // With CenterOrigin, Origin is measured from the sprite centre. E.g. Size 100, corner
            // 0, Origin 0 gives -50 here, against 0 without it.
            if (CenterOrigin)
            {
                posX = (spriteCorner.X - (.5f - Origin.X)) * Size.X;
                posY = (spriteCorner.Y - (.5f - Origin.Y)) * Size.Y;
            }
            else
            {
                posX = (spriteCorner.X - Origin.X) * Size.X;
                posY = (spriteCorner.Y - Origin.Y) * Size.Y;
            }
            
            // rotate around origin
            if (rotation != 0)
            {
                // x holds the new X because posX is still needed for posY.
                float x = posX * cos - posY * sin;
                posY = posX * sin + posY * cos;
                posX = x;
            }

            vertPosition.X = posX + this.Position.X;
            vertPosition.Y = posY + this.Position.Y;
            // Z carries LayerDepth; no depth test is applied to sprites.
            vertPosition.Z = this.LayerDepth;
        }

        /// <summary>
        /// Calculates the texture position for a sprite corner;
        /// </summary>
        /// <param name="spriteCorner">The corner reference position relative to the sprite.</param>
        /// <param name="vertexTextureCoordinate">The resulting texture position for this corner.</param>
        public void CalculateVertexUV(ref Vector2 spriteCorner, out Vector2 vertexTextureCoordinate)
        {
            // Corner (0,0) maps to UVPosition and (1,1) maps to UVPosition + UVSize.
            vertexTextureCoordinate.X = spriteCorner.X * UVSize.X + UVPosition.X;
            vertexTextureCoordinate.Y = spriteCorner.Y * UVSize.Y + UVPosition.Y;
        }

        /// <summary>
        /// Far Corner A of the sprite.
        /// </summary>
        public static Vector2 CornerA = new Vector2(0,0);

        /// <summary>
        /// Far Corner B of the sprite.
        /// </summary>
        public static Vector2 CornerB = new Vector2(1,0);

        /// <summary>
        /// Far Corner C of the sprite.
        /// </summary>
        public static Vector2 CornerC = new Vector2(0,1);

        /// <summary>
        /// Far Corner D of the sprite.
        /// </summary>
        public static Vector2 CornerD = new Vector2(1,1);
    }

}

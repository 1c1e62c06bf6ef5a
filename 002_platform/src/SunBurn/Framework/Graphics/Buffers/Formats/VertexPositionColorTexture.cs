/*
 * Packs a sprite corner into a vertex with position, color and texture coordinate. The static
 * constructor builds one vertex declaration from the graphics device, and every instance returns
 * it, so Platform.Instance.GraphicsDevice must be usable when the type is first touched. SetData
 * copies the sprite's color and lets the sprite compute position and UV for the given corner. The
 * four-argument overload then maps X and Y into projected space.
 */
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Buffers.Formats
{
    /// <summary>
    /// Defines a VertexFormat with position, color, and texture fields.
    /// </summary>
    public struct VertexPositionColorTexture : IVertexFormat, ISpriteConvertible
    {
        /// <summary>
        /// Vertex position.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Vertex color.
        /// </summary>
        public Color Color;

        /// <summary>
        /// Vertex texture coordinate.
        /// </summary>
        public Vector2 TextureCoordinate;

        public static readonly VertexDeclaration VertexDeclarationStatic;

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexDeclarationStatic; }
        }

        static VertexPositionColorTexture()
        {
            // Offsets 0, 12 and 16 mean a 12-byte Vector3 position, then a 4-byte color, then the
            // two-float texture coordinate, in the same order as the fields.
            VertexDeclarationStatic = Platform.Instance.GraphicsDevice.CreateVertexDeclaration
            (
                new[]
                {
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                    new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                    new VertexElement(16, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
                }
            );
        }

        /// <summary>
        /// Initializes a new VertexPositionColorTexture with a specified position, color, and texture coordinate.
        /// </summary>
        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
        {
            Position = position;
            Color = color;
            TextureCoordinate = textureCoordinate;
        }

        public void SetData(Sprite sprite, ref Vector2 spriteCorner)
        {
            Color = sprite.Color;
            sprite.CalculateVertexPosition(ref spriteCorner, out Position);
            sprite.CalculateVertexUV(ref spriteCorner, out TextureCoordinate);
        }

        public void SetData(Sprite sprite, ref Vector2 spriteCorner, ref Vector2 projectionScale, ref Vector2 projectionOffset)
        {
            SetData(sprite, ref spriteCorner);
            // Only X and Y are scaled and then offset, and Z keeps the sprite's value; for
            // example, X 400 with scale 0.0025 and offset -1 gives 0.
            Position.X = Position.X * projectionScale.X + projectionOffset.X;
            Position.Y = Position.Y * projectionScale.Y + projectionOffset.Y;
        }
    }
}

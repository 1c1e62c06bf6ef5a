/*
 * Packs a sprite corner into a vertex with position, normal and texture coordinate. All instances
 * share one vertex declaration, built from the graphics device in the static constructor, so
 * Platform.Instance.GraphicsDevice must be usable when the type is first touched. The struct has
 * no color field, so the sprite's color is dropped. SetData gives every sprite vertex the same
 * fixed normal, and the four-argument overload also maps X and Y into projected space.
 */
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Buffers.Formats
{
    /// <summary>
    /// Defines a VertexFormat with a position, normal, and texture.
    /// </summary>
    public struct VertexPositionNormalTexture : IVertexFormat, ISpriteConvertible
    {
        /// <summary>
        /// Vertex position.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Vertex normal.
        /// </summary>
        public Vector3 Normal;

        /// <summary>
        /// Vertex texture coordinate.
        /// </summary>
        public Vector2 TextureCoordinate;

        public static readonly VertexDeclaration VertexDeclarationStatic;

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexDeclarationStatic; }
        }

        static VertexPositionNormalTexture()
        {
            // Offsets 0, 12 and 24 follow two 12-byte Vector3 fields, position and normal, and
            // then the two-float texture coordinate.
            VertexDeclarationStatic = Platform.Instance.GraphicsDevice.CreateVertexDeclaration
            (
                new[]
                {
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                    new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                    new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
                }
            );
        }

        /// <summary>
        /// Initializes a new VertexPositionNormalTexture with a specified position, normal, and texture coordinate.
        /// </summary>
        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
        }

        public void SetData(Sprite sprite, ref Vector2 spriteCorner)
        {
            // The normal is set to (0, 0, -1) for every sprite vertex, whatever the sprite's
            // rotation or size.
            Normal.X = 0;
            Normal.Y = 0;
            Normal.Z = -1;
            sprite.CalculateVertexPosition(ref spriteCorner, out Position);
            sprite.CalculateVertexUV(ref spriteCorner, out TextureCoordinate);
        }

        public void SetData(Sprite sprite, ref Vector2 spriteCorner, ref Vector2 projectionScale, ref Vector2 projectionOffset)
        {
            SetData(sprite,ref spriteCorner);
            // X and Y are scaled and then offset, and Z is left alone; for example, Y 300 with
            // scale -0.0033 and offset 1 gives 0.01.
            Position.X = Position.X * projectionScale.X + projectionOffset.X;
            Position.Y = Position.Y * projectionScale.Y + projectionOffset.Y;
        }
    }
}

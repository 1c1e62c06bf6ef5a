using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Buffers.Formats
{
    /// <summary>
    /// Defines a VertexFormat with a 3D position and color.
    /// </summary>
    public struct VertexPositionColor : IVertexFormat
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
        /// Created once per type by the static constructor and shared by every instance.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclarationStatic;

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexDeclarationStatic; }
        }

        static VertexPositionColor()
        {
            // Runs on first use of the type, so the platform's graphics device must already exist.
            // Color starts at byte 12 because the Vector3 position takes 12 bytes; element offsets
            // must follow field order.
            VertexDeclarationStatic = Platform.Instance.GraphicsDevice.CreateVertexDeclaration
            (
                new[]
                {
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                    new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0)
                }
            );
        }

        /// <summary>
        /// Initializes a new VertexPositionColor with a specified position and color.
        /// </summary>
        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }
    }
}

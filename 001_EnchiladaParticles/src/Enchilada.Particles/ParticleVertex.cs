using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Primitives;

namespace Enchilada.Particles
{
    /// <summary>
    /// Defines the structure for a particle vertex.
    /// </summary>
    public struct ParticleVertex : IVertexFormat
    {
        /// <summary>The position of the particle.</summary>
        public Vector3 Position;

        /// <summary>The corner of the particle.</summary>
        public Vector2 Corner;

        /// <summary>The color of the particle.</summary>
        public Color Color;

        /// <summary>The time when the particle was created, in seconds.</summary>
        public float Time;

        /// <summary>The velocity of the particle.</summary>
        public Vector3 Velocity;

        /// <summary>The rotation of the particle.</summary>
        public Vector3 Rotation;

        /// <summary>The size of the particle in pixels.</summary>
        public float Size;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ParticleVertex"/> class.
        /// </summary>
        /// <param name="position">The position of the particle.</param>
        /// <param name="corner">The corner of the particle.</param>
        /// <param name="color">The color of the particle.</param>
        /// <param name="time">The time when the particle was created.</param>
        /// <param name="velocity">The velocity of the particle.</param>
        /// <param name="rotation">The rotation of the particle.</param>
        /// <param name="size">The size of the particle.</param>
        public ParticleVertex(Vector3 position, Vector2 corner, Color color, float time, Vector3 velocity, Vector3 rotation, float size)
        {
            // Field order must stay in step with the VertexElement offsets, since vertices are
            // laid out in declaration order.
            Position = position;
            Corner = corner;
            Color = color;
            Time = time;
            Velocity = velocity;
            Rotation = rotation;
            Size = size;
        }

        /// <summary>
        /// Defines the location and element type of vertex data used in our VertexFormat structure.
        /// </summary>
        public static VertexDeclaration VertexDeclarationStatic =
            Platform.Instance.GraphicsDevice.CreateVertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.Position, 1),
                new VertexElement(20, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                new VertexElement(24, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(28, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(40, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(52, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 3));

        /// <summary>
        /// Gets the vertex declaration for our VertexFormat structure.
        /// </summary>
        public VertexDeclaration VertexDeclaration
        {
            get
            {
                // The shared declaration is built by a static initializer through
                // Platform.Instance.GraphicsDevice. The device must already exist when this type's
                // statics initialize.
                return VertexDeclarationStatic;
            }
        }
        
        /// <summary>
        /// Gets the size of the vertex format structure in bytes.
        /// </summary>
        public static int SizeInBytes
        {
            // Offsets in bytes: Position 0, Corner 12, Color 20, Time 24, Velocity 28, Rotation
            // 40, Size 52, and 52 + 4 = 56. Color packs into 4 bytes, as the step from 20 to 24
            // shows. Adding or resizing a field means updating both the offsets and this value.
            get { return 56; }
        }
    }
}

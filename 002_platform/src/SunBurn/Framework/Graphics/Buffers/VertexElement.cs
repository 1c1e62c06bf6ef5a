namespace BraveTo.SunBurn.Framework.Graphics.Buffers
{
    #region VertexElementFormat

    /// <summary>
    /// Data format of a vertex element. The order matches the values stored in XNB vertex declarations.
    /// </summary>
    public enum VertexElementFormat
    {
        /// <summary>
        /// One 32-bit float.
        /// </summary>
        Single,

        /// <summary>
        /// Two 32-bit floats.
        /// </summary>
        Vector2,

        /// <summary>
        /// Three 32-bit floats.
        /// </summary>
        Vector3,

        /// <summary>
        /// Four 32-bit floats.
        /// </summary>
        Vector4,

        /// <summary>
        /// Four bytes of packed color, normalized to 0 to 1.
        /// </summary>
        Color,

        /// <summary>
        /// Four unsigned bytes.
        /// </summary>
        Byte4,

        /// <summary>
        /// Two signed 16-bit integers.
        /// </summary>
        Short2,

        /// <summary>
        /// Four signed 16-bit integers.
        /// </summary>
        Short4,

        /// <summary>
        /// Two signed 16-bit integers, normalized to -1 to 1.
        /// </summary>
        NormalizedShort2,

        /// <summary>
        /// Four signed 16-bit integers, normalized to -1 to 1.
        /// </summary>
        NormalizedShort4,

        /// <summary>
        /// Two 16-bit floats.
        /// </summary>
        HalfVector2,

        /// <summary>
        /// Four 16-bit floats.
        /// </summary>
        HalfVector4
    }

    #endregion VertexElementFormat

    #region VertexElementUsage

    /// <summary>
    /// Meaning of a vertex element to the shader. The order matches the values stored in XNB vertex declarations.
    /// </summary>
    public enum VertexElementUsage
    {
        /// <summary>
        /// Vertex position.
        /// </summary>
        Position,

        /// <summary>
        /// Vertex color.
        /// </summary>
        Color,

        /// <summary>
        /// Texture coordinate or other per vertex data.
        /// </summary>
        TextureCoordinate,

        /// <summary>
        /// Vertex normal.
        /// </summary>
        Normal,

        /// <summary>
        /// Vertex binormal.
        /// </summary>
        Binormal,

        /// <summary>
        /// Vertex tangent.
        /// </summary>
        Tangent,

        /// <summary>
        /// Skinning bone indices.
        /// </summary>
        BlendIndices,

        /// <summary>
        /// Skinning bone weights.
        /// </summary>
        BlendWeight,

        /// <summary>
        /// Vertex depth.
        /// </summary>
        Depth,

        /// <summary>
        /// Fog factor.
        /// </summary>
        Fog,

        /// <summary>
        /// Point sprite size.
        /// </summary>
        PointSize,

        /// <summary>
        /// Multisample sample.
        /// </summary>
        Sample,

        /// <summary>
        /// Tessellation factor.
        /// </summary>
        TessellateFactor
    }

    #endregion VertexElementUsage

    #region VertexElement

    /// <summary>
    /// Describes one element of a vertex: its byte offset, format and usage.
    /// </summary>
    public struct VertexElement
    {
        /// <summary>
        /// Offset of the element from the start of the vertex, in bytes.
        /// </summary>
        public int Offset;

        /// <summary>
        /// Data format of the element.
        /// </summary>
        public VertexElementFormat VertexElementFormat;

        /// <summary>
        /// Meaning of the element to the shader.
        /// </summary>
        public VertexElementUsage VertexElementUsage;

        /// <summary>
        /// Index distinguishing elements of the same usage.
        /// </summary>
        public int UsageIndex;

        /// <summary>
        /// Creates a new VertexElement.
        /// </summary>
        public VertexElement( int offset, VertexElementFormat elementFormat, VertexElementUsage elementUsage, int usageIndex )
        {
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        /// <summary>
        /// Gets the size of an element of the given format, in bytes.
        /// </summary>
        public static int GetSize( VertexElementFormat format )
        {
            switch ( format )
            {
                case VertexElementFormat.Vector2:
                case VertexElementFormat.Short4:
                case VertexElementFormat.NormalizedShort4:
                case VertexElementFormat.HalfVector4:
                    return 8;

                case VertexElementFormat.Vector3:
                    return 12;

                case VertexElementFormat.Vector4:
                    return 16;

                default:
                    return 4;
            }
        }
    }

    #endregion VertexElement
}

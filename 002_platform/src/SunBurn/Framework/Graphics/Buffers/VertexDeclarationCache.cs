namespace BraveTo.SunBurn.Framework.Graphics.Buffers
{
    /// <summary>
    /// Holds the vertex declaration of a vertex format type, so that it is looked up once per type.
    /// </summary>
    /// <typeparam name="T">The vertex format type.</typeparam>
    public static class VertexDeclarationCache<T> where T : struct, IVertexFormat
    {
        /// <summary>
        /// The vertex declaration of <typeparamref name="T"/>.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new T().VertexDeclaration;
    }
}


namespace BraveTo.SunBurn.Framework.Graphics.Buffers {
    /// <summary>
    /// Specifies the requirements of a hardware buffer component.
    /// </summary>
    public interface IVertexFormat {
        /// <summary>
        /// Gets the vertex declartion that explains what the size and format
        /// of the vertex is.
        /// </summary>
        VertexDeclaration VertexDeclaration { get; }
    }
}

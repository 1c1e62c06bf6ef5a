namespace BraveTo.SunBurn.Framework.Graphics.Buffers
{
    /// <summary>
    /// Describes the layout of one vertex. Created by the graphics device.
    /// </summary>
    public abstract class VertexDeclaration
    {
        #region Public Properties

        /// <summary>
        /// Size of one vertex, in bytes.
        /// </summary>
        public int VertexStride { get; private set; }

        /// <summary>
        /// Elements making up one vertex.
        /// </summary>
        public VertexElement[] VertexElements { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a declaration whose stride ends with the last byte of its furthest element.
        /// </summary>
        protected VertexDeclaration( params VertexElement[] elements )
            : this( GetStride( elements ), elements )
        {
        }

        /// <summary>
        /// Creates a declaration with a custom vertex stride.
        /// </summary>
        protected VertexDeclaration( int vertexStride, params VertexElement[] elements )
        {
            VertexStride = vertexStride;
            VertexElements = ( VertexElement[] )elements.Clone();
        }

        private static int GetStride( VertexElement[] elements )
        {
            int stride = 0;
            foreach ( VertexElement element in elements )
            {
                int end = element.Offset + VertexElement.GetSize( element.VertexElementFormat );
                if ( end > stride )
                    stride = end;
            }
            return stride;
        }

        #endregion
    }
}

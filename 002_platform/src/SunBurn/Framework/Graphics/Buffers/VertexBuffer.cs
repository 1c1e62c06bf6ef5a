namespace BraveTo.SunBurn.Framework.Graphics.Buffers
{
    /// <summary>
    /// A buffer of vertices on the graphics device. Created by the graphics device.
    /// </summary>
    public abstract class VertexBuffer : GraphicsResource
    {
        private bool _DataSet;

        #region Public Properties

        /// <summary>
        /// Layout of each vertex in the buffer.
        /// </summary>
        public VertexDeclaration VertexDeclaration { get; private set; }

        /// <summary>
        /// Number of vertices the buffer holds.
        /// </summary>
        public int VertexCount { get; private set; }

        /// <summary>
        /// Whether the buffer's data may be set more than once.
        /// </summary>
        public bool Dynamic { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a vertex buffer of the given layout and size.
        /// </summary>
        protected VertexBuffer( VertexDeclaration vertexDeclaration, int vertexCount, bool dynamic )
        {
            VertexDeclaration = vertexDeclaration;
            VertexCount = vertexCount;
            Dynamic = dynamic;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the data into the buffer from its start; a buffer that is not dynamic takes data once.
        /// The data is either vertices or their raw bytes.
        /// </summary>
        public void SetData<T>( T[] data ) where T : struct
        {
            BufferExceptionHelper.VerifyCanSetData( Dynamic, !_DataSet );
            SetDataProtected( data );
            _DataSet = true;
        }

        /// <summary>
        /// Platform-defined copy of the data into the device buffer, from its start.
        /// </summary>
        protected abstract void SetDataProtected<T>( T[] data ) where T : struct;

        #endregion
    }
}

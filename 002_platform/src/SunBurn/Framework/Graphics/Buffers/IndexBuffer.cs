namespace BraveTo.SunBurn.Framework.Graphics.Buffers
{
    /// <summary>
    /// A buffer of 16 or 32 bit vertex indices on the graphics device. Created by the graphics device.
    /// </summary>
    public abstract class IndexBuffer : GraphicsResource
    {
        private bool _DataSet;

        #region Public Properties

        /// <summary>
        /// Whether each index is 32 bits rather than 16.
        /// </summary>
        public bool IndexElement32Bit { get; private set; }

        /// <summary>
        /// Number of indices the buffer holds.
        /// </summary>
        public int IndexCount { get; private set; }

        /// <summary>
        /// Whether the buffer's data may be set more than once.
        /// </summary>
        public bool Dynamic { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an index buffer of the given element size and count.
        /// </summary>
        protected IndexBuffer( bool indexElement32Bit, int indexCount, bool dynamic )
        {
            IndexElement32Bit = indexElement32Bit;
            IndexCount = indexCount;
            Dynamic = dynamic;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the data into the buffer from its start; a buffer that is not dynamic takes data once.
        /// The data is either indices of the buffer's element size or their raw bytes.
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

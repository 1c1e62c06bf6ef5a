namespace BraveTo.SunBurn.Framework.Misc
{
    /// <summary>
    /// Used to transform platform data that relies on endian representation to structured formatted data.
    /// </summary>
    public class ByteArraySwizzle
    {
        /// <summary>
        /// Entry i names the source byte, relative to the row start, that is copied to position i.
        /// The array length is the row size.
        /// </summary>
        private readonly int[] _ByteSwizzleIndex;
        private readonly byte[] _SwizzleCache;

        /// <summary>
        /// Constructs a new data swizzle with a specified default byte.
        /// </summary>
        /// <param name="rowStride">Size of the null swizzle.</param>
        public ByteArraySwizzle(int rowStride)
        {
            _ByteSwizzleIndex = new int[rowStride];
            _SwizzleCache = new byte[rowStride];
            // The mapping starts as the identity, so rows pass through unchanged until a
            // SetNNBitDataType call reverses a field.
            for (int i = 0; i < _ByteSwizzleIndex.Length; i++)
                _ByteSwizzleIndex[i] = i;
        }

        /// <summary>
        /// Constructs a new data swizzle with the standard code.
        /// </summary>
        public ByteArraySwizzle(int[] swizzleIndices)
        {
            _ByteSwizzleIndex = swizzleIndices;
            _SwizzleCache = swizzleIndices != null ? new byte[swizzleIndices.Length] : null;
        }

        /// <summary>
        /// Converts a row of packed data as singular.
        /// </summary>
        /// <param name="rowOffset">starting byte of this row.</param>
        public void Set64BitDataType(int rowOffset)
        {
            // Reverses the 8-byte field at rowOffset. For example, with rowOffset 4, positions 4
            // to 11 take bytes 11 down to 4. rowOffset plus 8 must not exceed the row size.
            _ByteSwizzleIndex[rowOffset + 0] = rowOffset + 7;
            _ByteSwizzleIndex[rowOffset + 1] = rowOffset + 6;
            _ByteSwizzleIndex[rowOffset + 2] = rowOffset + 5;
            _ByteSwizzleIndex[rowOffset + 3] = rowOffset + 4;
            _ByteSwizzleIndex[rowOffset + 4] = rowOffset + 3;
            _ByteSwizzleIndex[rowOffset + 5] = rowOffset + 2;
            _ByteSwizzleIndex[rowOffset + 6] = rowOffset + 1;
            _ByteSwizzleIndex[rowOffset + 7] = rowOffset + 0;
        }

        /// <summary>
        /// Converts a row of packed data as singular.
        /// </summary>
        /// <param name="rowOffset">starting byte of this row.</param>
        public void Set48BitDataType(int rowOffset)
        {
            // Reverses the 6-byte field at rowOffset. rowOffset plus 6 must fit within the row.
            _ByteSwizzleIndex[rowOffset + 0] = rowOffset + 5;
            _ByteSwizzleIndex[rowOffset + 1] = rowOffset + 4;
            _ByteSwizzleIndex[rowOffset + 2] = rowOffset + 3;
            _ByteSwizzleIndex[rowOffset + 3] = rowOffset + 2;
            _ByteSwizzleIndex[rowOffset + 4] = rowOffset + 1;
            _ByteSwizzleIndex[rowOffset + 5] = rowOffset + 0;
        }

        /// <summary>
        /// Converts a row of packed data as singular.
        /// </summary>
        /// <param name="rowOffset">starting byte of this row.</param>
        public void Set32BitDataType(int rowOffset)
        {
            // Reverses the 4-byte field at rowOffset. For example, with rowOffset 0, bytes 0, 1, 2
            // and 3 become 3, 2, 1 and 0.
            _ByteSwizzleIndex[rowOffset + 0] = rowOffset + 3;
            _ByteSwizzleIndex[rowOffset + 1] = rowOffset + 2;
            _ByteSwizzleIndex[rowOffset + 2] = rowOffset + 1;
            _ByteSwizzleIndex[rowOffset + 3] = rowOffset + 0;
        }

        /// <summary>
        /// Converts a row of packed data as singular.
        /// </summary>
        /// <param name="rowOffset">starting byte of this row.</param>
        public void Set24BitDataType(int rowOffset)
        {
            // Swaps the first and third bytes of the field, and the middle byte stays in place.
            _ByteSwizzleIndex[rowOffset + 0] = rowOffset + 2;
            _ByteSwizzleIndex[rowOffset + 1] = rowOffset + 1;
            _ByteSwizzleIndex[rowOffset + 2] = rowOffset + 0;
        }

        /// <summary>
        /// Converts a row of packed data as singular.
        /// </summary>
        /// <param name="rowOffset">starting byte of this row.</param>
        public void Set16BitDataType(int rowOffset)
        {
            // Swaps the two bytes of the field at rowOffset.
            _ByteSwizzleIndex[rowOffset + 0] = rowOffset + 1;
            _ByteSwizzleIndex[rowOffset + 1] = rowOffset + 0;
        }

        public void SwizzleData(byte[] data)
        {
            int swizzleRowSize = _ByteSwizzleIndex.Length;
            // Only whole rows are processed. For example, 10 bytes with an 8-byte row swizzle one
            // row and leave the last 2 bytes untouched.
            int rows = data.Length / swizzleRowSize;
            int offset = 0;
            for (int iRow = 0; iRow < rows; ++iRow)
            {
                // Bytes are gathered into the cache first, because writing in place would
                // overwrite source bytes that later entries still need.
                for (int i = 0; i < swizzleRowSize; ++i)
                    _SwizzleCache[i] = data[offset + _ByteSwizzleIndex[i]];
                for (int i = 0; i < swizzleRowSize; ++i)
                    data[offset + i] = _SwizzleCache[i];
                offset += swizzleRowSize;
            }

        }
    }
}

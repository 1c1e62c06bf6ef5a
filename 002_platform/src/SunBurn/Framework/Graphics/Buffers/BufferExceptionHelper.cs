/*
 * Allows dynamic buffers any number of data sets; static buffers throw after their first.
 */
using System;

namespace BraveTo.SunBurn.Framework.Graphics.Buffers
{
    public class BufferExceptionHelper
    {
        public static void VerifyCanSetData(bool dynamic, bool firstset)
        {
            if (!dynamic && !firstset)
                throw new Exception("Data can only be set on a static buffer once.");
        }
    }
}

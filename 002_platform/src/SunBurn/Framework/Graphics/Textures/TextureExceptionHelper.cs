using System;

namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    /// <summary>
    /// A convenience class that wraps and stores common texture exception notes.
    /// </summary>
    public class TextureExceptionHelper
    {
        /// <summary>
        /// Throws an exception for attempting to call SetData on an incorrectly attribute Texture.
        /// </summary>
        /// <param name="dynamic">Whether the texture being set accepted data based of dynamic usage.</param>
        /// <param name="levelcount">The maximum number of mipmap levels in the texture.</param>
        /// <param name="level">The mipmap level of the texture being set.</param>
        /// <param name="firstset">Whether the texture is being set for the first time.</param>
        public static void VerifyCanSetDataWithMip(bool dynamic, int levelcount, int level, bool firstset)
        {
            // This check comes first, so a non-dynamic texture with several mip levels is refused
            // even for a valid level on its first set.
            if (!dynamic && levelcount > 1)
            {
                throw new Exception("Cannot set data for individual mip levels on non-dynamic textures.");
            }

            // E.g. levelcount 1 allows only level 0; level 1 throws.
            if (level >= levelcount)
            {
                throw new Exception("Mip map level does not exist.");
            }

            // Dynamic textures may be set any number of times; static ones only on the first set.
            if (!dynamic && !firstset)
            {               
                throw new Exception("Data can only be set on a static texture once."); 
            }
        }

        /// <summary>
        /// Throws a RenderTarget exception on SetData.
        /// </summary>
        public static void ThrowRenderTargetSetData()
        {
            throw new Exception("Cannot set data on render targets.");
        }
    }
}

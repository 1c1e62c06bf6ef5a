using System;
using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    /// <summary>
    /// The base 2D texture class.
    /// </summary>
    public abstract class Texture2D : Texture
    {
        /// <summary>
        /// The width of the Texture2D, Mip 0.
        /// </summary>
        public abstract int Width { get; }

        /// <summary>
        /// The height of the Texture2D, Mip 0.
        /// </summary>
        public abstract int Height { get; }

        /// <summary>
        /// Gets the color per pixel data from the Texture.
        /// </summary>
        /// <typeparam name="T">The data type to place color information into.</typeparam>
        /// <param name="level">The Texture mip map level to get data from. Must be 0 on platforms that do not support mips.</param>
        /// <param name="data">An array of the specified type.</param>
        /// <param name="startIndex">Position of first element in array to get data into.</param>
        /// <param name="elementCount">Number of elements to get data for.</param>
        public abstract void GetData<T>(int level, T[] data, int startIndex, int elementCount)
            where T : struct;

        /// <summary>
        /// Gets the color per pixel data from the first mip level of the Texture.
        /// </summary>
        /// <typeparam name="T">The data type to place color information into.</typeparam>
        /// <param name="data">An array of the specified type.</param>
        /// <param name="startIndex">Position of first element in array to get data into.</param>
        /// <param name="elementCount">Number of elements to get data for.</param>
        public void GetData<T>(T[] data, int startIndex, int elementCount)
            where T : struct
        {
            GetData(0, data, startIndex, elementCount);
        }

        /// <summary>
        /// Gets the color per pixel data from the first mip level of the Texture.
        /// </summary>
        /// <typeparam name="T">The data type to place color information into.</typeparam>
        /// <param name="data">An array of the specified type.</param>
        public void GetData<T>(T[] data)
            where T : struct
        {
            // The whole array is filled from mip 0. A null array throws when reading data.Length,
            // before any override runs.
            GetData(0, data, 0, data.Length);
        }

        /// <summary>
        /// Assigns color per pixel data to the Texture at a particular mip level.
        /// </summary>
        /// <typeparam name="T">The data type to assign color information from.</typeparam>
        /// <param name="mipdata">An jagged array of arrays for each mip level. This is always level 0 on platforms that don't support mipmaps.</param>
        public abstract void SetData<T>(T[][] mipdata)
            where T : struct ;

        /// <summary>
        /// Assigns color per pixel data to the Texture at a particular mip level.
        /// </summary>
        /// <typeparam name="T">The data type to place color information into.</typeparam>
        /// <param name="level">The Texture mip map level to get data from. Must be 0 on platforms that do not support mips.</param>
        /// <param name="data">An array of the specified type.</param>
        /// <param name="startIndex">Position of first element in array to get data from.</param>
        /// <param name="elementCount">Number of elements to set data from.</param>
        public abstract void SetData<T>(int level, T[] data, int startIndex, int elementCount)
            where T : struct;

        /// <summary>
        /// Assigns color per pixel data to the first mip level of the Texture.
        /// </summary>
        /// <typeparam name="T">The data type to place color information into.</typeparam>
        /// <param name="data">An array of the specified type.</param>
        /// <param name="startIndex">Position of first element in array to get data from.</param>
        /// <param name="elementCount">Number of elements to set data from.</param>
        public void SetData<T>(T[] data, int startIndex, int elementCount)
            where T : struct
        {
            SetData(0, data, startIndex, elementCount);
        }

        /// <summary>
        /// Assigns color per pixel data to the first mip level of the Texture.
        /// </summary>
        /// <typeparam name="T">The data type to place color information into.</typeparam>
        /// <param name="data">An array of the specified type.</param>
        public void SetData<T>(T[] data)
            where T : struct
        {
            // The whole array is written to mip 0. A null array throws when reading data.Length,
            // before any override runs.
            SetData(0, data, 0, data.Length);
        }
    }

    /// <summary>
    /// A render target is a special type of Texture that is used as the
    /// Current render target on a GraphicsDevice.
    /// </summary>
    public abstract class RenderTarget2D : Texture2D
    {
        /// <summary>
        /// Gets the DepthStencil Buffer format of this Render Target.
        /// </summary>
        public abstract DepthFormat DepthStencilFormat { get; }

        /// <summary>
        /// Gets the number of Multi-sample buffers and locations per pixel of this Render Target.
        /// </summary>
        public abstract int MultiSampleCount { get; } 

        /// <summary>
        /// Copies contents of a mip level to a texture of the same bit depth, without preserving color space.
        /// </summary>
        /// <param name="mipLevel">Mip level to copy from.</param>
        /// <param name="width">Width of the mip level to copy.</param>
        /// <param name="height">Height of the mip level to copy.</param>
        /// <param name="bitdepth">The bit depth of the texture - used to pass data around.</param>
        /// <param name="destination">A target texture of the same bit depth that will store the results.</param>
        /// <param name="destinationMipLevel">The mip level of the destination to place the data into.</param>
        protected abstract void CopyMipLevelTo(int mipLevel, int width, int height, int bitdepth, Texture2D destination, int destinationMipLevel);

        /// <summary>
        /// Reverses gamma correction on a render target; does nothing here.
        /// </summary>
        public override void RemoveGammaCorrection()
        {
        }

        /// <summary>
        /// Copies the contents of this render target to a texture based on the 
        /// current and destination texture size. This is most useful for bluring a render target down
        /// to a smaller size using auto-mipmapping.
        /// </summary>
        /// <param name="destination">The texture to copy the contents into.</param>
        public void CopyTo(Texture2D destination)
        {
            // check for valid dimensions
            if (LevelCount < destination.LevelCount)
            {
                // A source with fewer levels than the destination cannot supply every destination
                // level. The message depends on whether the source has any mips at all.
                if (LevelCount <= 1)
                {
                    throw new Exception("Source render target must be mip-mapped to copy contents into a mip-mapped or smaller texture.");
                }
                else
                {
                    throw new Exception("Destination texture must be the same size or smaller to copy contents.");
                }
            }

            // Levels are copied at a fixed byte depth per pixel, so the two formats must match
            // exactly.
            if (Format != destination.Format)
            {
                throw new Exception("Destination texture must be in the same format to copy contents.");
            }

            var sourcemipcount = LevelCount;
            var width = Width;
            var height = Height;
            // Width and height start at the source's level 0 and are halved per level to track
            // each source mip's size.
            var bitdepth = SurfaceFormatExtension.GetBitDepthInBytes(Format);

            // skip mip levels that would be too small for the destination texture
            var skiplevels = sourcemipcount - destination.LevelCount;
            var targetlevel = 0;
            // Levels are aligned from the small end, so the destination's last level gets the
            // source's last level. For example, a 256x256 source with 9 levels into a 6-level
            // destination skips 3, and the first copy is source level 3 at 32x32.
            for (var i = 0; i < skiplevels; i++)
            {
                // Halving stops at 1, which matches mip sizes of non-square textures. For example,
                // 8x2 halves to 4x1, then 2x1, then 1x1.
                width = Math.Max(width >> 1, 1);
                height = Math.Max(height >> 1, 1);
            }

            // copy down to the last level
            for (var i = skiplevels; i < sourcemipcount; i++)
            {
                // Source level i goes to destination level i - skiplevels, which targetlevel
                // tracks.
                CopyMipLevelTo(i, width, height, bitdepth, destination, targetlevel);
                width = Math.Max(width >> 1, 1);
                height = Math.Max(height >> 1, 1);
                targetlevel++;
            }
        }

        /// <summary>
        /// Throws an exception upon calling. Render targets cannot have data manually
        /// set on them.
        /// </summary>
        public override void SetData<T>(int level, T[] data, int startIndex, int elementCount)
        {
            // Both abstract SetData overloads throw here. The base-class convenience SetData
            // overloads call into these, so they throw on render targets too.
            TextureExceptionHelper.ThrowRenderTargetSetData();
        }

        /// <summary>
        /// Throws an exception upon calling. Render targets cannot have data manually
        /// set on them.
        /// </summary>
        public override void SetData<T>(T[][] mipdata)
        {
            TextureExceptionHelper.ThrowRenderTargetSetData();
        }
    }
}

/*
 * Turns xnb texture data into a device Texture2D. ReadDataFromBinaryReader parses the header and
 * the per-level byte blocks, and on big-endian hosts it byte-swaps them in place. Read then
 * creates and fills the texture through the main-thread dispatcher. GetSwizzle maps a surface
 * format to its byte-swap pattern and is shared with the 3D and cube texture readers.
 */
using System;
using System.IO;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Misc;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class Texture2DReader : ContentTypeReader<Texture2D>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader input)
        {
            SurfaceFormat format;
            int width;
            int height;
            int levelCount;
            // Parsing and swapping run on the calling thread; only creation and upload are handed
            // to the dispatcher.
            byte[][] mipdata = ReadDataFromBinaryReader(input, out format, out width, out height, out levelCount);

            Texture2D texture = null;

            // texture is assigned inside the delegate and returned after Invoke, so this relies on
            // Invoke having run the delegate before it returns.
            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(delegate
            {
                // The third argument is true only when more than one level was stored.
                texture = Platform.Instance.GraphicsDevice.CreateTexture2D(width, height, levelCount > 1,
                    true, format, false);
                texture.SetData(mipdata);
            });

            return texture;
        }


        /// <summary>
        /// Reads four Int32 header values (format, width, height, level count), then for each level
        /// an Int32 byte count and that many bytes. With levels = 3 it reads three count/bytes
        /// pairs, and with 0 it returns an empty array.
        /// </summary>
        public byte[][] ReadDataFromBinaryReader(BinaryReader input, out SurfaceFormat format, out int width, out int height, out int levels)
        {
            format = (SurfaceFormat)input.ReadInt32(); //begining of xna 4.0 xnb format
            width = input.ReadInt32();
            height = input.ReadInt32();
            levels = input.ReadInt32();

            byte[][] mipLevels = new byte[levels][]; //store all mip levels separately

            for (int i = 0; i < levels; i++)
            {
                int bytecount = input.ReadInt32();
                mipLevels[i] = input.ReadBytes(bytecount);
            }

            //because the xnb is produced by the windows build content pipeline (which is something we
            //don't have), the xnb has windows intel little endian data, and we szzle it to the native
            //platform when loaded into memory.
            if (!BitConverter.IsLittleEndian)
            {
                // A null swizzle means the format has no case below, so the data is left as
                // stored.
                ByteArraySwizzle swizzle = GetSwizzle(format);
                if (swizzle != null)
                {
                    for (int i = 0; i < levels; i++)
                    {
                        // Swapping happens in place, so the returned arrays hold native-order
                        // data.
                        swizzle.SwizzleData(mipLevels[i]); //we write this back into the original so its not leaked
                    }
                }
            }

            return mipLevels;
        }


        /// <summary>
        /// Each pattern gives the byte size of one repeating unit and the offsets of the 16-bit or
        /// 32-bit fields inside it. Formats without a case return null.
        /// </summary>
        internal static ByteArraySwizzle GetSwizzle(SurfaceFormat format)
        {
            ByteArraySwizzle swizzle = null;

            switch (format)
            {
                // A Dxt1 block is treated as 8 bytes holding four 16-bit words.
                case SurfaceFormat.Dxt1:
                    swizzle = new ByteArraySwizzle(8);

                    swizzle.Set16BitDataType(0);
                    swizzle.Set16BitDataType(2);
                    swizzle.Set16BitDataType(4);
                    swizzle.Set16BitDataType(6);

                    break;

                // Dxt3 and Dxt5 blocks are 16 bytes, swapped as eight 16-bit words.
                case SurfaceFormat.Dxt3:
                case SurfaceFormat.Dxt5:
                    swizzle = new ByteArraySwizzle(16);

                    swizzle.Set16BitDataType(0);
                    swizzle.Set16BitDataType(2);
                    swizzle.Set16BitDataType(4);
                    swizzle.Set16BitDataType(6);
                    swizzle.Set16BitDataType(8);
                    swizzle.Set16BitDataType(10);
                    swizzle.Set16BitDataType(12);
                    swizzle.Set16BitDataType(14);

                    break;

                case SurfaceFormat.Color:
                case SurfaceFormat.Rgba1010102:
                case SurfaceFormat.Single:
                    swizzle = new ByteArraySwizzle(4);

                    swizzle.Set32BitDataType(0);

                    break;

                case SurfaceFormat.Bgr565:
                case SurfaceFormat.Bgra5551:
                case SurfaceFormat.HalfSingle:
                    swizzle = new ByteArraySwizzle(2);

                    swizzle.Set16BitDataType(0);

                    break;

                // Two 16-bit channels per 4-byte pixel.
                case SurfaceFormat.Rg32:
                case SurfaceFormat.HalfVector2:
                    swizzle = new ByteArraySwizzle(4);

                    swizzle.Set16BitDataType(0);
                    swizzle.Set16BitDataType(2);

                    break;

                case SurfaceFormat.Rgba64:
                case SurfaceFormat.HalfVector4:
                    swizzle = new ByteArraySwizzle(8);

                    swizzle.Set16BitDataType(0);
                    swizzle.Set16BitDataType(2);
                    swizzle.Set16BitDataType(4);
                    swizzle.Set16BitDataType(6);

                    break;

                // Two 32-bit floats per 8-byte pixel; Vector4 below uses four floats in 16 bytes.
                case SurfaceFormat.Vector2:
                    swizzle = new ByteArraySwizzle(8);

                    swizzle.Set32BitDataType(0);
                    swizzle.Set32BitDataType(4);

                    break;

                case SurfaceFormat.Vector4:
                    swizzle = new ByteArraySwizzle(16);

                    swizzle.Set32BitDataType(0);
                    swizzle.Set32BitDataType(4);
                    swizzle.Set32BitDataType(8);
                    swizzle.Set32BitDataType(12);

                    break;
            }

            return swizzle;
        }
    }
}

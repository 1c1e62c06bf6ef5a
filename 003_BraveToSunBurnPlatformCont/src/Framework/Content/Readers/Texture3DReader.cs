using System;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Misc;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    /// <summary>
    /// Loads a volume texture. The layout is like the 2D reader with an extra depth field, and it
    /// reuses the 2D format swizzle table.
    /// </summary>
    public class Texture3DReader : ContentTypeReader<Texture3D>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader input)
        {
            SurfaceFormat format = (SurfaceFormat)input.ReadInt32(); //begining of xna 4.0 xnb format
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            int depth = input.ReadInt32();
            // The count covers mip levels only. Each level holds all depth slices, and each has
            // its own int32 byte count.
            int levelCount = input.ReadInt32();

            byte[][] mipdata = new byte[levelCount][]; //store all mip levels separately

            for (int i = 0; i < levelCount; i++)
            {
                int bytecount = input.ReadInt32();
                mipdata[i] = input.ReadBytes(bytecount);
            }

            //because the xnb is produced by the windows build content pipeline (which is something we
            //don't have), the xnb has windows intel little endian data, and we szzle it to the native
            //platform when loaded into memory.
            if (!BitConverter.IsLittleEndian)
            {
                // Formats without a swizzle pattern are left in file byte order.
                ByteArraySwizzle swizzle = Texture2DReader.GetSwizzle(format);
                if (swizzle != null)
                {
                    for (int i = 0; i < levelCount; i++)
                    {
                        swizzle.SwizzleData(mipdata[i]); //we write this back into the original so its not leaked
                    }
                }
            }

            Texture3D texture = null;

            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(delegate
            {
                // A level count above one requests mipmaps. texture is only assigned inside the
                // main-thread delegate.
                texture = Platform.Instance.GraphicsDevice.CreateTexture3D(width, height, depth, levelCount > 1,
                    true, format, false);
                texture.SetData(mipdata);
            });

            return texture;
        }
    }
}

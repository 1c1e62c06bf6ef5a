using System;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Misc;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    /// <summary>
    /// Loads a cube texture of six square faces sharing one edge length and one level count.
    /// Swizzling uses the 2D format table.
    /// </summary>
    public class TextureCubeReader : ContentTypeReader<TextureCube>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader input)
        {
            SurfaceFormat format = (SurfaceFormat)input.ReadInt32(); //begining of xna 4.0 xnb format
            int size = input.ReadInt32();
            int levelCount = input.ReadInt32();

            // Indexed as [face, level]. The face count is fixed at 6 regardless of content.
            byte[,][] facedata = new byte[6, levelCount][]; //store all mip levels separately

            // The order is face-major: every level of face 0, then every level of face 1, and so
            // on. Swapping these loops would give faces the wrong data.
            for (int face = 0; face < 6; face++) //read data in storage order
            {
                for (int i = 0; i < levelCount; i++)
                {
                    int bytecount = input.ReadInt32();
                    facedata[face, i] = input.ReadBytes(bytecount);
                }
            }

            //because the xnb is produced by the windows build content pipeline (which is something we
            //don't have), the xnb has windows intel little endian data, and we szzle it to the native
            //platform when loaded into memory.
            if (!BitConverter.IsLittleEndian)
            {
                // A null swizzle leaves every face and level in file byte order.
                ByteArraySwizzle swizzle = Texture2DReader.GetSwizzle(format);
                if (swizzle != null)
                {
                    for (int face = 0; face < 6; face++)
                    {
                        for (int i = 0; i < levelCount; i++)
                        {
                            swizzle.SwizzleData(facedata[face, i]); //we write this back into the original so its not leaked
                        }
                    }
                }
            }

            TextureCube textureCube = null;

            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(delegate
            {
                // size is used as both width and height. textureCube is only assigned inside the
                // main-thread delegate.
                textureCube = Platform.Instance.GraphicsDevice.CreateTextureCube(size, levelCount > 1, true, format, 
                    false);
                textureCube.SetData(facedata);
            });

            return textureCube;
        }
    }
}

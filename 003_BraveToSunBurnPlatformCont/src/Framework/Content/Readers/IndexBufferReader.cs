/*
 * Decodes index data, passes it through ByteArraySwizzle on hosts that are not little-endian, and
 * uploads it into a new index buffer through the main-thread dispatcher.
 */
using System;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Misc;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class IndexBufferReader : ContentTypeReader<IndexBuffer>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            // Layout: a boolean format flag, an Int32 byte length, then the raw index bytes.
            bool is_16bitformat = input.ReadBoolean();
            int datasize = input.ReadInt32();
            byte[] data = input.ReadBytes(datasize);
            // The count follows from the element width; for example, 12 bytes give 6 16-bit
            // indices or 3 32-bit ones.
            int indexcount = datasize / (is_16bitformat ? 2 : 4);
            IndexBuffer buffer = null;

            // Skipped on little-endian hosts; otherwise the swizzle is set up for one element
            // type, 2 bytes or 4 bytes wide to match the format.
            if (!BitConverter.IsLittleEndian)
            {
                if (is_16bitformat)
                {
                    ByteArraySwizzle dataswizzle = new ByteArraySwizzle(2);
                    dataswizzle.Set16BitDataType(0);
                    dataswizzle.SwizzleData(data);
                }
                else
                {
                    ByteArraySwizzle dataswizzle = new ByteArraySwizzle(4);
                    dataswizzle.Set32BitDataType(0);
                    dataswizzle.SwizzleData(data);
                }
            }

            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(
                delegate
                    {
                        // The first argument is true for 32-bit indices; buffer stays null unless
                        // this delegate has run by the time Invoke returns.
                        buffer = Platform.Instance.GraphicsDevice.CreateIndexBuffer(!is_16bitformat, indexcount, false);
                        buffer.SetData(data);
                    }
                );
            return buffer;
        }
    }
}

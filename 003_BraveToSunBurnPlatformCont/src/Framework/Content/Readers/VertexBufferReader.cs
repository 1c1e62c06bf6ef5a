/*
 * Loads a vertex buffer from xnb data. It first reads the vertex declaration inline, then reads
 * vertex-count times stride bytes of vertex data. On big-endian hosts it byte-swaps each vertex's
 * fields using a pattern built from the declaration's elements. Finally it creates and fills the
 * buffer through the main-thread dispatcher.
 */
using System;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Misc;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class VertexBufferReader : ContentTypeReader<VertexBuffer>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader reader)
        {
            XnbFormatReader xnbReader = reader as XnbFormatReader;
            // ReadRawObject, used next, exists only on XnbFormatReader.
            if (xnbReader == null)
                throw new Exception("VertexBuffer reader requires an XnbFormatReader.");

            //vertex declaration (not written as an object, just in memory form presumably)
            VertexDeclaration declaration = xnbReader.ReadRawObject<VertexDeclaration>();

            //read vertex data for a new buffer
            int vertexcount = (int)xnbReader.ReadUInt32();
            // The declaration was read without a reader index, by scanning the reader table for
            // one returning VertexDeclaration. Its stride sets the byte count here: for example,
            // 100 vertices with a 32-byte stride read 3200 bytes.
            byte[] data = xnbReader.ReadBytes(vertexcount * declaration.VertexStride);

            //because the xnb is produced by the windows build content pipeline (which is something we
            //don't have), the xnb has windows intel little endian data, and we szzle it to the native
            //platform when loaded into memory.
            SwizzleBytesData(data, declaration);

            VertexBuffer buffer = null;

            // buffer is assigned inside the delegate and returned after Invoke, relying on Invoke
            // having run it first.
            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(delegate
            {
                buffer = Platform.Instance.GraphicsDevice.CreateVertexBuffer(declaration, vertexcount, false);
                buffer.SetData(data);
            });

            return buffer;
        }


        /// <summary>
        /// Builds one pattern the size of a vertex and marks where each element's multi-byte fields
        /// sit, so that a single SwizzleData pass converts every vertex.
        /// </summary>
        void SwizzleBytesData(byte[] vertexData, VertexDeclaration decl)
        {
            if (BitConverter.IsLittleEndian)
                return;

            //byte index swizzle
            ByteArraySwizzle vertexSwizzle = new ByteArraySwizzle(decl.VertexStride);
            // Element formats without a case add nothing, so their bytes stay as stored.
            foreach (VertexElement element in decl.VertexElements)
            {
                switch (element.VertexElementFormat)
                {
                    // These formats are swapped as one 32-bit unit at the element offset.
                    case VertexElementFormat.Single:
                    case VertexElementFormat.Color:
                    case VertexElementFormat.Byte4:
                        vertexSwizzle.Set32BitDataType(element.Offset);
                        break;

                    case VertexElementFormat.HalfVector2:
                    case VertexElementFormat.NormalizedShort2:
                    case VertexElementFormat.Short2:
                        vertexSwizzle.Set16BitDataType(element.Offset);
                        vertexSwizzle.Set16BitDataType(element.Offset + 2);
                        break;

                    case VertexElementFormat.Short4:
                    case VertexElementFormat.HalfVector4:
                    case VertexElementFormat.NormalizedShort4:
                        vertexSwizzle.Set16BitDataType(element.Offset);
                        vertexSwizzle.Set16BitDataType(element.Offset + 2);
                        vertexSwizzle.Set16BitDataType(element.Offset + 4);
                        vertexSwizzle.Set16BitDataType(element.Offset + 6);
                        break;

                    // Float vectors mark one 32-bit field per component; for example, a Vector3 at
                    // offset 12 marks 12, 16 and 20.
                    case VertexElementFormat.Vector2: //two floats
                        vertexSwizzle.Set32BitDataType(element.Offset);
                        vertexSwizzle.Set32BitDataType(element.Offset + 4);
                        break;

                    case VertexElementFormat.Vector3: //three floats
                        vertexSwizzle.Set32BitDataType(element.Offset);
                        vertexSwizzle.Set32BitDataType(element.Offset + 4);
                        vertexSwizzle.Set32BitDataType(element.Offset + 8);
                        break;

                    case VertexElementFormat.Vector4: //four floats
                        vertexSwizzle.Set32BitDataType(element.Offset);
                        vertexSwizzle.Set32BitDataType(element.Offset + 4);
                        vertexSwizzle.Set32BitDataType(element.Offset + 8);
                        vertexSwizzle.Set32BitDataType(element.Offset + 12);
                        break;
                }
            }

            // Swapping is in place, so the data later passed to SetData is in native order.
            vertexSwizzle.SwizzleData(vertexData);
        }
    }
}

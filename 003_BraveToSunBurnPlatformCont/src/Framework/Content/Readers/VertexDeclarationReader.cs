/*
 * Reads a vertex declaration as an Int32 stride and an element count, followed by four Int32
 * values per element (offset, format, usage, index). It then creates the declaration on the device
 * through the main-thread dispatcher.
 */
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class VertexDeclarationReader : ContentTypeReader<VertexDeclaration>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader reader)
        {
            int vertexstride = reader.ReadInt32();
            int count = reader.ReadInt32();

            VertexElement[] elements = new VertexElement[count];
            // With count = 2 the loop consumes eight more Int32 values, making 40 bytes in all
            // with the header. A count of 0 gives an empty element array.
            for (int i = 0; i < count; i++)
            {
                int offset = reader.ReadInt32();
                VertexElementFormat format = (VertexElementFormat)reader.ReadInt32();
                VertexElementUsage usage = (VertexElementUsage)reader.ReadInt32();
                int index = reader.ReadInt32();

                elements[i] = new VertexElement(offset, format, usage, index);
            }

            VertexDeclaration vertexDeclaration = null;

            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(delegate
            {
                vertexDeclaration = Platform.Instance.GraphicsDevice.CreateVertexDeclaration(vertexstride, elements);
            });

            return vertexDeclaration;
        }
    }
}

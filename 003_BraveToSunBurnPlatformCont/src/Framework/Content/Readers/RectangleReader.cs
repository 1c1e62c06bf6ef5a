/*
 * Decodes a rectangle from four consecutive Int32 values.
 */
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class RectangleReader : ContentTypeReader<Rectangle>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader reader)
        {
            int x = reader.ReadInt32();
            int y = reader.ReadInt32();
            int width = reader.ReadInt32();
            int height = reader.ReadInt32();
            // 16 bytes in x, y, width, height order; the locals fix the read order before the
            // constructor runs.
            return new Rectangle(x, y, width, height);
        }
    }
}

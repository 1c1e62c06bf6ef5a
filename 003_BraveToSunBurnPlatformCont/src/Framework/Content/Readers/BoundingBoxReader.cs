/*
 * Reads a bounding box as two Vector3 corners through ContentBinaryReader.ReadBoundingBox, with no
 * thread restriction.
 */
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class BoundingBoxReader : ContentTypeReader<BoundingBox>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadBoundingBox();
        }
    }
}

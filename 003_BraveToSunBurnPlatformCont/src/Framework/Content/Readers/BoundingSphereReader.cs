/*
 * Reads a bounding sphere, a center Vector3 and a float radius, through
 * ContentBinaryReader.ReadBoundingSphere.
 */
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class BoundingSphereReader : ContentTypeReader<BoundingSphere>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadBoundingSphere();
        }
    }
}

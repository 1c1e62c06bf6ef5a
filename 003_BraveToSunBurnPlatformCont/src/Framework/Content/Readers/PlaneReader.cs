/*
 * Reads a plane, its normal and then its distance, through ContentBinaryReader.ReadPlane.
 */
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class PlaneReader : ContentTypeReader<Plane>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadPlane();
        }
    }
}

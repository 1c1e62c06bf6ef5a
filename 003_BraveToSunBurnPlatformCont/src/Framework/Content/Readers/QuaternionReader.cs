/*
 * Reads a quaternion as four floats, X, Y, Z and W, through ContentBinaryReader.ReadQuaternion.
 */
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class QuaternionReader : ContentTypeReader<Quaternion>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadQuaternion();
        }
    }
}

using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    /// <summary>
    /// Reads a serialized vector3 as an actual vector3.
    /// </summary>
    public class Vector3Reader : ContentTypeReader<Vector3>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader input)
        {
            return input.ReadVector3();
        }
    }
}

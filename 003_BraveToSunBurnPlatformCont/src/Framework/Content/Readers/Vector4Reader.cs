using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    /// <summary>
    /// Reads a serialized vector4 as an actual vector4.
    /// </summary>
    public class Vector4Reader : ContentTypeReader<Vector4>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader input)
        {
            return input.ReadVector4();
        }
    }
}

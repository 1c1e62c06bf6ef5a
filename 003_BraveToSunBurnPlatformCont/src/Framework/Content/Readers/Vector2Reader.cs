using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    /// <summary>
    /// Reads a serialized vector2 as an actual vector2.
    /// </summary>
    public class Vector2Reader : ContentTypeReader<Vector2>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader input)
        {
            return input.ReadVector2();
        }
    }
}

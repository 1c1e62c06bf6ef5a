/*
 * Resolves a stored asset name into a loaded asset through ReadExternalReference, returning null
 * for an empty name.
 */
namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class ExternalReferenceReader : ContentTypeReader<object>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadExternalReference<object>();
        }
    }
}

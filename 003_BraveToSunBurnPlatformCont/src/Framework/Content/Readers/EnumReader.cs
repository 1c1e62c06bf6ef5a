/*
 * Decodes an enum value using the enum's underlying integral type.
 */
using System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class EnumReader<T> : ContentTypeReader<T>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            // Enum.GetUnderlyingType gives, for example, byte for an enum declared ": byte" and
            // int by default; ReadRawObject receives it alongside T.
            Type type = Enum.GetUnderlyingType(typeof(T));
            XnbFormatReader formatreader = input as XnbFormatReader;
            if (formatreader == null)
                throw new Exception("Array reader requires an XnbFormatReader.");
            return formatreader.ReadRawObject<T>(type);
        }
    }
}

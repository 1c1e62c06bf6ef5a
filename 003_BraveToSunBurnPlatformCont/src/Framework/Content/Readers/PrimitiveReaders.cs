/*
 * Maps each built-in scalar type, plus string and object, to a reader that calls the matching
 * BinaryReader method and returns the value boxed as object. Every reader allows background
 * loading. Only ObjectReader depends on XnbFormatReader, and it hands the work to that reader's
 * ReadObject.
 */
using System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    /// <summary>
    /// One byte, 0 to 255.
    /// </summary>
    public class ByteReader : ContentTypeReader<byte>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadByte();
        }
    }

    /// <summary>
    /// One byte read as a two's-complement value, -128 to 127.
    /// </summary>
    public class SByteReader : ContentTypeReader<sbyte>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadSByte();
        }
    }

    /// <summary>
    /// Two bytes, little-endian, as BinaryReader always reads them.
    /// </summary>
    public class Int16Reader : ContentTypeReader<short>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadInt16();
        }
    }

    /// <summary>
    /// Two bytes, little-endian, 0 to 65535.
    /// </summary>
    public class UInt16Reader : ContentTypeReader<ushort>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadUInt16();
        }
    }

    /// <summary>
    /// Four bytes, little-endian.
    /// </summary>
    public class Int32Reader : ContentTypeReader<int>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadInt32();
        }
    }

    /// <summary>
    /// Four bytes, little-endian, unsigned.
    /// </summary>
    public class UInt32Reader : ContentTypeReader<uint>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadUInt32();
        }
    }

    /// <summary>
    /// Eight bytes, little-endian.
    /// </summary>
    public class Int64Reader : ContentTypeReader<long>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadInt64();
        }
    }

    /// <summary>
    /// Eight bytes, little-endian, unsigned.
    /// </summary>
    public class UInt64Reader : ContentTypeReader<ulong>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadUInt64();
        }
    }

    /// <summary>
    /// A 4-byte IEEE 754 single-precision value.
    /// </summary>
    public class SingleReader : ContentTypeReader<float>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadSingle();
        }
    }

    /// <summary>
    /// An 8-byte IEEE 754 double-precision value.
    /// </summary>
    public class DoubleReader : ContentTypeReader<double>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadDouble();
        }
    }

    /// <summary>
    /// One byte; zero reads as false and any other value reads as true.
    /// </summary>
    public class BooleanReader : ContentTypeReader<bool>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadBoolean();
        }
    }

    /// <summary>
    /// Decoded with the reader's text encoding; ContentBinaryReader passes only the stream to its
    /// base, so that encoding is UTF-8 and one character may take one to three bytes.
    /// </summary>
    public class CharReader : ContentTypeReader<char>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadChar();
        }
    }

    /// <summary>
    /// A 7-bit-encoded byte length followed by that many UTF-8 bytes, so an empty string is the
    /// single byte 0.
    /// </summary>
    public class StringReader : ContentTypeReader<string>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            return input.ReadString();
        }
    }

    /// <summary>
    /// Throws unless input is an XnbFormatReader; the value itself comes from its
    /// ReadObject&lt;object&gt;.
    /// </summary>
    public class ObjectReader : ContentTypeReader<object>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            XnbFormatReader formatreader = input as XnbFormatReader;
            if (formatreader == null)
                throw new Exception("Object reader requires an XnbFormatReader.");
            return formatreader.ReadObject<object>();
        }
    }
}

/*
 * Decodes a DateTime packed into one 64-bit value that holds both its ticks and its kind.
 */
using System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class DateTimeReader : ContentTypeReader<DateTime>
    {
        private const ulong KindFilter = unchecked((ulong)-4611686018427387904);
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            ulong data = input.ReadUInt64();
            long ticks = unchecked((long)(data & ~KindFilter));
            // The top two bits become the kind, so 0, 1 and 2 map to Unspecified, Utc and Local;
            // the ticks are the value with the KindFilter bits cleared.
            DateTimeKind kind = unchecked((DateTimeKind)((data >> 62) & 3L));
            return new DateTime(ticks, kind);
        }
    }
}

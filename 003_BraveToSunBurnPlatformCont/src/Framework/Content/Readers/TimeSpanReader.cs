/*
 * Rebuilds a TimeSpan from one serialized 64-bit integer.
 */
using System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class TimeSpanReader : ContentTypeReader<TimeSpan>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader input)
        {
            // The Int64 is the tick count, in 100-nanosecond units.
            return new TimeSpan(input.ReadInt64());
        }
    }
}

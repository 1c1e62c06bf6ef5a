/*
 * Decodes a typed array whose elements are read one by one through XnbFormatReader.
 */
using System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class ArrayReader<T> : ContentTypeReader<T[]>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            XnbFormatReader formatreader = input as XnbFormatReader;
            if (formatreader == null)
                throw new Exception("Array reader requires an XnbFormatReader.");
            
            // A 32-bit unsigned count precedes the elements; zero gives an empty array.
            uint count = input.ReadUInt32();
            T[] array = new T[count];
            // The choice between raw and object reading is made once from T, so every element of
            // one array goes through the same path.
            if (typeof(T).IsValueType)
            {
                for (uint i = 0; i < count; i++)
                {
                    array[i] = formatreader.ReadRawObject<T>();
                }
            }
            else
            {
                for (uint i = 0; i < count; i++)
                {
                    array[i] = formatreader.ReadObject<T>();
                }
            }
            return array;
        }
    }
}

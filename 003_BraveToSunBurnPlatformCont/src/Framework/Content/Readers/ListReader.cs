/*
 * Decodes a List whose items are read one by one through XnbFormatReader.
 */
using System;
using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class ListReader<T> : ContentTypeReader<List<T>>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            XnbFormatReader formatreader = input as XnbFormatReader;
            if (formatreader == null)
                throw new Exception("List reader requires an XnbFormatReader.");

            // A 32-bit signed count; zero or a negative value yields an empty list. Value-type
            // items go through ReadRawObject and all others through ReadObject, decided once from
            // T.
            int count = input.ReadInt32();
            Type type = typeof(T);
            var list = new List<T>();
            for (int i = 0; i < count; i++)
            {
                T item;
                if (type.IsValueType)
                {
                    item = formatreader.ReadRawObject<T>();
                }
                else
                {
                    item = formatreader.ReadObject<T>();
                }
                list.Add(item);
            }

            return list;
        }
    }
}

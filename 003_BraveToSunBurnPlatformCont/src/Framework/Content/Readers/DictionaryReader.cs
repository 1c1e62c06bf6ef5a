/*
 * Decodes a Dictionary by reading a key and then a value for each entry through XnbFormatReader.
 */
using System;
using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class DictionaryReader<TKey, TValue> : ContentTypeReader<Dictionary<TKey, TValue>>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            XnbFormatReader formatreader = input as XnbFormatReader;
            if (formatreader == null)
                throw new Exception("Dictionary reader requires an XnbFormatReader.");

            Type keytype = typeof(TKey);
            Type valuetype = typeof(TValue);
            var dictionary = new Dictionary<TKey, TValue>();
            // A 32-bit signed count; zero or a negative value yields an empty dictionary because
            // the loop never runs.
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                TKey k;
                // Keys and values pick raw or object reading independently from their own types,
                // so a string-to-int map reads keys through ReadObject and values through
                // ReadRawObject.
                if (keytype.IsValueType)
                {
                    k = formatreader.ReadRawObject<TKey>();
                }
                else
                {
                    k = formatreader.ReadObject<TKey>();
                }
                TValue v;
                if (valuetype.IsValueType)
                {
                    v = formatreader.ReadRawObject<TValue>();
                }
                else
                {
                    v = formatreader.ReadObject<TValue>();
                }
                // Add throws on a duplicate or null key, so such data aborts the whole read
                // instead of overwriting an entry.
                dictionary.Add(k, v);
            }

            return dictionary;
        }
    }
}

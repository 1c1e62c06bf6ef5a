/*
 * Rebuilds a sprite font from xnb data by reading the glyph texture, glyph rectangles, characters,
 * spacing values, kerning list and an optional default character in a fixed stream order, then
 * builds the Font through the main-thread dispatcher.
 */
using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.System;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class SpriteFontReader : ContentTypeReader<object>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader reader)
        {
            //note: custom reader exists here because we fixup some generic objects and apply platform specifics
            XnbFormatReader xnbReader = reader as XnbFormatReader;
            // ReadObject exists only on XnbFormatReader, so any other ContentBinaryReader is
            // refused before a byte is consumed.
            if (xnbReader == null)
                throw new Exception("Font reader requires an XnbFormatReader.");

            // Each ReadObject call first reads a 7-bit reader index, and an index of 0 yields
            // default(T), so any of these objects may come back null.
            Texture2D texture = xnbReader.ReadObject<Texture2D>(); //readXXX methods required to read specific typed objects
            List<Rectangle> charbounds = xnbReader.ReadObject<List<Rectangle>>();
            List<Rectangle> charcropping = xnbReader.ReadObject<List<Rectangle>>();
            List<char> characters = xnbReader.ReadObject<List<char>>();
            int lineSpacing = reader.ReadInt32();
            float spacing = reader.ReadSingle();
            List<Vector3> kern = xnbReader.ReadObject<List<Vector3>>();

            char? defaultchar = null;
            if (reader.ReadBoolean()) //if it has a default char
                defaultchar = reader.ReadChar();

            Font font = null;

            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(delegate
            {
                // The characters list is passed before the two rectangle lists, which is not the
                // order they were read in.
                font = new Font(texture, characters, charbounds, charcropping, lineSpacing, spacing, kern, defaultchar);
            });

            return font;
        }
    }
}

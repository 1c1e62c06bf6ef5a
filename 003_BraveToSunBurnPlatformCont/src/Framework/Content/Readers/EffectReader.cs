/*
 * Refuses this effect content: Read always throws, naming the importer and processor setting to
 * use instead.
 */
using System;
using BraveTo.SunBurn.Framework.Graphics.Effects;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class EffectReader : ContentTypeReader<Effect>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            throw new Exception("Xna 4.0 effects not supported. Instead set the fx file importer and processor to 'FX Shader - XNA Framework'.");
        }
    }
}

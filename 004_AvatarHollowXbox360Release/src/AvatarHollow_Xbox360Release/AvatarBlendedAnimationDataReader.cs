/*
 * Supplies a background-loadable content reader for the blended animation type; Read checks that
 * the input is an XNB stream and returns a default instance.
 */
using BraveTo.SunBurn.Framework.Content;
using AvatarAnimationCore;
using Microsoft.Xna.Framework.GamerServices;
using System;

namespace AvatarHollow_Xbox360Release
{
    public class AvatarBlendedAnimationDataReader : ContentTypeReader<AvatarBlendedAnimation>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(BraveTo.SunBurn.Framework.Content.ContentBinaryReader input)
        {
            XnbFormatReader cbr = input as XnbFormatReader;

            if (cbr == null)
                throw new Exception("Reader requires an xnb file stream.");

            // The object is built with its defaults, and nothing is read from the stream.
            return new AvatarBlendedAnimation();
        }
    }
}

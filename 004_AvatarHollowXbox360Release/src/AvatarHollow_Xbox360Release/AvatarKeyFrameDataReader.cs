/*
 * Reads one avatar keyframe from an XNB stream in a fixed order: bone index, transform matrix,
 * time. Any other reader type is rejected with an exception.
 */
using System;
using BraveTo.SunBurn.Framework.Content;
using AvatarAnimationCore;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarHollow_Xbox360Release
{
    public class AvatarKeyFrameDataReader : ContentTypeReader<AvatarKeyFrame>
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

            AvatarKeyFrame frame = new AvatarKeyFrame();
            frame.Bone = cbr.ReadInt32();
            // The matrix from the stream is converted into the engine's matrix type and written
            // straight into frame.Transform by reference.
            GameLibrary.XnaMathUtil.toXnaMatrix(cbr.ReadMatrix(), ref frame.Transform);
            // The stored double is read as milliseconds, so 250.0 becomes a time of a quarter
            // second.
            frame.Time = TimeSpan.FromMilliseconds(cbr.ReadDouble());

            return frame;
        }
    }
}

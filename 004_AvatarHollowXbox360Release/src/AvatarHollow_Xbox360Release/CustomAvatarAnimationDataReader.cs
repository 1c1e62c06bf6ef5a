using System;
using System.Collections.Generic;
using System.Linq;
using BraveTo.SunBurn.Framework.Content;
using AvatarAnimationCore;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarHollow_Xbox360Release
{
    /// <summary>
    /// Content reader for custom Avatar animation data.
    /// </summary>
    public class CustomAvatarAnimationDataReader : ContentTypeReader<CustomAvatarAnimationData>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        /// <summary>
        /// Reads animation keyframe data from xnb's.
        /// </summary>
        /// <param name="input">The ContentReader instance wrapping the data stream.</param>
        /// <returns></returns>
        public override object Read(BraveTo.SunBurn.Framework.Content.ContentBinaryReader input)
        {
            //inner binary reader should always be casted as an xnb format type reader
            XnbFormatReader cbr = input as XnbFormatReader;

            //throw if not performed from xnb input stream
            if (cbr == null)
                throw new Exception("Reader requires an xnb file stream.");

            //read in keyframe data from xnb file
            CustomAvatarAnimationData data = new CustomAvatarAnimationData();
            data.Name = cbr.ReadString();
            data.Length = TimeSpan.FromSeconds(cbr.ReadDouble());

            int keyframes = cbr.ReadInt32();
            List<AvatarKeyFrame> frameList = new List<AvatarKeyFrame>();

            for (int i = 0; i < keyframes; i++)
            {
                AvatarKeyFrame frame = new AvatarKeyFrame();
                frame.Bone = cbr.ReadInt32();
                GameLibrary.XnaMathUtil.toXnaMatrix(cbr.ReadMatrix(), ref frame.Transform);
                frame.Time = TimeSpan.FromSeconds(cbr.ReadDouble());
                frameList.Add(frame);
            }

            data.Keyframes = frameList;
            
            return data;
        }
    }
}

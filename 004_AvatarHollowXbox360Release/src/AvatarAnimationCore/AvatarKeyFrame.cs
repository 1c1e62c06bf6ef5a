using System;
using Microsoft.Xna.Framework;

namespace AvatarAnimationCore
{
    /// <summary>
    /// One keyframe of a custom avatar animation: a bone's transform from a given time on.
    /// </summary>
    public class AvatarKeyFrame
    {
        /// <summary>
        /// Index of the avatar bone the keyframe moves.
        /// </summary>
        public int Bone;

        /// <summary>
        /// The bone's transform relative to its bind pose.
        /// </summary>
        public Matrix Transform;

        /// <summary>
        /// Time in the animation at which the keyframe takes effect.
        /// </summary>
        public TimeSpan Time;
    }
}

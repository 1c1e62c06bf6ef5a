using System;

namespace AvatarAnimationCore
{
    /// <summary>
    /// A keyframe of an avatar's facial expression track; the stand-in avatar has no face, so only its time is kept.
    /// </summary>
    public class AvatarExpressionKeyFrame
    {
        /// <summary>
        /// Time in the animation at which the expression takes effect.
        /// </summary>
        public TimeSpan Time;
    }
}

using System;
using System.Collections.Generic;

namespace AvatarAnimationCore
{
    /// <summary>
    /// A custom avatar animation as loaded from content: its name, length and keyframes in time order.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        /// <summary>
        /// Name of the animation.
        /// </summary>
        public string Name;

        /// <summary>
        /// Length of the animation.
        /// </summary>
        public TimeSpan Length;

        /// <summary>
        /// The keyframes, sorted by time.
        /// </summary>
        public List<AvatarKeyFrame> Keyframes;
    }
}

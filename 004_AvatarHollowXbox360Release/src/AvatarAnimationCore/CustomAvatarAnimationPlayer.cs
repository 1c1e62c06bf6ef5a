using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarAnimationCore
{
    /// <summary>
    /// Plays a custom avatar animation from its keyframes: each bone holds the transform of its
    /// latest keyframe at the current position (the bind pose before its first one).
    /// </summary>
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        #region Fields

        private TimeSpan length;
        private IList<AvatarKeyFrame> keyframes;

        private TimeSpan currentPosition;
        private Matrix[] boneTransforms = new Matrix[AvatarRenderer.BoneCount];
        private ReadOnlyCollection<Matrix> boneTransformsReadOnly;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a player at the start of the animation.
        /// </summary>
        /// <param name="name">Name of the animation.</param>
        /// <param name="length">Length of the animation.</param>
        /// <param name="keyframes">The keyframes, sorted by time.</param>
        /// <param name="expressionFrames">The facial expression keyframes, or null.</param>
        public CustomAvatarAnimationPlayer( string name, TimeSpan length, IList<AvatarKeyFrame> keyframes, IList<AvatarExpressionKeyFrame> expressionFrames )
        {
            this.length = length;
            this.keyframes = keyframes;
            boneTransformsReadOnly = Array.AsReadOnly( boneTransforms );
            CurrentPosition = TimeSpan.Zero;
        }

        #endregion

        #region IAvatarAnimation

        /// <summary>
        /// Each bone's transform relative to its bind pose at the current position.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransformsReadOnly; }
        }

        /// <summary>
        /// Position in the animation; setting it poses the bones there.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                currentPosition = value;
                UpdateBoneTransforms();
            }
        }

        /// <summary>
        /// Length of the animation.
        /// </summary>
        public TimeSpan Length
        {
            get { return length; }
        }

        /// <summary>
        /// Moves the position on, wrapping at the end when looping and holding the end otherwise.
        /// </summary>
        public void Update( TimeSpan elapsedAnimationTime, bool loop )
        {
            TimeSpan position = currentPosition + elapsedAnimationTime;
            if( position >= length )
            {
                position = ( loop && length > TimeSpan.Zero ) ? TimeSpan.FromTicks( position.Ticks % length.Ticks ) : length;
            }
            CurrentPosition = position;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Applies every keyframe up to the current position, in time order, over the bind pose.
        /// </summary>
        private void UpdateBoneTransforms()
        {
            for( int bone = 0; bone < boneTransforms.Length; bone++ )
            {
                boneTransforms[bone] = Matrix.Identity;
            }

            if( keyframes == null )
            {
                return;
            }

            foreach( AvatarKeyFrame keyframe in keyframes )
            {
                if( keyframe.Time > currentPosition )
                {
                    break;
                }
                boneTransforms[keyframe.Bone] = keyframe.Transform;
            }
        }

        #endregion
    }
}

// Stand-in for Microsoft XNA Game Studio 4.0 (Xbox 360), not served by any registry: avatars, which exist
// only on the console. A gamer's avatar description is always valid; the renderer has the 71-bone
// skeleton (a bind pose and a parent tree, parents before children), is ready at once and counts its
// draws; a preset animation holds the bind pose (no keyframes of its own) over its length.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    #region AvatarDescription

    /// <summary>
    /// The look of a gamer's avatar.
    /// </summary>
    public class AvatarDescription
    {
        private AvatarDescription()
        {
        }

        public bool IsValid
        {
            get { return true; }
        }

        public static IAsyncResult BeginGetFromGamer( Gamer gamer, AsyncCallback callback, object state )
        {
            return CompletedAsyncResult.Complete( callback, state, new AvatarDescription() );
        }

        public static AvatarDescription EndGetFromGamer( IAsyncResult result )
        {
            return ( AvatarDescription )( ( CompletedAsyncResult )result ).Result;
        }
    }

    #endregion

    #region AvatarRenderer

    public enum AvatarRendererState
    {
        Ready
    }

    /// <summary>
    /// Draws an avatar posed by an animation.
    /// </summary>
    public class AvatarRenderer
    {
        /// <summary>The number of bones of every avatar skeleton.</summary>
        public const int BoneCount = 71;

        private static ReadOnlyCollection<Matrix> _BindPose;
        private static ReadOnlyCollection<int> _ParentBones;

        static AvatarRenderer()
        {
            // A plain tree: bone i hangs from bone (i - 1) / 2, offset up and to its side.
            Matrix[] bindPose = new Matrix[BoneCount];
            int[] parentBones = new int[BoneCount];
            bindPose[0] = Matrix.CreateTranslation( 0f, 0.8f, 0f );
            parentBones[0] = -1;
            for( int bone = 1; bone < BoneCount; bone++ )
            {
                parentBones[bone] = ( bone - 1 ) / 2;
                bindPose[bone] = Matrix.CreateTranslation( ( bone % 2 == 1 ) ? -0.05f : 0.05f, 0.1f, 0f );
            }
            _BindPose = Array.AsReadOnly( bindPose );
            _ParentBones = Array.AsReadOnly( parentBones );
        }

        public AvatarRenderer( AvatarDescription avatarDescription )
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        /// <summary>Each bone's transform relative to its parent in the rest pose.</summary>
        public ReadOnlyCollection<Matrix> BindPose
        {
            get { return _BindPose; }
        }

        /// <summary>Each bone's parent bone, -1 for the root.</summary>
        public ReadOnlyCollection<int> ParentBones
        {
            get { return _ParentBones; }
        }

        public AvatarRendererState State
        {
            get { return AvatarRendererState.Ready; }
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 LightDirection { get; set; }

        /// <summary>How many times the avatar was drawn.</summary>
        public int DrawCount { get; private set; }

        public void Draw( IAvatarAnimation animation )
        {
            DrawCount++;
        }
    }

    #endregion

    #region Animations

    /// <summary>
    /// An avatar animation: bone transforms (relative to the bind pose) at the current position.
    /// </summary>
    public interface IAvatarAnimation
    {
        ReadOnlyCollection<Matrix> BoneTransforms { get; }

        TimeSpan CurrentPosition { get; set; }

        TimeSpan Length { get; }

        void Update( TimeSpan elapsedAnimationTime, bool loop );
    }

    public enum AvatarAnimationPreset
    {
        Stand1
    }

    /// <summary>
    /// A preset animation of the console; here it holds the bind pose.
    /// </summary>
    public class AvatarAnimation : IAvatarAnimation
    {
        private ReadOnlyCollection<Matrix> _BoneTransforms;

        public AvatarAnimation( AvatarAnimationPreset animationPreset )
        {
            Matrix[] transforms = new Matrix[AvatarRenderer.BoneCount];
            for( int bone = 0; bone < transforms.Length; bone++ )
                transforms[bone] = Matrix.Identity;
            _BoneTransforms = Array.AsReadOnly( transforms );
            Length = TimeSpan.FromSeconds( 5 );
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return _BoneTransforms; }
        }

        public TimeSpan CurrentPosition { get; set; }

        public TimeSpan Length { get; private set; }

        /// <summary>
        /// Moves the position on, wrapping at the end when looping and holding the end otherwise.
        /// </summary>
        public void Update( TimeSpan elapsedAnimationTime, bool loop )
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            if( position >= Length )
                position = loop ? TimeSpan.FromTicks( position.Ticks % Length.Ticks ) : Length;
            CurrentPosition = position;
        }
    }

    #endregion
}

namespace AvatarAnimationCore
{
    /// <summary>
    /// A keyframe of an avatar's facial expression track; the stand-in avatar has no face, so it holds nothing.
    /// </summary>
    public class AvatarExpressionKeyFrame
    {
    }
}

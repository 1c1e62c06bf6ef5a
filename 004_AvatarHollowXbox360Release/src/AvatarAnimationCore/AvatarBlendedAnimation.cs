namespace AvatarAnimationCore
{
    /// <summary>
    /// An avatar animation blended from others, as read from content; the game reads it but plays none yet.
    /// </summary>
    public class AvatarBlendedAnimation
    {
    }
}

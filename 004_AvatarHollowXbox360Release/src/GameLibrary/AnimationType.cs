namespace GameLibrary
{
    /// <summary>
    /// What a player is doing; each value is the key of the animation played for it
    /// in the player's animation table (see <see cref="AvatarAnimations"/>).
    /// </summary>
    public enum AnimationType
    {
        IDLE = AvatarAnimations.Idle,
        WALK = AvatarAnimations.Run,

        /// <summary>
        /// The bind pose; no animation plays it.
        /// </summary>
        TPOSE = AvatarAnimations.Idle + 1
    }
}

namespace GameLibrary
{
    /// <summary>
    /// The avatar animations the game loads, by their key in the player's animation table.
    /// </summary>
    public enum AvatarAnimations
    {
        SwingHammer,
        Run,
        Faint,
        QuickStrike,
        SwirlingRage,
        RockOfAges,
        ShootArrow,
        CastPulse,
        CastFinal,
        Idle
    }
}

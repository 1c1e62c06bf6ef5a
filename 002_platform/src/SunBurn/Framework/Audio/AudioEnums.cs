namespace BraveTo.SunBurn.Framework.Audio
{
    #region AudioChannels

    /// <summary>
    /// Number of channels in sound data (the value is the channel count).
    /// </summary>
    public enum AudioChannels
    {
        /// <summary>
        /// One channel.
        /// </summary>
        Mono = 1,
        /// <summary>
        /// Two channels.
        /// </summary>
        Stereo = 2
    }

    #endregion


    #region SoundState

    /// <summary>
    /// Playback state of a sound effect source.
    /// </summary>
    public enum SoundState
    {
        /// <summary>
        /// The sound is playing.
        /// </summary>
        Playing,
        /// <summary>
        /// The sound is paused.
        /// </summary>
        Paused,
        /// <summary>
        /// The sound is stopped.
        /// </summary>
        Stopped
    }

    #endregion
}

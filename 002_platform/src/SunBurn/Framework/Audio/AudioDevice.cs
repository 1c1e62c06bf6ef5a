using System;
using System.Linq;


namespace BraveTo.SunBurn.Framework.Audio
{
    #region AudioDevice base class

    /// <summary>
    /// Audio device independent interface for creating sound effects.
    /// </summary>
    /// <remarks>
    /// All reference types internal to Sunburn platform framework are read-only
    /// to the caller. Although this restricts some forms of flexibility, it
    /// allows for more substantial scalability and thread safety analysis.
    /// Whenever setting/getting reference types is required, functions and indexers
    /// are used instead of fields or properties.
    /// </remarks>
    public abstract class AudioDevice : IDisposable
    {
        #region Public interface



        /// <summary>
        /// Adjust the overall volume of all SoundEffectSources
        /// </summary>
        public abstract float MasterVolume { get; set; }

        /// <summary>
        /// Adjust the overall doppler scale of all SoundEffectSources
        /// </summary>
        /// <remarks>1 is default, 0 means no sound, everything else acts more like
        /// an exaggeration of the default.</remarks>
        public abstract float MasterDopplerScale { get; set; }


        /// <summary>
        /// Creates a SoundEffect object that is always freshly allocated.
        /// </summary>
        /// <param name="buffer">
        /// Required: A buffer containing integer Pulse-Code Modulated data.
        /// The buffer will be copied to an internal buffer, so it can be reused 
        /// after it is passed in. If you set the loop points way up at the end of 
        /// the buffer, they will be ignored and wrapped back to the beginning.
        /// </param>
        /// <param name="sampleRate">
        /// Required: Sample rate, in Hertz (Hz). Should be between 8000 and 48000 Hz.
        /// </param>
        /// <param name="bitsPerSample">
        /// Required: Bits per sample. Only 16 bit samples are supported.
        /// </param>
        /// <param name="channels">
        /// Required: Number of channels (mono or stereo) in the buffer. 
        /// </param>
        public abstract SoundEffect CreateSoundEffect( byte[] buffer, int sampleRate, int bitsPerSample,
                                                       AudioChannels channels );


        /// <summary>
        /// Creates a SoundEffect object that is always freshly allocated.
        /// </summary>
        /// <param name="buffer">
        /// Required: A buffer containing integer Pulse-Code Modulated data.
        /// The buffer will be copied to an internal buffer, so it can be reused 
        /// after it is passed in. If you set the loop points way up at the end of 
        /// the buffer, they will be ignored and wrapped back to the beginning.
        /// </param>
        /// <param name="offset">Offset in bytes from the start of the buffer parameter to use as sound data.</param>
        /// <param name="count">Number of bytes to use from the buffer parameter. This is not the same as 
        /// samples or seconds of sound. Bytes are a lower level measurement and depend on bits per sample.</param>
        /// <param name="sampleRate">
        /// Required: Sample rate, in Hertz (Hz). Should be between 8000 and 48000 Hz.
        /// </param>
        /// <param name="bitsPerSample">
        /// Required: Bits per sample. Only 16 bit samples are supported.
        /// </param>
        /// <param name="channels">
        /// Required: Number of channels (mono or stereo) in the buffer. 
        /// </param>
        /// <param name="loopStart">
        /// Optional: Start sample for introduction.
        /// If the loopStart and loopLength parameters are zero, the whole sound
        /// will be loooped from beginning to end.
        /// </param>
        /// <param name="loopLength">
        /// Optional: Number of samples to loop after the introduction.
        /// If the loopStart and loopLength parameters are zero, the whole sound
        /// will be loooped from beginning to end.
        /// </param>
        public abstract SoundEffect CreateSoundEffect( byte[] buffer, int offset, int count, int sampleRate,
            int bitsPerSample, AudioChannels channels, int loopStart, int loopLength );

        #endregion



        /// <summary>
        /// If applicable, actions will be taken to obtain control of the sound device.
        /// The platform must be re-initialized before attempting to use again.
        /// </summary>
        public abstract void Dispose();


        /// <summary>
        /// Called after platform initialize to set any associated requirements for sound output.
        /// </summary>
        public abstract void SetTargetWindow( object window );



    }

    #endregion
}

using System;
using System.Linq;

namespace BraveTo.SunBurn.Framework.Audio
{
    #region SoundEffectSource base class

    /// <summary>
    /// Audio device independent sound effect source class. Used to play sound
    /// effects from created by a SoundEffect object. One or more SoundEffectSources
    /// can be live at any given time.
    /// </summary>
    /// <remarks>
    /// All reference types internal to Sunburn platform framework are read-only
    /// to the caller. Although this restricts some forms of flexibility, it
    /// allows for more substantial scalability and thread safety analysis.
    /// Whenever setting/getting reference types is required, functions and indexers
    /// are used instead of fields or properties.
    /// </remarks>
    public abstract class SoundEffectSource : IDisposable
    {
        #region SoundEffectSource Base Class Public Interface
        /// <summary>
        /// Determines if sound should be looped or not.
        /// </summary>
        public abstract bool Looped { get; set; }


        /// <summary>
        /// Get the current sound emitting state of the sound effect source.
        /// </summary>
        public abstract SoundState State { get; }


        /// <summary>
        /// Volume scale
        /// </summary>
        /// <remarks>0.0 is silence, 1.0 is max (default).</remarks>
        public abstract float Volume { get; set; }

        /// <summary>
        /// Optionally adjust 3d parameters with a listener reference.
        /// </summary>
        /// <param name="listener">Required: Your best estimate for the current head tilt transform geometry.</param>
        /// <param name="emitter">Optional: Description of the parameters of this sound.</param>
        public abstract void Apply( AudioListener listener, AudioEmitter emitter );

        /// <summary>
        /// Required: Allows for interaction with hardware acceleration.
        /// </summary>
        public abstract void Apply();


        /// <summary>
        /// Deallocate the current sound effect source. This interface should 
        /// be considered volatile.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Pause playing the sound effect.
        /// </summary>
        public abstract void Pause();


        /// <summary>
        /// Play the sound effect. If paused, will resume, otherwise the sound
        /// effect will start playing immediately.
        /// </summary>
        public abstract void Play();


        /// <summary>
        /// Stop playing the sound effect
        /// </summary>
        /// <param name="immediate">true - abort and reset immediately, false - finish playing, including the release tail.</param>
        public abstract void Stop( bool immediate );


        /// <summary>
        /// Overloaded method resolution for terminating sound immediately.
        /// </summary>
        public void Stop()
        {
            Stop( true );
        }


        #endregion
    }

    #endregion
}

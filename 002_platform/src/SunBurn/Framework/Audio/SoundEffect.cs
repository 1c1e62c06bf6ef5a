using System;
using System.Linq;

namespace BraveTo.SunBurn.Framework.Audio
{
    #region SoundEffect base class

    /// <summary>
    /// Audio device independent sound effect class. Defines a sound effect
    /// from which one or more instances of SoundEffectSource can be played 
    /// simultaneously.
    /// </summary>
    /// <remarks>
    /// All reference types internal to Sunburn platform framework are read-only
    /// to the caller. Although this restricts some forms of flexibility, it
    /// allows for more substantial scalability and thread safety analysis.
    /// Whenever setting/getting reference types is required, functions and indexers
    /// are used instead of fields or properties.
    /// </remarks>
    public abstract class SoundEffect : IDisposable
    {
        #region SoundEffect Base Class public interface

        /// <summary>
        /// Length of the sound
        /// </summary>
        public abstract TimeSpan Duration
        {
            get;
        }

        /// <summary>
        /// Creates a new source used for playing this sound.
        /// </summary>
        /// <param name="is3dSource">true if 3d calculations will apply to this source</param>
        public abstract SoundEffectSource CreateSource(bool is3dSource);

        /// <summary>
        /// Releases sampled audio buffer from device.
        /// </summary>
        public abstract void Dispose();

        #endregion
    }

    #endregion
}

#region Using Statements

using BraveTo.SunBurn.Framework.Primitives;

#endregion

namespace BraveTo.SunBurn.Framework.Audio
{
    #region AudioEmitter class

    /// <summary>
    /// Defines the characteristics of a sound emitter in 3d space.
    /// </summary>
    /// <remarks>
    /// All reference types internal to Sunburn platform framework are read-only
    /// to the caller. Although this restricts some forms of flexibility, it
    /// allows for more substantial scalability and thread safety analysis.
    /// Whenever setting/getting reference types is required, functions and indexers
    /// are used instead of fields or properties.
    /// </remarks>
    public class AudioEmitter : AudioListener
    {
        public float DopplerScale { get; set; }
        public float Radius { get; set; }
        public float Volume { get; set; }

        public AudioEmitter()
        {
            DopplerScale = 1;
            Radius = 100;
            Volume = 1;
        }
    }

    #endregion
}

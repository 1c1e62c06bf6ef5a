using BraveTo.SunBurn.Framework;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Audio
{
    #region AudioListener class

    /// <summary>
    /// Defines the characteristics and localization of a sound
    /// listener in 3d space.
    /// </summary>
    /// <remarks>
    /// All reference types internal to Sunburn platform framework are read-only
    /// to the caller. Although this restricts some forms of flexibility, it
    /// allows for more substantial scalability and thread safety analysis.
    /// Whenever setting/getting reference types is required, functions and indexers
    /// are used instead of fields or properties.
    /// </remarks>
    public class AudioListener
    {
        public Vector3 Forward { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Up { get; set; }
        public Vector3 Velocity { get; set; }

        public AudioListener()
        {
            Forward = Vector3.Forward;
            Position = Vector3.Zero;
            Up = Vector3.Up;
            Velocity = Vector3.Zero;
        }
    }

    #endregion
}

using BraveTo.SunBurn.Framework.Audio;
using BraveTo.SunBurn.Framework.Content;

namespace GameLibrary
{
    /// <summary>
    /// Plays the menu music, looping, until stopped.
    /// </summary>
    public class MusicManager
    {
        private SoundEffect menuMusic;
        private SoundEffectSource source;

        /// <summary>
        /// Loads the music.
        /// </summary>
        public void LoadContent( ContentDatabase content )
        {
            menuMusic = content.Load<SoundEffect>( "Music/Menu" );
        }

        /// <summary>
        /// Starts the menu music unless it is playing.
        /// </summary>
        public void Play()
        {
            if( source == null )
            {
                source = menuMusic.CreateSource( false );
                source.Looped = true;
                source.Play();
            }
        }

        /// <summary>
        /// Stops the music.
        /// </summary>
        public void Stop()
        {
            if( source != null )
            {
                source.Stop();
                source.Dispose();
                source = null;
            }
        }

        /// <summary>
        /// Whether the music is playing.
        /// </summary>
        public bool IsPlaying
        {
            get { return source != null; }
        }
    }
}

using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Graphics.Sprites;

namespace GameLibrary
{
    /// <summary>
    /// The game's fonts, loaded from content.
    /// </summary>
    public static class Fonts
    {
        /// <summary>
        /// Orion, 24 point.
        /// </summary>
        public static Font Orion24;

        /// <summary>
        /// Loads the fonts.
        /// </summary>
        public static void LoadContent( ContentDatabase content )
        {
            Orion24 = content.Load<Font>( "Fonts/Orion24" );
        }
    }
}

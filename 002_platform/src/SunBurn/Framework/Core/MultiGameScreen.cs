using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Core
{
    #region MultiGameScreen class

    /// <summary>
    /// Manages an explicit group of GameScreens by forwarding action updates to each. 
    /// </summary>
    /// <remarks>
    /// This class can be used to group screens that must be processed as part of a game screen.
    /// This is primarly used when the platform expects a single game screen in certain areas or 
    /// when a simple subset of screens can be easily merged as a single unique activity.
    /// </remarks>
    public class MultiGameScreen : GameScreen
    {
        #region MultiGameScreen Members

        /// <summary>
        /// Screens that are managed by this object.
        /// </summary>
        public List< GameScreen > GameScreens { get; private set; }


        /// <summary>
        /// Creates an empty multiple game screen container.
        /// </summary>
        public MultiGameScreen()
        {
            // Starts empty, so every forwarded call does nothing until screens are added.
            GameScreens = new List< GameScreen >();
        }


        /// <summary>
        /// Calls LoadContent on each contained screen.
        /// </summary>
        public override void LoadContent()
        {
            foreach ( GameScreen screen in GameScreens )
                screen.LoadContent();
        }


        /// <summary>
        /// Calls LoadContentInBackground on each contained screen, marking each complete when it is done.
        /// </summary>
        public override void LoadContentInBackground()
        {
            foreach ( GameScreen screen in GameScreens )
            {
                screen.LoadContentInBackground();
                // The flag is set only after the screen's load returns, so a screen that throws
                // stays incomplete and the screens after it are never loaded.
                screen.BackgroundContentLoadComplete = true;
            }
        }


        /// <summary>
        /// Calls UnloadContent on each contained screen.
        /// </summary>
        public override void UnloadContent()
        {
            foreach ( GameScreen screen in GameScreens )
                screen.UnloadContent();
        }


        /// <summary>
        /// Forwards Update to each screen.
        /// </summary>
        public override void Update( GameTime gameTime )
        {
            // Screens run in list order; adding or removing entries in GameScreens from inside a
            // screen's Update throws from the enumerator.
            foreach ( GameScreen screen in GameScreens )
                screen.Update( gameTime );
        }


        /// <summary>
        /// Forwards Draw to each screen.
        /// </summary>
        public override void Draw( GameTime gameTime )
        {
            // Later screens in the list draw after earlier ones.
            foreach ( GameScreen screen in GameScreens )
                screen.Draw( gameTime );
        }

        #endregion
    }

    #endregion
}

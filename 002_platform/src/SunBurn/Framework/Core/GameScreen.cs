using System.Linq;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Core
{
    #region GameScreen base class

    /// <summary>
    /// This class represents a current and active logical game display.
    /// To change the currently visible game screen use Platform.SetGameScreen(new GameScreen()).
    /// </summary>
    /// <remarks>
    /// In the current version we do not support the embedding of game screens within each other.
    /// The Platform.CurrentGameScreen can only be a single screen, but it can be a single object 
    /// that cleverly manipulates multiple children screens.
    /// </remarks>
    public abstract class GameScreen
    {
        #region GameScreen Public Interface
        /// <summary>
        /// Called when the current screen is set via Platform.SetGameScreen. Resource loading
        /// for the screen should occur here.
        /// Note: This is currently done synchronously on the main thread - it might not be
        /// the best thing to call resource intensive code in this method.
        /// </summary>
        public abstract void LoadContent();


        /// <summary>
        /// Called no longer on the current screen. Call any cleanup code and unload resources here.
        /// </summary>
        public abstract void UnloadContent();


        /// <summary>
        /// Game logic should be added here.
        /// </summary>
        public abstract void Update( GameTime gameTime );


        /// <summary>
        /// Draw, by all means necessity, go to town here.
        /// </summary>        
        public abstract void Draw( GameTime gameTime );


        /// <summary>
        /// Indicator of completion of background content loading.
        /// </summary>
        public bool BackgroundContentLoadComplete{ get; set; }


        /// <summary>
        /// Called by Platform.SetGameScreen after the screen has been instantiated and
        /// active, calls the overridable LoadContentInBackground routine and after completion 
        /// sets BackgroundContentLoadComplete property to indicate that the GameScreen
        /// has finished any extra (typically larger load) content loading to complete.
        /// </summary>
        public void StartLoadContentInBackground()
        {
            BackgroundContentLoadComplete = false;
            Platform.Instance.SystemDevice.RunBackgroundTask(
                () =>
                {
                    LoadContentInBackground();

                    BackgroundContentLoadComplete = true;
                }, true
            );
        }


        /// <summary>
        /// Optionally overridden method to implement background loading. It is recommended
        /// that master synchronous loading in this class be delegated to separate methods
        /// that may be called from both the base load and background load routines.
        /// </summary>
        public virtual void LoadContentInBackground()
        {
        }

        #endregion
    }

    #endregion
}

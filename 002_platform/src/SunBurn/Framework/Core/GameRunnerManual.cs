#region Using Statements
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.System;
#endregion

namespace BraveTo.SunBurn.Framework.Core
{
    #region GameRunnerManual class

    /// <summary>
    /// A handy mechanism for bypassing platform loops and message pumps.
    /// </summary>
    /// <remarks>
    /// Used in cases where the framework can not be the primary manager of main thread
    /// run loops and messages. (i.e. you pass window handles into content builders...)
    /// </remarks>
    public class GameRunnerManual : GameRunner
    {
        #region GameRunnerManual public interface

        /// <summary>
        /// Performs game logic, surface selection and 
        /// timing bookkeeping.
        /// </summary>
        public virtual void Update( GameTime gameTime )
        {
            UpdateCurrentGameScreen( gameTime );
        }


        /// <summary>
        /// Performs all frame drawing, frame state settings and 
        /// timing bookkeeping. Calls Swap **AFTER** drawing to manage
        /// per frame statistical information.
        /// </summary>
        public virtual void Draw( GameTime gameTime )
        {
            SetDefaultFrameStates();
            DrawCurrentGameScreen( gameTime );


            float before = Stopwatch.TotalMilliseconds;
            Platform.Instance.GraphicsDevice.Present();
            LastPresentMilliseconds = Stopwatch.TotalMilliseconds - before;
        }

        #endregion
    }

    #endregion
}

#region Using Statements
using System;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.System;
#endregion

namespace BraveTo.SunBurn.Framework.Core
{
    #region GameRunnerAsGameLoop runner

    /// <summary>
    /// Child class of GameRunner. See GameRunner and GameRunnerManual comments for
    /// detailed information.
    /// </summary>
    public abstract class GameRunnerAsGameLoop : GameRunner
    {
        #region GameRunnerAsGameLoop Public Interface

        /// <summary>
        /// Closes the current game window (assuming the platform uses windows)
        /// </summary>
        public abstract void Exit();


        /// <summary>
        /// Runs the templated Program which auto-registers the current game screen selection.
        /// </summary>
        public abstract void Run<T>()
            where T : Program, IDisposable, new();


        #endregion
    }

    #endregion
}

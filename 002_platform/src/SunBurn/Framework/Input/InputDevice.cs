using System;

namespace BraveTo.SunBurn.Framework.Input
{
    #region InputDevice base class

    /// <summary>
    /// Platform independent access to the game pads.
    /// </summary>
    public abstract class InputDevice : IDisposable
    {
        /// <summary>
        /// Gets the current states of the connected game pads.
        /// </summary>
        public abstract GamePadStateCollection GetGamePadStates();


        /// <summary>
        /// Releases whatever the platform's input device holds.
        /// </summary>
        public abstract void Dispose();


        /// <summary>
        /// Called when the platform's target window changes (input may come from that window).
        /// </summary>
        public abstract void SetTargetWindow( object window );
    }

    #endregion
}

using System;

namespace BraveTo.SunBurn.Framework.Core
{
    /// <summary>
    /// Represents a stamp in time from the start of the current game.
    /// </summary>
    public class GameTime
    {
        /// <summary>
        /// Nothing here keeps TotalGameTime and ElapsedGameTime consistent, so whatever advances
        /// the clock must set both together.
        /// </summary>
        private TimeSpan _TotalGameTime;

        /// <summary>
        /// Gets or sets the amount of game time since the start of the game.
        /// </summary>
        public TimeSpan TotalGameTime
        {
            get { return _TotalGameTime; }
            set { _TotalGameTime = value; }
        }

        private TimeSpan _ElapsedGameTime;

        /// <summary>
        /// Gets or sets the amount of game time since the last update.
        /// </summary>
        public TimeSpan ElapsedGameTime
        {
            get { return _ElapsedGameTime; }
            set { _ElapsedGameTime = value; }
        }

        /// <summary>
        /// Initializes game time to 0.
        /// </summary>
        public GameTime()
        {
            // TimeSpan fields already default to zero; these assignments only make the starting
            // state explicit.
            TotalGameTime = TimeSpan.Zero;
            ElapsedGameTime = TimeSpan.Zero;
        }
    }
}

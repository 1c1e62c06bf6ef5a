using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Input
{
    /// <summary>
    /// Represents a collection of the current GamePad states of the various GamePads that the game is reading from.
    /// </summary>
    public class GamePadStateCollection
    {
        private readonly IList<GamePadState> _Pads;

        /// <summary>
        /// Gets the count of game pads in this collection.
        /// </summary>
        public int Count
        {
            get { return _Pads.Count; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public GamePadStateCollection(IList<GamePadState> list)
        {
            // The list is held rather than copied, so later changes to it show through Count and
            // both getters.
            _Pads = list;
        }

        /// <summary>
        /// Gets a game pad state via its index in this collection.
        /// Most games need only fetch the first game pad state, and use this function.
        /// </summary>
        public GamePadState GetByIndex(int index)
        {
            // An index outside 0 to Count minus 1 makes the list throw, and Count can be zero when
            // no pad is present.
            return _Pads[index];
        }

        /// <summary>
        /// Gets a game pad state via the player number.
        /// </summary>
        public GamePadState GetByPlayerNumber(int playerNumber)
        {
            for(int i=0; i<_Pads.Count; ++i)
            {
                var pad = _Pads[i];
                if (pad.PlayerNumber == playerNumber)
                    return pad;
            }
            // Returns null when no pad has that player number. If two pads share a number, the
            // first one in the list wins.
            return null;
        }
    }
}

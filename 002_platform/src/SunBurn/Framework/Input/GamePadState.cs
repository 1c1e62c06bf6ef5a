using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Input
{
    /// <summary>
    /// Contains GamePad state information used to respond to input events.
    /// </summary>
    public abstract class GamePadState
    {
        /// <summary>
        /// Gets the player associated with the GamePad.
        /// </summary>
        public abstract int PlayerNumber { get; }

        /// <summary>
        /// Gets the button state of the A button.
        /// </summary>
        public abstract bool AButtonPressed { get; }

        /// <summary>
        /// Gets the button state of the B button.
        /// </summary>
        public abstract bool BButtonPressed { get; }

        /// <summary>
        /// Gets the button state of the C button.
        /// </summary>
        public abstract bool CButtonPressed { get; }

        /// <summary>
        /// Gets the button state of the D button.
        /// </summary>
        public abstract bool DButtonPressed { get; }

        /// <summary>
        /// Gets the button state of the left shoulder button.
        /// </summary>
        public abstract bool LeftShoulderButtonPressed { get; }

        /// <summary>
        /// Gets the button state of the right shoulder button.
        /// </summary>
        public abstract bool RightShoulderButtonPressed { get; }

        /// <summary>
        /// Gets the button state of the left thumbstick.
        /// </summary>
        public abstract bool LeftStickButtonPressed { get; }

        /// <summary>
        /// Gets the button state of the right thumbstick.
        /// </summary>
        public abstract bool RightStickButtonPressed { get; }

        /// <summary>
        /// Gets the displacement of the left trigger from released to fully pressed, with values ranging from 0 to 1. 
        /// </summary>
        public abstract float LeftTrigger { get; }

        /// <summary>
        /// Gets the displacement of the right trigger from released to fully pressed, with values ranging from 0 to 1. 
        /// </summary>
        public abstract float RightTrigger { get; }

        /// <summary>
        /// Gets the position of the left thumbstick, using values that range from -1 to 1. 
        /// </summary>
        public abstract Vector2 LeftThumbStick { get; }

        /// <summary>
        /// Gets the position of the right thumbstick, using values that range from -1 to 1. 
        /// </summary>
        public abstract Vector2 RightThumbStick { get; }

        /// <summary>
        /// Gets the pressed state of the directional pad (D-pad).
        /// </summary>
        public abstract Vector2 DPad { get; }

        /// <summary>
        /// Gets the button state of the start button.
        /// </summary>
        public abstract bool StartButtonPressed { get; }

        /// <summary>
        /// Gets the button state of the back button.
        /// </summary>
        public abstract bool SelectButtonPressed { get; }
    }
}

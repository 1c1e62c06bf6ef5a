namespace BraveTo.SunBurn.Framework.Input {
    #region TouchLocationState

    /// <summary>
    /// Indicates the state of a multi-touch point on the screen.
    /// </summary>
    public enum TouchLocationState {
        /// <summary>
        /// Indicates that this touch location is not setup.
        /// </summary>
        None,
        /// <summary>
        /// Indicates that this touch location is available, but released at the moment.
        /// </summary>
        Released,
        /// <summary>
        /// Indicates that this touch location is being pressed at the moment.
        /// </summary>
        Pressed,
        /// <summary>
        /// Indicates that this touch location has moved.
        /// </summary>
        Moved
    }

    #endregion TouchLocationState
}

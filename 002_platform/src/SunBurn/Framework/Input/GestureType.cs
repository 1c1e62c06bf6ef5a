namespace BraveTo.SunBurn.Framework.Input {
    #region GestureType

    /// <summary>
    /// Types of available and/or tracked gestures from the input system.
    /// </summary>
    public enum GestureType {
        /// <summary>
        /// Indicates a gesture where the user has pressed and released their finger off of the
        /// screen once instantaneously.
        /// </summary>
        Tap = 0,
        /// <summary>
        /// Indicates a gesture where the user has pressed and held on a single point.
        /// </summary>
        Hold = 2,
        /// <summary>
        /// Indicates a gesture where the user has pressed and released their finger off of the 
        /// screen twice instantaneously.
        /// </summary>
        DoubleTap = 1,
        /// <summary>
        /// Indicates a gesture where the user has pressed two fingers on the screen and they
        /// have moved, rotated, and/or scaled together during the course of the gesture.
        /// </summary>
        MoveRotateAndScale = 3
    }

    #endregion GestureType
}

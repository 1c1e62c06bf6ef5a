namespace BraveTo.SunBurn.Framework.System {
    #region Delegates

    /// <summary>
    /// Delegate definition for task methods.
    /// </summary>
    public delegate void TaskMethodDelegate();
    /// <summary>
    /// Delegate definition for a task method that accepts an argument.
    /// </summary>
    public delegate void TaskMethodDelegate<T>(T arg);

    #endregion Delegate
}

using System;
using BraveTo.SunBurn.Framework.Graphics;

namespace BraveTo.SunBurn.Framework.Core
{
    /// <summary>
    /// Represents a platform specific program instance. Should encompass any platform code that
    /// cannot be made cross-platform as well as supply entry/exit points for the logic.
    /// </summary>
    public abstract class Program : IDisposable
    {
        /// <summary>
        /// Called by the logic implementation to release memory.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Called at the beginning of platform initialization to allow the program to modify device initialization settings.
        /// </summary>
        public abstract void OnPreparePresentationParameters(PresentationParameters parameters);

        /// <summary>
        /// Called after the platform has been initialized.
        /// </summary>
        public abstract void OnPlatformInitializationComplete();
    }
}

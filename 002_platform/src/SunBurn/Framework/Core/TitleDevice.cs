using System;
using System.IO;

namespace BraveTo.SunBurn.Framework.Core
{
    /// <summary>
    /// Represents platform specific access to title storage and the target window.
    /// </summary>
    public abstract class TitleDevice : IDisposable
    {
        /// <summary>
        /// Opens a title file by name.
        /// </summary>
        public abstract Stream OpenFile(string name);

        /// <summary>
        /// Releases resources held by the device.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Sets the window used as the rendering target.
        /// </summary>
        public abstract void SetTargetWindow(object window);
    }
}

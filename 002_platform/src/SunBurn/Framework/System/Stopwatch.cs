using System;

namespace BraveTo.SunBurn.Framework.System
{
    #region Stopwatch

    /// <summary>
    /// Measures elapsed time in milliseconds.
    /// </summary>
    public class Stopwatch
    {
        private global::System.Diagnostics.Stopwatch _Watch = new global::System.Diagnostics.Stopwatch();


        /// <summary>
        /// Starts or resumes measuring.
        /// </summary>
        public void Start()
        {
            _Watch.Start();
        }


        /// <summary>
        /// Milliseconds measured since the first start.
        /// </summary>
        public float TotalMilliseconds
        {
            get { return (float)_Watch.Elapsed.TotalMilliseconds; }
        }
    }

    #endregion
}

using System;
using System.IO;
using System.IO.Compression;
using System.Threading;

namespace BraveTo.SunBurn.Framework.System
{
    #region SystemDevice base class

    /// <summary>
    /// Platform independent access to threads, timing, paths and compression.
    /// </summary>
    public abstract class SystemDevice : IDisposable
    {
        #region Public interface

        /// <summary>
        /// Constructor - must be called on the main thread, which the work dispatcher serves.
        /// </summary>
        protected SystemDevice()
        {
            _MainThreadWorkDispatcher = new WorkDispatcher();
            _Path = new PathHelper();
        }


        /// <summary>
        /// Queue of work that must run on the main thread.
        /// </summary>
        public WorkDispatcher MainThreadWorkDispatcher
        {
            get { return _MainThreadWorkDispatcher; }
        }
        private WorkDispatcher _MainThreadWorkDispatcher;


        /// <summary>
        /// Helper for building and folding asset and file paths.
        /// </summary>
        public PathHelper Path
        {
            get { return _Path; }
        }
        private PathHelper _Path;


        /// <summary>
        /// Creates a new stopped stopwatch.
        /// </summary>
        public Stopwatch CreateStopwatch()
        {
            return new Stopwatch();
        }


        /// <summary>
        /// Runs a task in the background and returns at once.
        /// </summary>
        /// <param name="task">Work to run.</param>
        /// <param name="usePooledThread">True for short work on a pooled thread, false for long running
        /// work (such as a loop) on a thread of its own.</param>
        public void RunBackgroundTask( TaskMethodDelegate task, bool usePooledThread )
        {
            if ( usePooledThread )
            {
                ThreadPool.QueueUserWorkItem( state => task() );
                return;
            }

            Thread thread = new Thread( () => task() );
            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// Wraps a stream in a deflate stream.
        /// </summary>
        /// <param name="stream">Stream holding (or receiving) the compressed data.</param>
        /// <param name="compress">True to compress data written, false to decompress data read.</param>
        /// <param name="leaveOpen">True to leave the inner stream open when the compression stream closes.</param>
        /// <param name="fastest">True to favour speed over size when compressing.</param>
        public Stream CreateCompressionStream( Stream stream, bool compress, bool leaveOpen, bool fastest )
        {
            if ( !compress )
                return new DeflateStream( stream, CompressionMode.Decompress, leaveOpen );

            return new DeflateStream( stream, fastest ? CompressionLevel.Fastest : CompressionLevel.Optimal, leaveOpen );
        }

        #endregion


        /// <summary>
        /// Releases whatever the platform's system device holds.
        /// </summary>
        public abstract void Dispose();


        /// <summary>
        /// Called when the platform's target window changes.
        /// </summary>
        public abstract void SetTargetWindow( object window );
    }

    #endregion
}

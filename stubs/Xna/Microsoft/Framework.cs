// Stand-in for Microsoft XNA Game Studio 4.0 (Xbox 360), not served by any registry: PlayerIndex,
// the Xbox thread's SetProcessorAffinity, and the completed IAsyncResult behind every Begin/End pair.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    #region PlayerIndex

    /// <summary>
    /// The four controller slots.
    /// </summary>
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    #endregion

    #region ThreadExtensions

    public static class ThreadExtensions
    {
        /// <summary>
        /// Binds the thread to the console's hardware threads; the desktop scheduler places
        /// managed threads itself, so nothing changes here.
        /// </summary>
        public static void SetProcessorAffinity( this Thread thread, params int[] hardwareThreads )
        {
        }
    }

    #endregion

    #region CompletedAsyncResult

    /// <summary>
    /// An asynchronous operation that completed as it began (the stand-in never waits on a guide or a device).
    /// </summary>
    internal class CompletedAsyncResult : IAsyncResult
    {
        private ManualResetEvent _WaitHandle;

        private CompletedAsyncResult( object state, object result )
        {
            AsyncState = state;
            Result = result;
        }

        /// <summary>
        /// Completes an operation with its result and calls the callback at once.
        /// </summary>
        public static IAsyncResult Complete( AsyncCallback callback, object state, object result )
        {
            CompletedAsyncResult asyncResult = new CompletedAsyncResult( state, result );
            if( callback != null )
                callback( asyncResult );
            return asyncResult;
        }

        /// <summary>The value the matching End method returns.</summary>
        public object Result { get; private set; }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if( _WaitHandle == null )
                    _WaitHandle = new ManualResetEvent( true );
                return _WaitHandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }
    }

    #endregion
}

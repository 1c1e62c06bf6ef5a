using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace BraveTo.SunBurn.Framework.System
{
    #region WorkDispatcher

    /// <summary>
    /// Queue of work to be run on the main thread (the thread that created the dispatcher).
    /// </summary>
    public class WorkDispatcher
    {
        /// <summary>
        /// How Invoke runs its work.
        /// </summary>
        public enum DispatchType
        {
            /// <summary>
            /// Runs at once on the main thread; from other threads queues and waits until it has run.
            /// </summary>
            Default,
            /// <summary>
            /// Always queues for the next ProcessEvents and returns without waiting.
            /// </summary>
            ForceDeferredNonBlocking
        }


        private class WorkItem
        {
            public TaskMethodDelegate Task;
            public ManualResetEventSlim Done;
            public ExceptionDispatchInfo Error;
        }


        private readonly int _MainThreadId = Environment.CurrentManagedThreadId;
        private readonly Queue<WorkItem> _Queue = new Queue<WorkItem>();


        /// <summary>
        /// Runs the task on the main thread, at once when called there, else waits until it has run.
        /// </summary>
        public void Invoke( TaskMethodDelegate task )
        {
            Invoke( task, DispatchType.Default );
        }


        /// <summary>
        /// Runs the task on the main thread as the dispatch type says.
        /// </summary>
        public void Invoke( TaskMethodDelegate task, DispatchType type )
        {
            WorkItem item = new WorkItem();
            item.Task = task;

            if ( type == DispatchType.Default )
            {
                if ( Environment.CurrentManagedThreadId == _MainThreadId )
                {
                    task();
                    return;
                }
                item.Done = new ManualResetEventSlim();
            }

            lock ( _Queue )
                _Queue.Enqueue( item );

            if ( item.Done == null )
                return;

            item.Done.Wait();
            item.Done.Dispose();

            if ( item.Error != null )
                item.Error.Throw();
        }


        /// <summary>
        /// Runs the work queued so far (work queued meanwhile waits for the next call).
        /// </summary>
        public void ProcessEvents()
        {
            int count;
            lock ( _Queue )
                count = _Queue.Count;

            for ( int i = 0; i < count; i++ )
            {
                WorkItem item;
                lock ( _Queue )
                    item = _Queue.Dequeue();

                Run( item );
            }
        }


        /// <summary>
        /// Runs queued work until the queue is empty, including work queued meanwhile.
        /// </summary>
        public void CompleteAllEvents()
        {
            while ( true )
            {
                WorkItem item;
                lock ( _Queue )
                {
                    if ( _Queue.Count == 0 )
                        return;
                    item = _Queue.Dequeue();
                }

                Run( item );
            }
        }


        private static void Run( WorkItem item )
        {
            if ( item.Done == null )
            {
                item.Task();
                return;
            }

            try
            {
                item.Task();
            }
            catch ( Exception e )
            {
                item.Error = ExceptionDispatchInfo.Capture( e );
            }
            item.Done.Set();
        }
    }

    #endregion
}

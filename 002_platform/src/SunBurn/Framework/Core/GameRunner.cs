#region Using Statements
using System;
using System.Linq;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.System;
#endregion

namespace BraveTo.SunBurn.Framework.Core
{
    #region GameRunner base class

    /// <summary>
    /// Base class unify methods across platforms for invoking other code 
    /// from a run loop or externally.
    /// </summary>
    /// <remarks>
    /// We allow for primary invocation via two methods:
    /// 
    /// The framework can provide its own run loop by invoking functions such as 
    /// Xna.GameHost.Run() or SilverLight.CompositionTarget.Rendering (See 
    /// GameRunnerAsGameLoop class). In this mode the framework internally processes 
    /// information and invokes its run-loop on each draw call.
    /// 
    /// This mode manages its own main thread, run-loop and message pump.
    /// 
    /// Alternatively, we allow for manual invocation of central game logic. In this 
    /// mode you must supply your own run loop and message pump for the main thread 
    /// and/or supply information between events.
    /// </remarks>
    public abstract class GameRunner : IDisposable
    {
        // weight of the newest sample in the smoothed averages
        private const float NewSampleWeight = 0.05f;
        // weight of the accumulated history in the smoothed averages
        private const float HistoryWeight = 0.95f;

        private float _averageUpdateMilliseconds;
        private float _averageDrawMilliseconds;
        private float _averageFrameMilliseconds;
        private float _averagePresentMilliseconds;
        private float _averageFrameRate;

        private float _lastUpdateMilliseconds;
        private float _lastDrawMilliseconds;
        private float _lastFrameMilliseconds;
        private float _lastPresentMilliseconds;
        private float _lastFrameRate;

        private float _lastDrawEnded;
        private Stopwatch _stopwatch;

        #region GameRunner Base Class Public Interface
        public virtual void Dispose()
        {
        }


        /// <summary>
        /// Average run time milliseconds per Update() call - approximates the amount of time
        /// spent processing game logic. 
        /// </summary>
        /// <remarks>
        /// Mildly smoothed.
        /// </remarks>
        public float AverageUpdateMilliseconds
        {
            get { return _averageUpdateMilliseconds; }
        }


        /// <summary>
        /// Average run time milliseconds per Draw() call - approximates the amount of time
        /// spent drawing. (Excluding present time)
        /// </summary>
        /// <remarks>
        /// Mildly smoothed.
        /// </remarks>
        public float AverageDrawMilliseconds
        {
            get { return _averageDrawMilliseconds; }
        }


        /// <summary>
        /// Average run time milliseconds a per frame (Update and Draw) - approximates the total
        /// amount of time spent doing logic and drawing per run iteration. 
        /// </summary>
        /// <remarks>
        /// Will generally be larger than Update and Draw combined and will include timing information
        /// that was spent elsewhere. This property can be used to compare various
        /// dynamic contributions from debug overlays. 
        /// Mildly smoothed.
        /// </remarks>
        public float AverageFrameMilliseconds
        {
            get { return _averageFrameMilliseconds; }
        }


        /// <summary>
        /// Average time to present the frame (swap buffers).
        /// </summary>
        /// <remarks>
        /// Mildly smoothed.
        /// </remarks>
        public float AveragePresentMilliseconds
        {
            get { return _averagePresentMilliseconds; }
        }


        /// <summary>
        /// Average runs per seconds. Frame rate for the game.
        /// </summary>
        /// <remarks>
        /// Mildly smoothed.
        /// </remarks>
        public float AverageFrameRate
        {
            get { return _averageFrameRate; }
        }


        /// <summary>
        /// Last amount of time spent doing logic per run iteration.
        /// </summary>
        public float LastUpdateMilliseconds
        {
            get { return _lastUpdateMilliseconds; }
            protected set
            {
                _averageUpdateMilliseconds = value * NewSampleWeight + _averageUpdateMilliseconds * HistoryWeight;
                _lastUpdateMilliseconds = value;
            }
        }


        /// <summary>
        /// Last amount of time spent doing draw per run iteration.
        /// (Excluding present time)
        /// </summary>
        public float LastDrawMilliseconds
        {
            get { return _lastDrawMilliseconds; }
            protected set
            {
                _averageDrawMilliseconds = value * NewSampleWeight + _averageDrawMilliseconds * HistoryWeight;
                _lastDrawMilliseconds = value;
            }
        }


        /// <summary>
        /// Last total amount of time spent processing a single runn loop iteration.
        /// </summary>
        public float LastFrameMilliseconds
        {
            get { return _lastFrameMilliseconds; }
            protected set
            {
                _averageFrameMilliseconds = value * NewSampleWeight + _averageFrameMilliseconds * HistoryWeight;
                _lastFrameMilliseconds = value;
            }
        }


        /// <summary>
        /// Last amount of time to swap buffers and display the current frame.
        /// </summary>
        public float LastPresentMilliseconds
        {
            get { return _lastPresentMilliseconds; }
            protected set
            {
                _averagePresentMilliseconds = value * NewSampleWeight + _averagePresentMilliseconds * HistoryWeight;
                _lastPresentMilliseconds = value;
            }
        }


        /// <summary>
        /// Actual framerate during last run loop iteration.
        /// </summary>
        public float LastFrameRate
        {
            get { return _lastFrameRate; }
            protected set
            {
                _averageFrameRate = value * NewSampleWeight + _averageFrameRate * HistoryWeight;
                _lastFrameRate = value;
            }
        }


        /// <summary>
        /// Provides a general stopwatch for code to measure elapsed time.
        /// </summary>
        protected Stopwatch Stopwatch
        {
            get
            {
                if ( _stopwatch == null )
                {
                    _stopwatch = Platform.Instance.SystemDevice.CreateStopwatch();
                    _stopwatch.Start();
                }
                return _stopwatch;
            }
        }

        #endregion


        #region Protected Implementation

        /// <summary>
        /// Recreate typical frame conditions prior to user logic. Texture sample states
        /// are managed per shader so nothing is set for that here.
        /// </summary>
        protected virtual void SetDefaultFrameStates()
        {
            GraphicsDevice device = Platform.Instance.GraphicsDevice;

            device.SetRenderTarget( null );
            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.Opaque;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// Performs logic and processes any applicable timing
        /// information.
        /// </summary>
        /// <remarks>
        /// This is basically a method version of a "don't repeat yourself" thing :)
        /// </remarks>
        protected virtual void UpdateCurrentGameScreen( GameTime gameTime )
        {
            Platform.Instance.ProcessEvents();

            float before = Stopwatch.TotalMilliseconds;
            GameScreen screen = Platform.Instance.CurrentGameScreen;

            if ( screen == null )
                return;


            screen.Update( gameTime );


            LastUpdateMilliseconds = Stopwatch.TotalMilliseconds - before;
        }


        /// <summary>
        /// Performs all frame drawing, frame state settings and 
        /// timing bookkeeping. Calls Swap **AFTER** drawing to manage
        /// per-frame statistical information.
        /// </summary>
        /// <remarks>
        /// This is basically a method version of a "don't repeat yourself" thing :)
        /// </remarks>
        protected virtual void DrawCurrentGameScreen( GameTime gameTime )
        {
            //do drawing

            float before = Stopwatch.TotalMilliseconds;
            GameScreen screen = Platform.Instance.CurrentGameScreen;

            if ( screen == null )
                return;


            screen.Draw( gameTime );


            float after = Stopwatch.TotalMilliseconds;
            LastDrawMilliseconds = after - before;

            LastFrameMilliseconds = after - _lastDrawEnded;

            if ( LastFrameMilliseconds != 0 )
            {
                LastFrameRate = 1000.0f / LastFrameMilliseconds;
            }

            _lastDrawEnded = after;
        }

        #endregion
    }

    #endregion
}

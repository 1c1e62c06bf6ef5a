// Stand-in for the XNA Game Studio 4.0 driver of the SunBurn framework (XNAPlatform and its devices):
// the platform every part runs on, and its game loop, which runs a program's frames at 60 per second in
// real time until Exit() or the end of the game pad input.
using System;
using System.Threading;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Storage;
using XnaGamePad = Microsoft.Xna.Framework.Input.GamePad;

namespace BraveTo.SunBurn.Framework.Driver.Xna
{
    #region XNAPlatform

    /// <summary>
    /// The XNA platform: creates its devices on the calling thread, which becomes the main thread.
    /// </summary>
    public class XNAPlatform : Platform
    {
        public XNAPlatform( GraphicsProfile targetGraphicsProfile )
            : base( targetGraphicsProfile )
        {
        }

        public override PlatformType PlatformType
        {
            get { return PlatformType.Xna; }
        }

        protected override void Init( GraphicsProfile targetGraphicsProfile )
        {
            base.Init( targetGraphicsProfile );

            SystemDevice = new XNASystemDevice();
            GraphicsDevice = new XNAGraphicsDevice( targetGraphicsProfile );
            AudioDevice = new XNAAudioDevice();
            InputDevice = new XNAInputDevice();
            TitleDevice = new XNATitleDevice();
            RunAsGameLoop = new XNAGameLoop();
        }

        protected override StorageDevice DelayedStorageDeviceCreation()
        {
            return new XNAStorageDevice();
        }

        /// <summary>
        /// XNA does not allow switching storage settings: nothing changes.
        /// </summary>
        public override void ChangeStorageSettings()
        {
        }

        /// <summary>
        /// The console has no window handles.
        /// </summary>
        public override IntPtr GetTargetWindowAsHandle()
        {
            return IntPtr.Zero;
        }
    }

    #endregion


    #region XNAGameLoop

    /// <summary>
    /// The game loop: prepares the presentation parameters, sets the target window (the loop itself,
    /// standing for the game's one screen), completes initialisation, then updates, draws and presents
    /// frames at 60 per second in real time until Exit() is called or the input ends.
    /// </summary>
    public class XNAGameLoop : GameRunnerAsGameLoop
    {
        /// <summary>
        /// Game time of one frame.
        /// </summary>
        public static readonly TimeSpan TargetElapsedTime = TimeSpan.FromTicks( TimeSpan.TicksPerSecond / 60 );

        /// <summary>
        /// Called at the start of each frame to take that frame's input; returns false once the input has
        /// ended, which ends the loop. By default it moves the XNA game pads (player one read from standard
        /// input) to the next frame. Set it to run frames without reading input (e.g. () => true).
        /// </summary>
        public static Func< bool > InputFrame = () =>
        {
            XnaGamePad.NextFrame();
            return !XnaGamePad.InputEnded;
        };

        private volatile bool _Exiting;

        /// <summary>
        /// Frames run by the last Run.
        /// </summary>
        public int FrameCount { get; private set; }

        public override void Exit()
        {
            _Exiting = true;
        }

        public override void Run<T>()
        {
            Platform platform = Platform.Instance;
            _Exiting = false;
            FrameCount = 0;

            using ( T program = new T() )
            {
                PresentationParameters parameters = new PresentationParameters();
                program.OnPreparePresentationParameters( parameters );
                platform.SetTargetWindow( this, parameters );
                program.OnPlatformInitializationComplete();

                GameTime gameTime = new GameTime();
                global::System.Diagnostics.Stopwatch clock = global::System.Diagnostics.Stopwatch.StartNew();
                TimeSpan nextFrame = TimeSpan.Zero;

                while ( !_Exiting && InputFrame() )
                {
                    gameTime.ElapsedGameTime = TargetElapsedTime;
                    gameTime.TotalGameTime += TargetElapsedTime;
                    FrameCount++;

                    UpdateCurrentGameScreen( gameTime );
                    if ( _Exiting )
                        break;

                    SetDefaultFrameStates();
                    DrawCurrentGameScreen( gameTime );
                    float before = Stopwatch.TotalMilliseconds;
                    platform.GraphicsDevice.Present();
                    LastPresentMilliseconds = Stopwatch.TotalMilliseconds - before;

                    // real time: wait for the next frame's moment, or start afresh when far behind
                    nextFrame += TargetElapsedTime;
                    TimeSpan wait = nextFrame - clock.Elapsed;
                    if ( wait > TimeSpan.Zero )
                        Thread.Sleep( wait );
                    else if ( wait < -TimeSpan.FromMilliseconds( 500 ) )
                        nextFrame = clock.Elapsed;
                }

                platform.SystemDevice.MainThreadWorkDispatcher.CompleteAllEvents();
            }
        }
    }

    #endregion
}

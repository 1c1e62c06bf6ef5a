/*
 * Drives XNAPlatform through its lifecycle: target window and presentation parameters, game screen
 * swaps made effective by ProcessEvents, device reset, owned resources and teardown on Dispose.
 * Another test runs one manual Update and Draw on a MultiGameScreen. It checks that both reach
 * every child, that defaults are restored, that one frame is presented and how timing averages are
 * kept. The last test runs a Program subclass through the game loop until a screen calls Exit.
 * RecordingScreen counts each callback and sleeps 2 ms in Update and Draw so that measured times
 * are not zero.
 */
using System;
using System.Threading;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using Xunit;

namespace Framework.Tests
{
    public class PlatformTests
    {
        private class RecordingScreen : GameScreen
        {
            public int Loads, Unloads, BackgroundLoads, Updates, Draws;
            /// <summary>
            /// Runs after the Updates counter is raised, so a test can act at a chosen update
            /// number.
            /// </summary>
            public Action OnUpdate;

            public override void LoadContent() { Loads++; }
            public override void UnloadContent() { Unloads++; }
            public override void LoadContentInBackground() { BackgroundLoads++; }
            public override void Update( GameTime gameTime ) { Updates++; Thread.Sleep( 2 ); OnUpdate?.Invoke(); }
            public override void Draw( GameTime gameTime ) { Draws++; Thread.Sleep( 2 ); }
        }

        /// <summary>
        /// Implements both interfaces so one object can be registered for disposal and for
        /// unloading.
        /// </summary>
        private class Owned : IDisposable, IUnloadable
        {
            public int Disposes, Unloads;
            public void Dispose() { Disposes++; }
            public void Unload() { Unloads++; }
        }

        [Fact]
        public void LifecycleSetsWindowSwapsScreensAndReleasesOwnedResources()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                object window = new object();
                // These parameters reach the device: back buffer width and viewport height follow
                // the 320x240 given here.
                platform.SetTargetWindow( window, new PresentationParameters { BackBufferWidth = 320, BackBufferHeight = 240 } );
                Assert.Same( window, platform.GetTargetWindow() );
                Assert.Equal( 320, platform.GraphicsDevice.PresentationParameters.BackBufferWidth );
                Assert.Equal( 240, platform.GraphicsDevice.Viewport.Height );
                Assert.Same( window, ( (XNAGraphicsDevice)platform.GraphicsDevice ).TargetWindow );

                RecordingScreen first = new RecordingScreen();
                RecordingScreen second = new RecordingScreen();
                platform.SetGameScreen( first );
                platform.ProcessEvents();
                Assert.Same( first, platform.CurrentGameScreen );
                platform.SetGameScreen( second );
                platform.ProcessEvents();
                Assert.Equal( 1, first.Unloads );
                Assert.Equal( 1, second.Loads );
                // After ProcessEvents the swap has unloaded first and loaded second. Background
                // loading completes separately, so the test polls for up to 5 seconds.
                Assert.True( SpinWait.SpinUntil( () => second.BackgroundContentLoadComplete, 5000 ) );
                Assert.Equal( 1, second.BackgroundLoads );
                int resets = 0;
                platform.GraphicsDevice.DeviceReset += ( sender, e ) => resets++;
                // Reset raises DeviceReset once and leaves the device undisposed.
                platform.GraphicsDevice.Reset();
                Assert.Equal( 1, resets );
                Assert.False( platform.GraphicsDevice.IsDisposed );

                Owned owned = new Owned();
                platform.AssignOwnership( (IDisposable)owned );
                platform.AssignOwnership( (IUnloadable)owned );
                // The same object registered twice as IDisposable still gets only one Dispose.
                platform.AssignOwnership( (IDisposable)owned );
                GraphicsDevice device = platform.GraphicsDevice;
                // Disposing the platform unloads and clears the current screen, disposes and
                // unloads owned objects, disposes the device and drops the reference. The using
                // block then disposes the platform a second time.
                platform.Dispose();

                Assert.True( platform.IsDisposed );
                Assert.Equal( 1, second.Unloads );
                Assert.Null( platform.CurrentGameScreen );
                Assert.Equal( 1, owned.Disposes );
                Assert.Equal( 1, owned.Unloads );
                Assert.True( device.IsDisposed );
                Assert.Null( platform.GraphicsDevice );
            }
        }

        [Fact]
        public void ManualRunnerUpdatesDrawsAndPresentsMultiScreen()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                XNAGraphicsDevice device = (XNAGraphicsDevice)platform.GraphicsDevice;
                RecordingScreen a = new RecordingScreen();
                RecordingScreen b = new RecordingScreen();
                MultiGameScreen multi = new MultiGameScreen();
                multi.GameScreens.Add( a );
                multi.GameScreens.Add( b );
                platform.SetGameScreen( multi );
                GameRunnerManual runner = platform.RunManually;
                GameTime time = new GameTime();

                // Non-default render target and states are set first, so the asserts after Draw
                // can show that the runner restored defaults.
                device.SetRenderTarget( device.CreateRenderTarget2D( 8, 8, false, SurfaceFormat.Color, DepthFormat.None, 0 ) );
                device.BlendState = BlendState.Additive;
                device.DepthStencilState = DepthStencilState.None;
                device.RasterizerState = RasterizerState.CullNone;

                runner.Update( time );
                runner.Draw( time );

                // One Update and Draw pair loads, updates and draws each child of the
                // MultiGameScreen exactly once.
                Assert.Equal( new[] { 1, 1, 1, 1, 1, 1 }, new[] { a.Loads, b.Loads, a.Updates, b.Updates, a.Draws, b.Draws } );
                Assert.True( SpinWait.SpinUntil( () => a.BackgroundLoads == 1 && b.BackgroundLoads == 1, 5000 ) );
                Assert.True( SpinWait.SpinUntil( () => a.BackgroundContentLoadComplete && b.BackgroundContentLoadComplete, 5000 ) );
                RenderTargetBinding[] targets = new RenderTargetBinding[ GraphicsDevice.MaximumActiveRenderTargets ];
                device.GetRenderTargets( targets );
                Assert.Null( targets[ 0 ].RenderTarget );
                Assert.Same( BlendState.Opaque, device.BlendState );
                Assert.Same( DepthStencilState.Default, device.DepthStencilState );
                Assert.Same( RasterizerState.CullCounterClockwise, device.RasterizerState );
                Assert.Equal( 1, device.FramesPresented );

                // averages take one twentieth of each new sample
                Assert.True( runner.LastUpdateMilliseconds >= 4 && runner.LastDrawMilliseconds >= 4 );
                // The first average is 0.05 of the first sample, consistent with averages starting
                // at zero: a 4.2 ms update gives 0.21.
                Assert.Equal( runner.LastUpdateMilliseconds * 0.05f, runner.AverageUpdateMilliseconds, 3 );
                float average = runner.AverageDrawMilliseconds;
                runner.Draw( time );
                // For example, a previous average of 0.21 and a new 5 ms draw give 0.25 + 0.1995 =
                // 0.4495.
                Assert.Equal( runner.LastDrawMilliseconds * 0.05f + average * 0.95f, runner.AverageDrawMilliseconds, 3 );
                // Frame rate is 1000 divided by frame time, so a 20 ms frame gives 50.
                Assert.Equal( 1000f / runner.LastFrameMilliseconds, runner.LastFrameRate, 3 );
                Assert.True( runner.AverageFrameMilliseconds > 0 && runner.AverageFrameRate > 0 );
            }
        }
    
        /// <summary>
        /// Run&lt;T&gt; takes only a type and creates the program itself, so callbacks report
        /// through static fields that the test resets before running.
        /// </summary>
        private class LoopProgram : Program
        {
            public static int Prepared, Initialised, Disposed;
            public static RecordingScreen Screen;

            public override void OnPreparePresentationParameters( PresentationParameters parameters )
            {
                Prepared++;
                // The 64 set here is the back buffer width the device reports after the loop.
                parameters.BackBufferWidth = 64;
                parameters.BackBufferHeight = 32;
            }

            public override void OnPlatformInitializationComplete()
            {
                Initialised++;
                // Installs the shared RecordingScreen once initialisation completes, so the loop
                // has a screen to load, update and draw.
                Platform.Instance.SetGameScreen( Screen );
            }

            public override void Dispose() { Disposed++; }
        }

        [Fact]
        public void GameLoopRunsProgramFramesUntilExit()
        {
            Func<bool> input = XNAGameLoop.InputFrame;
            // InputFrame is a static hook. It is stubbed to always return true and put back in
            // finally, so later tests see the original.
            XNAGameLoop.InputFrame = () => true;
            try
            {
                using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
                {
                    LoopProgram.Prepared = LoopProgram.Initialised = LoopProgram.Disposed = 0;
                    LoopProgram.Screen = new RecordingScreen();
                    // Exit is called during the third update, and the loop stops before drawing
                    // that frame, hence 3 updates but 2 draws and 2 presented frames.
                    LoopProgram.Screen.OnUpdate = () => { if ( LoopProgram.Screen.Updates == 3 ) platform.RunAsGameLoop.Exit(); };

                    platform.RunAsGameLoop.Run<LoopProgram>();

                    // Each Program callback ran exactly once, including Dispose when the loop
                    // ended.
                    Assert.Equal( new[] { 1, 1, 1 }, new[] { LoopProgram.Prepared, LoopProgram.Initialised, LoopProgram.Disposed } );
                    Assert.Equal( 64, platform.GraphicsDevice.PresentationParameters.BackBufferWidth );
                    Assert.Equal( 1, LoopProgram.Screen.Loads );
                    Assert.Equal( 3, LoopProgram.Screen.Updates );
                    Assert.Equal( 2, LoopProgram.Screen.Draws );
                    Assert.Equal( 2, ( (XNAGraphicsDevice)platform.GraphicsDevice ).FramesPresented );
                }
            }
            finally
            {
                XNAGameLoop.InputFrame = input;
            }
        }
    }
}

/*
 * Runs the particle plug-in without a window. It sets up an XNA platform with a 1280x720 back
 * buffer, a scene, an editor client, the plug-in initialised against both, a trigger at the origin
 * and a restore-depth post processor. It then steps a set number of 60 Hz frames, each updating
 * the scene, rendering it and presenting, and prints the device's counts for the frame just
 * presented. Last, it disposes the manager and checks that the "Default" system saved to XML,
 * loaded and saved again gives the same text.
 */
using System;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Engine.Editor;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Primitives;
using Enchilada.Particles;
using Enchilada.Particles.PostProcessing;

namespace ParticlesHost
{
    /// <summary>
    /// Does the SunBurn engine's and editor's part for the Enchilada particle plug-in: starts it in a scene,
    /// places a trigger on its "Default" system, runs frames and prints what each drew, then saves and reloads the system.
    /// </summary>
    public static class Program
    {
        public static void Main( string[] args )
        {
            // The frame count comes from the first argument and defaults to 45; a non-numeric
            // argument makes int.Parse throw.
            int frames = args.Length > 0 ? int.Parse( args[0] ) : 45;
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                platform.SetTargetWindow( new object(), new PresentationParameters { BackBufferWidth = 1280, BackBufferHeight = 720 } );
                XNAGraphicsDevice device = (XNAGraphicsDevice)platform.GraphicsDevice;

                SceneInterface scene = new SceneInterface();
                SunBurnEditorClient editor = new SunBurnEditorClient( scene );
                ParticlePlugin plugin = new ParticlePlugin();
                plugin.Initialize( editor );
                plugin.Initialize( scene );
                ParticleSystemManager manager = scene.GetManager<ParticleSystemManager>( true );
                ParticleSystem system = manager.Find( "Default" );
                editor.CreateObject<ParticleTrigger>( Matrix.Identity );
                scene.PostProcessManager.AddPostProcessor( new RestoreDepthPostProcessor( new ContentDatabase( "GameContent" ), 100f ) );
                Console.WriteLine( "Plug-in started: system '" + system.Name + "' with " + system.EmitterCount + " emitter(s), trigger placed at the origin." );

                SceneState state = new SceneState();
                Matrix view = Matrix.CreateLookAt( new Vector3( 0f, 2f, 10f ), Vector3.Zero, Vector3.Up );
                // 0.785398 radians is a 45 degree field of view; 16/9 matches the 1280x720 back
                // buffer.
                Matrix projection = Matrix.CreatePerspectiveFieldOfView( 0.785398f, 16f / 9f, 0.1f, 100f );
                GameTime gameTime = new GameTime();
                for ( int frame = 1; frame <= frames; frame++ )
                {
                    // Each frame advances 10,000,000 / 60 = 166,666 ticks (integer division), so
                    // after 45 frames TotalGameTime is 7,499,970 ticks, just under 0.75 s.
                    gameTime.ElapsedGameTime = TimeSpan.FromTicks( TimeSpan.TicksPerSecond / 60 );
                    gameTime.TotalGameTime += gameTime.ElapsedGameTime;
                    scene.Update( gameTime );
                    state.BeginFrameRendering( view, projection, gameTime );
                    scene.BeginFrameRendering( state );
                    scene.EndFrameRendering();
                    // Present moves the counts into the LastFrame properties and zeroes the
                    // running ones, so it must come before they are read. For example, 42
                    // primitives gives (42 - 2) / 2 = 20 particles.
                    device.Present();
                    // each particle is two triangles; the restore-depth pass is one full-frame quad (two triangles)
                    Console.WriteLine( "frame " + frame + ": " + device.LastFrameDrawCalls + " draw calls, " + device.LastFramePrimitivesDrawn
                        + " primitives, " + ( device.LastFramePrimitivesDrawn - 2 ) / 2 + " particles drawn" );
                }
                manager.Dispose();

                string xml = system.SaveToXml();
                ParticleSystem loaded = ParticleSystem.LoadFromXml( xml );
                // The output reads "identical" only if loading and saving again reproduce the
                // first XML exactly, character for character.
                Console.WriteLine( "Saved '" + system.Name + "' to XML (" + xml.Length + " characters) and loaded it back: '" + loaded.Name + "', "
                    + loaded.EmitterCount + " emitter(s), round trip " + ( loaded.SaveToXml() == xml ? "identical" : "DIFFERENT" ) + "." );
            }
        }
    }
}

using System;
using System.Reflection;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Engine.Editor;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Primitives;
using Enchilada.Particles;
using Enchilada.Particles.Generators;

namespace Particles.Tests
{
    /// <summary>
    /// The engine's part for the plug-in: the XNA platform, a scene interface with the particle manager
    /// (the plug-in's own, or one in the given threading mode), the editor client, and frames of 1/8 s.
    /// </summary>
    public sealed class ParticleHost : IDisposable
    {
        /// <summary>
        /// At 1/8 s a frame, whole rates come out exact: a rate of 8 per second is one particle a
        /// frame, and a life of 0.375 s is three frames.
        /// </summary>
        public static readonly TimeSpan Step = TimeSpan.FromSeconds( 0.125 );

        public readonly XNAPlatform Platform = new XNAPlatform( GraphicsProfile.Any );
        public readonly SceneInterface Scene = new SceneInterface();
        public readonly SceneState State = new SceneState();
        public readonly GameTime Time = new GameTime();
        public readonly SunBurnEditorClient Editor;
        public readonly ParticleSystemManager Manager;
        public readonly Matrix View = Matrix.CreateLookAt( new Vector3( 0f, 0f, 10f ), Vector3.Zero, Vector3.Up );
        /// <summary>
        /// A field of view of pi/4 radians. The camera sits at z = 10 looking toward -Z, so
        /// anything with z above 10 is behind it.
        /// </summary>
        public readonly Matrix Projection = Matrix.CreatePerspectiveFieldOfView( 0.785398f, 16f / 9f, 1f, 100f );

        public ParticleHost( bool? multithread = null )
        {
            // the manager keeps its content database (and the effect made on the device) for the process: each test's platform needs its own
            typeof( ParticleSystemManager ).GetField( "contentDatabase", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
            // The 1280 by 720 back buffer gives the effect's aspect ratio parameter of (720 /
            // 1280, 1).
            Platform.SetTargetWindow( new object(), new PresentationParameters { BackBufferWidth = 1280, BackBufferHeight = 720 } );
            Editor = new SunBurnEditorClient( Scene );
            // Null starts the manager the way the plug-in does, through the editor and then the
            // scene. True or false adds a manager directly, in that threading mode.
            if ( multithread == null )
            {
                ParticlePlugin plugin = new ParticlePlugin();
                plugin.Initialize( Editor );
                plugin.Initialize( Scene );
            }
            else
                Scene.AddManager( new ParticleSystemManager( Scene, multithread.Value ) );
            Manager = Scene.GetManager<ParticleSystemManager>( true );
        }

        public XNAGraphicsDevice Device
        {
            get { return (XNAGraphicsDevice)Platform.GraphicsDevice; }
        }

        /// <summary>
        /// An emitter of the point texture at the world position.
        /// </summary>
        public static ParticleEmitter Emitter( TriggerMode mode, float rate, float burst, float duration, int max,
            BlendMode blend = BlendMode.Additive, BillboardStyle style = BillboardStyle.Spherical )
        {
            return new ParticleEmitter( "Particles\\point", new PointGenerator(), rate, duration, blend, style, max ) { Mode = mode, BurstQuantity = burst };
        }

        /// <summary>
        /// Submits a system of the emitters to the scene.
        /// </summary>
        public ParticleSystem Submit( string name, float boundingRadius, params ParticleEmitter[] emitters )
        {
            ParticleSystem system = new ParticleSystem( name, boundingRadius );
            foreach ( ParticleEmitter emitter in emitters )
                system.AddEmitter( emitter );
            Scene.ObjectManager.Submit( system );
            return system;
        }

        /// <summary>
        /// Moves the scene state to the next frame's time.
        /// </summary>
        public void NextState()
        {
            Time.ElapsedGameTime = Step;
            Time.TotalGameTime += Step;
            // Moves the time and view only, for tests that call Update and Draw on a system
            // themselves, without a scene update.
            State.BeginFrameRendering( View, Projection, Time );
        }

        /// <summary>
        /// One frame as the engine runs it; returns the particles drawn (two triangles each).
        /// </summary>
        public int Frame()
        {
            Time.ElapsedGameTime = Step;
            Time.TotalGameTime += Step;
            Scene.Update( Time );
            State.BeginFrameRendering( View, Projection, Time );
            Scene.BeginFrameRendering( State );
            Scene.EndFrameRendering();
            // Present closes the frame, so the LastFrame counters read below hold this frame's
            // totals.
            Device.Present();
            // Each particle is a quad of two triangles, so 4 primitives mean 2 particles.
            return Device.LastFramePrimitivesDrawn / 2;
        }

        /// <summary>
        /// The vertices in the vertex buffer drawn last.
        /// </summary>
        public ParticleVertex[] DrawnVertices()
        {
            // Throws when the device's vertex buffer is not an XNAVertexBuffer.
            XNAVertexBuffer buffer = (XNAVertexBuffer)Device.VertexBuffer;
            ParticleVertex[] vertices = new ParticleVertex[buffer.VertexCount];
            buffer.GetData( vertices );
            return vertices;
        }

        /// <summary>
        /// The value last set on a parameter of the device's current effect program.
        /// </summary>
        public object Parameter( string name )
        {
            return ( (XNAEffectParameter)Device.CurrentEffectProgram.Parameters[name] ).Value;
        }

        public void Dispose()
        {
            // The manager is disposed before the platform whose device its resources were made on.
            Manager.Dispose();
            Platform.Dispose();
        }
    }

    /// <summary>
    /// The particle effect, keeping the device states set when it is applied.
    /// </summary>
    public sealed class RecordingEffect : Effect
    {
        public BlendState Blend;
        public DepthStencilState Depth;
        public RasterizerState Raster;

        /// <summary>
        /// Shares the loaded effect's program, so parameters and techniques are those of the real
        /// particle effect.
        /// </summary>
        public RecordingEffect( Effect source )
            : base( source.Program )
        {
        }

        /// <summary>
        /// Runs when the effect is applied. The device states read here are the ones the draw set
        /// up before applying.
        /// </summary>
        public override void OnApply()
        {
            GraphicsDevice device = BraveTo.SunBurn.Framework.Core.Platform.Instance.GraphicsDevice;
            Blend = device.BlendState;
            Depth = device.DepthStencilState;
            Raster = device.RasterizerState;
        }
    }

    /// <summary>
    /// A modifier noting the thread it is applied on; it throws while Fail is set.
    /// </summary>
    public sealed class ThreadProbe : IParticleModifier
    {
        public int ThreadId;
        public bool Fail;

        public void Apply( int index, ref ParticleVertex vertex, float currentTime, float elapsed, float duration )
        {
            // The thread is recorded before the throw, so a failing apply still shows where it
            // ran.
            ThreadId = Environment.CurrentManagedThreadId;
            if ( Fail )
                throw new InvalidOperationException( "probe" );
        }
    }
}

/*
 * Exercises the particle plug-in end to end through ParticleHost, which stands in for the engine.
 * Most tests build a host, submit systems and triggers, run frames of 1/8 s each, and assert on
 * what the device drew: particle counts, vertices, draw calls, effect parameters and states.
 * Expected values are traced from that fixed step, so a count or position below usually equals a
 * rate or velocity multiplied by 0.125 s per frame. Hosts are disposed at the end of each test,
 * and the assembly setting runs the tests one at a time against the shared platform.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BraveTo.SunBurn.Engine.Rendering;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using Enchilada.Particles;
using Enchilada.Particles.Generators;
using Enchilada.Particles.Modifiers;
using Enchilada.Particles.PostProcessing;
using Xunit;

namespace Particles.Tests
{
    /// <summary>
    /// Tests of emission, per-frame modifiers, drawing, ring-buffer reuse, child emitters, XML
    /// round trips and the depth post processor, each built on its own host (one test calls a
    /// modifier directly).
    /// </summary>
    public class ParticleTests
    {
        /// <summary>
        /// Pure primaries, so a blended channel in the modifier tests reads directly as a fraction
        /// of 255 (one third gives 85, one half gives 127 or 128).
        /// </summary>
        static readonly Color Red = new Color( 255, 0, 0 ), Green = new Color( 0, 255, 0 ), Blue = new Color( 0, 0, 255 );

        /// <summary>
        /// The host built without a threading mode goes through ParticlePlugin, so this covers the
        /// plug-in's own manager, its "Default" system and the editor's trigger creation.
        /// </summary>
        [Fact]
        public void PluginStartRegistersManagerThatUpdatesOnItsThreadAndDrawsTheDefaultSystemByName()
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleSystem system = host.Manager.Find( "Default" );
                Assert.True( system.Submitted );
                ThreadProbe probe = new ThreadProbe();
                system.Emitters.Single().AddModifier( probe );
                // A trigger made by the editor is what feeds the default system; without it, the
                // frames below would draw nothing.
                host.Editor.CreateObject<ParticleTrigger>( Matrix.Identity );

                host.Frame();
                host.Frame();
                // The third frame is the first one asserted: a system needs a frame to take its
                // scene state before anything it emits is drawn.
                Assert.True( host.Frame() > 0 );
                Assert.Equal( "SphericalBillboardParticleTechnique", host.Device.CurrentEffectProgram.CurrentTechnique.Name );
                Assert.Equal( 1, ( (Texture2D)host.Parameter( "Texture" ) ).Width );
                // A zero id would mean the modifier never ran. An id other than the test thread's
                // shows that the plug-in's manager updated particles on another thread.
                Assert.NotEqual( 0, probe.ThreadId );
                Assert.NotEqual( Environment.CurrentManagedThreadId, probe.ThreadId );
            }
        }

        /// <summary>
        /// Each case places one trigger and expects the third frame's count. Only the active
        /// trigger at the origin, inside the frustum of the camera at z = 10, emits a burst of one
        /// on both of the two frames after the first.
        /// </summary>
        [Theory]
        [InlineData( 0f, 0f, true, 2 )]   // in view: one burst a frame once the system has its scene state
        [InlineData( 0f, 0f, false, 0 )]  // inactive
        [InlineData( 40f, 0f, true, 0 )]  // beside the view
        [InlineData( 0f, 30f, true, 0 )]  // behind the camera
        public void TriggerEmitsOnlyWhileActiveAndInsideTheViewFrustum( float x, float z, bool active, int expected )
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                // A duration of 10 s keeps every emitted particle alive across the three frames,
                // so the count is the total emitted.
                ParticleSystem system = host.Submit( "Sparks", 1f, ParticleHost.Emitter( TriggerMode.Burst, 0f, 1f, 10f, 16 ) );
                ParticleTrigger trigger = new ParticleTrigger( system ) { Active = active, World = Matrix.CreateTranslation( new Vector3( x, 0f, z ) ) };
                host.Scene.ObjectManager.Submit( trigger );

                host.Frame();
                host.Frame();
                // A count of 2 means one particle from each of frames two and three. Each
                // out-of-view case draws 0 because the trigger never emits there.
                Assert.Equal( expected, host.Frame() );
            }
        }

        /// <summary>
        /// The counts are read at frame three, after two emitting frames of 0.125 s. For
        /// Continuous, 8/s × 0.125 = 1 per frame, giving 2. A burst of 3 twice gives 6. BurstRepeat
        /// at 4/s gains 0.5 per frame, so one burst of 3 fires over the two frames.
        /// </summary>
        [Theory]
        [InlineData( TriggerMode.Continuous, 8f, 0f, 0, 2 )]   // one particle per 1/8 s frame
        [InlineData( TriggerMode.Burst, 0f, 3f, 0, 6 )]        // the burst on every emit
        [InlineData( TriggerMode.BurstRepeat, 4f, 3f, 0, 3 )]  // a burst once a whole particle accumulated: every other frame
        [InlineData( TriggerMode.BurstRandom, 4f, 3f, 1, 6 )]  // a burst once the accumulation reaches a random value below the burst rate
        public void EachTriggerModeEmitsItsCount( TriggerMode mode, float rate, float burst, int burstRate, int expected )
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleEmitter emitter = ParticleHost.Emitter( mode, rate, burst, 10f, 64 );
                // BurstRate is used only by the BurstRandom case; with 1, that case expects a
                // burst on both emitting frames, or 6.
                emitter.BurstRate = burstRate;
                host.Scene.ObjectManager.Submit( new ParticleTrigger( host.Submit( "Sparks", 1f, emitter ) ) );

                host.Frame();
                host.Frame();
                // The emitter holds 64 particles, so no case here is capped by the buffer size.
                Assert.Equal( expected, host.Frame() );
            }
        }

        /// <summary>
        /// Both modifier chains run once on the manager's thread and once on the caller's. Both
        /// chains must put the particle at the same X and Z after 0.5 s, because those axes see
        /// only the initial velocity and a force of 6 along X.
        /// </summary>
        [Theory]
        [InlineData( true, false )]
        [InlineData( false, true )]
        public void FrameUpdateAppliesModifiersAndVelocity( bool multithread, bool threeStep )
        {
            using ( ParticleHost host = new ParticleHost( multithread ) )
            {
                ParticleEmitter emitter = ParticleHost.Emitter( TriggerMode.Burst, 0f, 1f, 1f, 4 );
                // A single-value range gives every particle a velocity of exactly (0, -2, -3),
                // which makes the positions below exact.
                emitter.InitialVelocity = new Vector3Range( new Vector3( 0f, -2f, -3f ) );
                ThreadProbe probe = new ThreadProbe();
                emitter.AddModifier( probe );
                if ( threeStep )
                {
                    // Three-step modifiers with the median at normalized age 0.25. At age 0.5 of a
                    // 1 s life, each is a third of the way from its median to its final value.
                    emitter.AddModifier( new Alpha3Modifier( 0f, 1f, 0f, 0.25f ) );
                    emitter.AddModifier( new Color3Modifier( Red, Green, Blue, 0.25f ) );
                    emitter.AddModifier( new Size3Modifier( 1f, 5f, 2f, 0.25f ) );
                    // A range holding one vector applies a fixed force, so the X results match the
                    // linear force in the other branch.
                    emitter.AddModifier( new RandomForceModifier( new Vector3Range( new Vector3( 6f, 0f, 0f ) ) ) );
                    emitter.AddModifier( new VelocityRotationModifier() );
                }
                else
                {
                    // Two-step modifiers interpolate start to end by normalized age, so at half
                    // life each sits midway.
                    emitter.AddModifier( new Alpha2Modifier( 0f, 1f ) );
                    emitter.AddModifier( new Color2Modifier( Red, Blue ) );
                    emitter.AddModifier( new Size2Modifier( 1f, 3f ) );
                    emitter.AddModifier( new LinearForceModifier( new Vector3( 6f, 0f, 0f ) ) );
                    emitter.AddModifier( new RotationModifier( new Vector3( 0f, 0f, 2f ) ) );
                    // Adds floor collision. The Y assertions in the else branch depend on it.
                    emitter.AddModifier( new FloorCollisionModifier( 0f, 2f ) );
                }
                ParticleSystem system = host.Submit( "Modified", 100f, emitter );
                // The first frame gives the system its scene state before the manual emit, so the
                // following four frames each update the particle.
                host.Frame();
                Matrix world = Matrix.Identity;
                system.Emit( ref world, 0.0, new TriggerContext( 1 ) );
                // Four frames of 0.125 s age the particle to 0.5 s of its 1 s duration.
                for ( int i = 0; i < 4; i++ )
                    host.Frame();

                // half its life: 0.5 s
                ParticleVertex p = host.DrawnVertices()[0];
                // The probe runs on another thread exactly when the manager was built
                // multithreaded.
                Assert.Equal( multithread, probe.ThreadId != Environment.CurrentManagedThreadId );
                // A force of 6 for 0.5 s adds 3 to an initial X velocity of 0.
                Assert.Equal( 3f, p.Velocity.X );
                // The velocity is raised before each position step: 0.125 × (0.75 + 1.5 + 2.25 +
                // 3) = 0.9375. Moving with the velocity from before the force would give 0.5625
                // instead.
                Assert.Equal( 0.9375f, p.Position.X );
                // Z has no force: -3 × 0.5 s = -1.5.
                Assert.Equal( -1.5f, p.Position.Z );
                if ( threeStep )
                {
                    // Alpha is one third of the way from 1 to 0 past the median: 1 − (0.5 − 0.25)
                    // / 0.75 = 2/3, about 170 of 255. The color follows the same fraction from
                    // green toward blue, giving G ≈ 170 and B ≈ 85.
                    Assert.InRange( p.Color.A, 169, 170 );
                    Assert.InRange( p.Color.R, 0, 1 );
                    Assert.InRange( p.Color.G, 169, 171 );
                    Assert.InRange( p.Color.B, 84, 86 );
                    // Size goes a third of the way from 5 to 2: 5 − 1 = 4.
                    Assert.Equal( 4f, p.Size, 4 );
                    // The expected angle is built from the velocity (3, -2, -3): atan2 of X = 3
                    // against the length √13 of the Y and Z parts.
                    Assert.Equal( (float)Math.Atan2( 3.0, Math.Sqrt( 13.0 ) ), p.Rotation.Z, 5 );
                    // Without floor collision, Y moves freely: -2 × 0.5 s = -1.
                    Assert.Equal( -1f, p.Position.Y );
                }
                else
                {
                    Assert.InRange( p.Color.A, 127, 128 );
                    Assert.InRange( p.Color.R, 126, 128 );
                    Assert.InRange( p.Color.B, 126, 128 );
                    // Size is midway from 1 to 3, and rotation is 2 per second for 0.5 s.
                    Assert.Equal( 2f, p.Size );
                    Assert.Equal( 1f, p.Rotation.Z );
                    // A Y of 0.375 is 1 × 0.125 over the three frames after the bounce, so the
                    // particle is expected to restart from the floor at 0 rather than from below
                    // it.
                    Assert.Equal( 1f, p.Velocity.Y );     // bounced off the floor, damped by half
                    Assert.Equal( 0.375f, p.Position.Y );
                }
            }
        }

        /// <summary>
        /// Calls modifiers directly with a 2 s duration, checking that the median is a fraction of
        /// the lifetime and not a fixed time.
        /// </summary>
        [Fact]
        public void ThreeStepModifiersReachTheirMedianAtTheNormalizedAgeOfAnyLifetime()
        {
            // a 2 s life with the median at half of it: at 0.5 s half way to the median, at 1.5 s half way from it to the end
            ParticleVertex vertex = new ParticleVertex();
            // At 0.5 s of 2 s the normalized age is 0.25, half way to the median at 0.5, so alpha
            // is half way from 0 to 1.
            new Alpha3Modifier( 0f, 1f, 0f, 0.5f ).Apply( 0, ref vertex, 0.5f, 0f, 2f );
            Assert.InRange( vertex.Color.A, 127, 128 );
            // At 1.5 s of 2 s the normalized age is 0.75, half way from green at the median to
            // blue at the end.
            new Color3Modifier( Red, Green, Blue, 0.5f ).Apply( 0, ref vertex, 1.5f, 0f, 2f );
            Assert.InRange( vertex.Color.G, 127, 128 );
            Assert.InRange( vertex.Color.B, 127, 128 );
        }

        /// <summary>
        /// Covers the multithreaded manager when a modifier throws: the frame must fail with that
        /// exception rather than hang, and later frames must still work.
        /// </summary>
        [Fact]
        public void AFaultOnTheUpdateThreadFailsItsFrameAndTheThreadGoesOn()
        {
            using ( ParticleHost host = new ParticleHost( true ) )
            {
                ParticleEmitter emitter = ParticleHost.Emitter( TriggerMode.Burst, 0f, 1f, 10f, 4 );
                ThreadProbe probe = new ThreadProbe { Fail = true };
                emitter.AddModifier( probe );
                ParticleSystem system = host.Submit( "Faulty", 100f, emitter );
                host.Frame();
                Matrix world = Matrix.Identity;
                // The emit comes after a first frame, so the next frame's update applies the
                // throwing probe.
                system.Emit( ref world, 0.0, new TriggerContext( 1 ) );

                // The frame runs on a task so a frame that never returns fails the assertion after
                // 5 s instead of blocking the test run.
                Task<int> frame = Task.Run( () => host.Frame() );
                Assert.Equal( 0, Task.WaitAny( new Task[] { frame }, 5000 ) );
                // The faulted task carries the probe's own exception, so the update thread's fault
                // reaches the caller of Frame.
                Assert.Equal( "probe", frame.Exception.InnerException.Message );
                probe.Fail = false;
                // After the fault, the particle is still alive (duration 10 s) and is drawn once
                // the probe stops throwing.
                Assert.Equal( 1, host.Frame() );
            }
        }

        /// <summary>
        /// Runs 24 frames of a stream into an 8-slot emitter, checking both the steady count and
        /// the split draws when live particles span the buffer's end.
        /// </summary>
        [Fact]
        public void OldParticlesRetireAndFreeTheirSlotsAsTheRingBufferWrapsAround()
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                // One particle per frame (8/s × 0.125 s) living 0.375 s, which is three frames, in
                // a buffer of 8.
                ParticleTrigger trigger = new ParticleTrigger( host.Submit( "Stream", 100f, ParticleHost.Emitter( TriggerMode.Continuous, 8f, 0f, 0.375f, 8 ) ) );
                host.Scene.ObjectManager.Submit( trigger );
                int[] drawn = new int[24], drawCalls = new int[24];
                for ( int i = 0; i < 24; i++ )
                {
                    drawn[i] = host.Frame();
                    drawCalls[i] = host.Device.LastFrameDrawCalls;
                }

                // one particle a frame living three frames: two drawn once the first retired; the eight slots wrap every eighth frame
                Assert.All( drawn.Skip( 2 ), count => Assert.Equal( 2, count ) );
                // Live particles take consecutive slots, one new slot per frame. At frames 9 and
                // 17 the two drawn particles sit in the last slot and the first, so the range is
                // drawn in two calls. Every other frame needs one.
                Assert.Equal( new[] { 9, 17 }, Enumerable.Range( 0, 24 ).Where( i => drawCalls[i] == 2 ) );
            }
        }

        /// <summary>
        /// Each case maps a blend mode and billboard style to the expected device blend state,
        /// culling and technique. The state names are read by reflection from the static fields of
        /// BlendState and RasterizerState.
        /// </summary>
        [Theory]
        [InlineData( BlendMode.Additive, BillboardStyle.Spherical, "Additive", "CullCounterClockwise", "SphericalBillboardParticleTechnique" )]
        [InlineData( BlendMode.AlphaBlend, BillboardStyle.None, "AlphaBlend", "CullNone", "NonBillboardParticleTechnique" )]
        [InlineData( BlendMode.NonPremultiplied, BillboardStyle.None, "NonPremultiplied", "CullNone", "NonBillboardParticleTechnique" )]
        [InlineData( BlendMode.Opaque, BillboardStyle.Spherical, "Opaque", "CullCounterClockwise", "SphericalBillboardParticleTechnique" )]
        public void DrawSetsStatesParametersAndTechniqueAndDrawsIndexed( BlendMode blend, BillboardStyle style, string blendState, string rasterizerState, string technique )
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleEmitter emitter = ParticleHost.Emitter( TriggerMode.Burst, 0f, 2f, 10f, 8, blend, style );
                emitter.FramesPerSecond = 12f;
                ParticleSystem system = host.Submit( "Drawn", 100f, emitter );
                // The recording effect wraps the plug-in's effect, so the states set before it is
                // applied can be compared by reference below.
                RecordingEffect effect = new RecordingEffect( new ContentDatabase( "GameContent" ).Load<Effect>( "Effects/ParticleEffect" ) );
                host.NextState();
                // The system is updated and drawn once before the emit. The emitted burst is drawn
                // on the second pass.
                system.Update( host.State );
                system.Draw( effect );
                Matrix world = Matrix.Identity;
                // A burst of 2, which gives the 4 triangles expected below.
                system.Emit( ref world, 0.0, new TriggerContext( 1 ) );
                host.NextState();
                system.Update( host.State );
                system.Draw( effect );

                // The same static instances are expected, not equal copies. Every case expects
                // depth read-only, while culling is on only for spherical billboards.
                Assert.Same( typeof( BlendState ).GetField( blendState ).GetValue( null ), effect.Blend );
                Assert.Same( typeof( RasterizerState ).GetField( rasterizerState ).GetValue( null ), effect.Raster );
                Assert.Same( DepthStencilState.DepthRead, effect.Depth );
                Assert.Equal( technique, host.Device.CurrentEffectProgram.CurrentTechnique.Name );
                Assert.Equal( host.View, host.Parameter( "View" ) );
                Assert.Equal( host.Projection, host.Parameter( "Projection" ) );
                Assert.IsAssignableFrom<Texture2D>( host.Parameter( "Texture" ) );
                // The current time is expected at 0.125 even though two states of 0.125 s were
                // begun.
                Assert.Equal( 0.125f, host.Parameter( "CurrentTime" ) );
                // FrameCount was left unset, and 1 is expected.
                Assert.Equal( 1f, host.Parameter( "FrameCount" ) );
                Assert.Equal( 12f, host.Parameter( "FramesPerSecond" ) );
                // The aspect parameter is height over width of the 1280 × 720 back buffer,
                // followed by 1.
                Assert.Equal( new Vector2( 720f / 1280f, 1f ), host.Parameter( "AspectRatio" ) );
                Assert.Equal( 1, host.Device.DrawCalls );
                // Two particles × two triangles, drawn indexed in one call.
                Assert.Equal( 4, host.Device.PrimitivesDrawn );
            }
        }

        /// <summary>
        /// Particles emitted at z = 5, 8 and 2 must be drawn farthest-first from the camera at z =
        /// 10, so z = 2 comes first.
        /// </summary>
        [Fact]
        public void SortedEmitterDrawsBackToFront()
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleEmitter emitter = ParticleHost.Emitter( TriggerMode.Burst, 0f, 1f, 10f, 2, BlendMode.AlphaBlend );
                emitter.Sorted = true;
                // Turning sorting off and back on after MaxParticles grows from 2 to 8 checks that
                // sorting follows the new size. With 2, the three particles would not all fit.
                emitter.Sorted = false;
                emitter.MaxParticles = 8;  // sorting again takes the larger size
                emitter.Sorted = true;
                emitter.Offset = new Vector3( 0f, 1f, 0f );
                host.Submit( "Smoke", 100f, emitter );
                host.Frame();
                foreach ( float z in new[] { 5f, 8f, 2f } )
                {
                    Matrix world = Matrix.CreateTranslation( new Vector3( 0f, 0f, z ) );
                    // Each emit places one particle at its world translation. The system is found
                    // by name through the manager.
                    host.Manager.Find( "Smoke" ).Emit( ref world, 0.0, new TriggerContext( 1 ) );
                }
                Assert.Equal( 3, host.Frame() );

                ParticleVertex[] vertices = host.DrawnVertices();
                // Four vertices per particle: vertex i × 4 is the first corner of the i-th drawn
                // particle, here ordered by ascending z.
                Assert.Equal( new[] { 2f, 5f, 8f }, Enumerable.Range( 0, 3 ).Select( i => vertices[i * 4].Position.Z ) );
                // All four corners of a particle share its centre position, so the sort must move
                // whole quads.
                Assert.All( Enumerable.Range( 0, 12 ), i => Assert.Equal( vertices[i / 4 * 4].Position, vertices[i].Position ) );
                // The emitter's Y offset of 1 is added to each corner's position.
                Assert.Equal( 1f, vertices[0].Position.Y );  // every corner offset
                Assert.Equal( 1, host.Device.LastFrameDrawCalls );
            }
        }

        /// <summary>
        /// Samples each generator 200 times about a centre of (1, 2, 3).
        /// </summary>
        [Fact]
        public void GeneratorsPlaceParticlesAtOnAndWithinTheirShapesAboutTheWorldPosition()
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleEmitter emitter = ParticleHost.Emitter( TriggerMode.Burst, 0f, 1f, 1f, 4 );
                Vector3 centre = new Vector3( 1f, 2f, 3f );
                Matrix world = Matrix.CreateTranslation( centre );
                ParticleVertex vertex = new ParticleVertex();
                new PointGenerator().Generate( ref world, emitter, ref vertex );
                Assert.Equal( centre, vertex.Position );

                float boxReach = 0f, volumeReach = 0f;
                // Box size (2, 4, 6) gives half extents of 1, 2 and 3, so the bound on Z is 3.
                for ( int i = 0; i < 200; i++ )
                {
                    new BoxGenerator( new Vector3( 2f, 4f, 6f ) ).Generate( ref world, emitter, ref vertex );
                    Vector3 d = vertex.Position - centre;
                    Assert.True( Math.Abs( d.X ) <= 1f && Math.Abs( d.Y ) <= 2f && Math.Abs( d.Z ) <= 3f );
                    boxReach = Math.Max( boxReach, Math.Abs( d.Z ) );

                    new SphereGenerator( 2f, true ).Generate( ref world, emitter, ref vertex );
                    // With its second argument true, the sphere places particles on its surface at
                    // radius 2.
                    Assert.Equal( 2f, ( vertex.Position - centre ).Length(), 4 );

                    new SphereGenerator( 2f, false ).Generate( ref world, emitter, ref vertex );
                    // With false, particles fall inside the sphere; 0.0001 allows for float
                    // rounding.
                    Assert.True( ( vertex.Position - centre ).Length() <= 2.0001f );
                    volumeReach = Math.Max( volumeReach, ( vertex.Position - centre ).Length() );
                }
                // The reach checks make sure samples spread out rather than sitting at the centre:
                // beyond 2 in Z for the box, and beyond 1 for the sphere volume.
                Assert.True( boxReach > 2f && volumeReach > 1f );
            }
        }

        /// <summary>
        /// The parent lives 0.25 s, two frames. The child emits a burst of 2 on each of the parent
        /// particle's updates, or once at its creation, or once at its death.
        /// </summary>
        [Theory]
        [InlineData( ParticleEvent.Update, 4 )]  // each update of the parent particle (two frames)
        [InlineData( ParticleEvent.Create, 2 )]
        [InlineData( ParticleEvent.Die, 2 )]
        public void ChildEmitterCascadesOnItsEvent( ParticleEvent particleEvent, int expected )
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleSystem child = host.Submit( "Child", 100f, ParticleHost.Emitter( TriggerMode.Burst, 0f, 2f, 10f, 16 ) );
                // Four frames after the emit outlast the parent's 0.25 s life, so the parent is
                // gone by the asserted frame.
                ParticleEmitter parentEmitter = ParticleHost.Emitter( TriggerMode.Burst, 0f, 1f, 0.25f, 4 );
                parentEmitter.AddModifier( new ChildEmitter( child, particleEvent ) );
                ParticleSystem parent = host.Submit( "Parent", 100f, parentEmitter );
                host.Frame();
                Matrix world = Matrix.Identity;
                parent.Emit( ref world, 0.0, new TriggerContext( 1 ) );
                for ( int i = 0; i < 4; i++ )
                    host.Frame();

                // The child's particles live 10 s, so all bursts made by the event are still
                // drawn.
                Assert.Equal( expected, host.Frame() );   // the parent particle is gone: only the child's are drawn
            }
        }

        /// <summary>
        /// A child emitter saved to XML and loaded again must find its child system on submit.
        /// </summary>
        [Fact]
        public void LoadedChildEmitterFindsItsSystemOnSubmitAndEmitsWhereTheParentDies()
        {
            // single-threaded: a fault fails the frame rather than ending the update thread
            using ( ParticleHost host = new ParticleHost( false ) )
            {
                ParticleSystem child = host.Submit( "Child", 100f, ParticleHost.Emitter( TriggerMode.Burst, 0f, 2f, 10f, 16 ) );
                ParticleEmitter parentEmitter = ParticleHost.Emitter( TriggerMode.Burst, 0f, 1f, 0.25f, 4 );
                parentEmitter.AddModifier( new ChildEmitter( child, ParticleEvent.Die ) );
                ParticleSystem saved = new ParticleSystem( "Parent", 100f );
                saved.AddEmitter( parentEmitter );
                // The loaded parent is a new system, not the one that was built, so the child
                // reference must come from the saved data.
                ParticleSystem parent = ParticleSystem.LoadFromXml( saved.SaveToXml() );
                host.Scene.ObjectManager.Submit( parent );
                host.Frame();
                Matrix world = Matrix.CreateTranslation( new Vector3( 1f, 2f, 3f ) );
                parent.Emit( ref world, 0.0, new TriggerContext( 1 ) );
                for ( int i = 0; i < 4; i++ )
                    host.Frame();

                Assert.Equal( 2, host.Frame() );
                // The parent has no velocity, so it dies where it was emitted, and the child
                // particles start there.
                Assert.Equal( new Vector3( 1f, 2f, 3f ), host.DrawnVertices()[0].Position );
            }
        }

        /// <summary>
        /// Child emitters need a submitted, unsorted system, and a trigger needs a submitted one.
        /// Assert.Throws matches the exact type, so these calls must throw a plain Exception.
        /// </summary>
        [Fact]
        public void UnsubmittedOrSortedSystemsAreRefused()
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleSystem loose = new ParticleSystem( "Loose", 1f );
                ParticleEmitter sortedEmitter = ParticleHost.Emitter( TriggerMode.Burst, 0f, 1f, 1f, 4 );
                sortedEmitter.Sorted = true;
                ParticleSystem sorted = host.Submit( "Sorted", 1f, sortedEmitter );

                Assert.Throws<Exception>( () => new ChildEmitter( loose, ParticleEvent.Die ) );
                Assert.Throws<Exception>( () => new ChildEmitter( sorted, ParticleEvent.Die ) );
                Assert.Throws<Exception>( () => new ParticleTrigger( loose ) );
            }
            // a trigger whose system is not in the scene waits idle
            using ( ParticleHost host = new ParticleHost( false ) )
            {
                // A trigger with no system must draw nothing and must not throw.
                host.Scene.ObjectManager.Submit( new ParticleTrigger() );
                Assert.Equal( 0, host.Frame() );
            }
        }

        /// <summary>
        /// Every emitter setting, generator and modifier must survive both SaveToXml and Save to a
        /// stream.
        /// </summary>
        [Fact]
        public void SystemSavedToXmlAndStreamLoadsBackWithEverySetting()
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleEmitter emitter = new ParticleEmitter( "Particles\\point", new BoxGenerator( new Vector3( 1f, 2f, 3f ) ), 7f, 2.5f,
                    BlendMode.NonPremultiplied, BillboardStyle.None, 32 )
                {
                    Name = "Sparks", Mode = TriggerMode.BurstRandom, BurstQuantity = 5f, BurstRate = 3, Offset = new Vector3( 0f, 1f, 0f ),
                    Sorted = true, FrameCount = 4, FramesPerSecond = 12f, InitialColor = new ColorRange( Red, Blue ),
                    InitialVelocity = new Vector3Range( -Vector3.One, Vector3.One ), InitialSize = new FloatRange( 0.5f, 2f ),
                    InitialRotation = new Vector3Range( new Vector3( 0f, 0f, 1f ) )
                };
                emitter.AddGenerator( new SphereGenerator( 2f, true ) );
                emitter.AddGenerator( new PointGenerator() );
                IParticleModifier[] modifiers =
                {
                    new Alpha2Modifier( 0.25f, 0.75f ), new Alpha3Modifier( 0f, 1f, 0f, 0.5f ), new Color2Modifier( Red, Green ),
                    new Color3Modifier( Red, Green, Blue, 0.5f ), new Size2Modifier( 1f, 2f ), new Size3Modifier( 1f, 3f, 2f, 0.5f ),
                    new LinearForceModifier( Vector3.Up ), new RandomForceModifier( new Vector3Range( -Vector3.One, Vector3.One ) ),
                    new RotationModifier( new Vector3( 0f, 0f, 3f ) ), new VelocityRotationModifier(), new FloorCollisionModifier( -1f, 4f )
                };
                foreach ( IParticleModifier modifier in modifiers )
                    emitter.AddModifier( modifier );
                ParticleSystem system = new ParticleSystem( "Saved", 42f ) { World = Matrix.CreateTranslation( new Vector3( 1f, 2f, 3f ) ) };
                system.AddEmitter( emitter );
                system.AddEmitter( ParticleHost.Emitter( TriggerMode.Continuous, 3f, 0f, 1f, 8 ) );

                string xml = system.SaveToXml();
                MemoryStream stream = new MemoryStream();
                system.Save( stream );
                // The stream is read back as text, so both saved forms load through the same XML
                // path.
                foreach ( ParticleSystem loaded in new[] { ParticleSystem.LoadFromXml( xml ), ParticleSystem.LoadFromXml( new StreamReader( new MemoryStream( stream.ToArray() ) ).ReadToEnd() ) } )
                {
                    // Re-saving must reproduce the first XML exactly. This catches any setting the
                    // field checks below miss.
                    Assert.Equal( xml, loaded.SaveToXml() );
                    Assert.Equal( "Saved", loaded.Name );
                    Assert.Equal( 42f, loaded.BoundingRadius );
                    Assert.Equal( system.World, loaded.World );
                    Assert.Equal( 2, loaded.EmitterCount );
                    ParticleEmitter e = loaded.Emitters.First();
                    Assert.Equal( new object[] { "Sparks", TriggerMode.BurstRandom, 5f, 3, 7f, 2.5f, true, 4, 12f, 32, BlendMode.NonPremultiplied, BillboardStyle.None, new Vector3( 0f, 1f, 0f ) },
                        new object[] { e.Name, e.Mode, e.BurstQuantity, e.BurstRate, e.Rate, e.Duration, e.Sorted, e.FrameCount, e.FramesPerSecond, e.MaxParticles, e.BlendMode, e.BillboardStyle, e.Offset } );
                    Assert.Equal( new[] { Red, Blue }, new[] { e.InitialColor.Min, e.InitialColor.Max } );
                    Assert.Equal( new[] { 0.5f, 2f }, new[] { e.InitialSize.Min, e.InitialSize.Max } );
                    // Generators keep their order: the constructor's box first, then those added.
                    Assert.Equal( new[] { typeof( BoxGenerator ), typeof( SphereGenerator ), typeof( PointGenerator ) }, e.Generators.Select( g => g.GetType() ) );
                    Assert.Equal( new Vector3( 1f, 2f, 3f ), ( (BoxGenerator)e.Generators.First() ).BoxSize );
                    Assert.Equal( modifiers.Select( m => m.GetType() ), e.Modifiers.Select( m => m.GetType() ) );
                    Assert.Equal( 0.75f, e.Modifiers.OfType<Alpha2Modifier>().Single().FinalAlpha );
                    Assert.Equal( Green, e.Modifiers.OfType<Color2Modifier>().Single().FinalColor );
                    Assert.Equal( -Vector3.One, e.Modifiers.OfType<RandomForceModifier>().Single().Range.Min );

                    Matrix world = Matrix.Identity;
                    ParticleVertex vertex = new ParticleVertex();
                    // The second generator is the sphere. Running it at the identity world checks
                    // that its radius and surface flag loaded.
                    e.Generators.ElementAt( 1 ).Generate( ref world, e, ref vertex );
                    Assert.Equal( 2f, vertex.Position.Length(), 4 );  // the sphere keeps its radius and surface setting
                }
            }
        }

        /// <summary>
        /// Editor-made triggers attach to the "Default" system and let go of it when that system
        /// leaves the scene.
        /// </summary>
        [Fact]
        public void EditorCreatedSystemsAndTriggersFollowTheirSystemByName()
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                ParticleSystem created = host.Editor.CreateObject<ParticleSystem>( Matrix.Identity );
                // A system created through the editor starts with one emitter.
                Assert.Equal( 1, created.EmitterCount );

                ParticleSystem system = host.Manager.Find( "Default" );
                ParticleTrigger kept = host.Editor.CreateObject<ParticleTrigger>( Matrix.Identity );
                ParticleTrigger removed = host.Editor.CreateObject<ParticleTrigger>( Matrix.Identity );
                Assert.Same( system, kept.ParticleSystem );

                // a second emitter: each trigger's context grows to hold it
                system.AddEmitter( ParticleHost.Emitter( TriggerMode.Burst, 0f, 3f, 10f, 16 ) );
                host.Frame();
                // Two triggers each emit 2 on the default emitter and a burst of 3 on the added
                // one in a frame.
                Assert.Equal( 2 * ( 2 + 3 ), host.Frame() );  // per trigger: 20/s over 1/8 s, and a burst of 3

                host.Scene.ObjectManager.Remove( removed );
                // The trigger is removed before the system, so it still holds its reference
                // afterwards. The kept trigger is cleared when the system goes.
                host.Scene.ObjectManager.Remove( system );
                Assert.Null( host.Manager.Find( "Default" ) );
                Assert.Null( kept.ParticleSystem );
                Assert.Same( system, removed.ParticleSystem );
            }
        }

        /// <summary>
        /// The processor is added to the scene's post-process chain and runs as part of one normal
        /// frame.
        /// </summary>
        [Fact]
        public void RestoreDepthPostProcessorDrawsItsFullFramePassWithDepthColourAndProjection()
        {
            using ( ParticleHost host = new ParticleHost() )
            {
                RestoreDepthPostProcessor processor = new RestoreDepthPostProcessor( new ContentDatabase( "GameContent" ), 250f );
                host.Scene.PostProcessManager.AddPostProcessor( processor );
                host.Frame();

                RenderTarget2D depth = host.State.FrameBuffers.GetBuffer( FrameBufferType.Depth, false );
                // One draw of two triangles: a single full-frame quad.
                Assert.Equal( 1, host.Device.LastFrameDrawCalls );
                Assert.Equal( 2, host.Device.LastFramePrimitivesDrawn );
                // Texture slot 0 holds the scene's depth buffer and slot 1 the processor's own
                // target.
                Assert.Same( depth, host.Device.Textures[0] );
                Assert.Same( processor.ProcessorRenderTarget, host.Device.Textures[1] );
                Assert.Equal( 250f, host.Parameter( "FarPlane" ) );
                Assert.Equal( host.Projection, host.Parameter( "Projection" ) );
                // The pass receives both the projection and its inverse, alongside the far plane
                // given to the constructor.
                Assert.Equal( Matrix.Invert( host.Projection ), host.Parameter( "InvProjection" ) );
                // The depth-stencil state is expected back at Default after the pass.
                Assert.Same( DepthStencilState.Default, host.Device.DepthStencilState );
            }
        }
    }
}

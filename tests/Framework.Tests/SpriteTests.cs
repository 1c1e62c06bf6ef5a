/*
 * Runs the sprite renderer and the sprite buffer on an XNA device with a 200x100 back buffer,
 * using a minimal effect program that has only the sprite technique. Tests either queue sprites
 * between Begin and End, or fill a pooled collection and hand it to a buffer. They then check the
 * device's draw-call and primitive counters, the render states left set, and the vertices built,
 * four per sprite. They also cover how vertex positions depend on the effect: one implementing
 * ISpriteEffect gets pixel positions plus a projection, while any other effect gets clip-space
 * positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers.Formats;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using Xunit;
using Renderer = BraveTo.SunBurn.Framework.Graphics.Sprites.SpriteImmediateRenderer<BraveTo.SunBurn.Framework.Graphics.Buffers.Formats.VertexPositionColorTexture>;
using Buffer = BraveTo.SunBurn.Framework.Graphics.Sprites.SpriteBuffer<BraveTo.SunBurn.Framework.Graphics.Buffers.Formats.VertexPositionColorTexture>;

namespace Framework.Tests
{
    public class SpriteTests
    {
        /// <summary>
        /// An effect that also implements ISpriteEffect; the settable Projection lets the renderer
        /// hand over its matrix and lets tests read back what was set.
        /// </summary>
        private class SpriteFx : Effect, ISpriteEffect
        {
            public SpriteFx( EffectProgram program ) : base( program ) { }
            public Matrix Projection { get; set; }
        }

        // An SGFXO program with the one technique sprites use.
        private static EffectProgram MakeProgram( GraphicsDevice device )
        {
            // The definition holds a single technique named "Sprite" and nothing else. It is
            // serialized into memory and registered under the XNA device's byte-code name, so this
            // driver picks that entry.
            IntermediateEffect.Effect definition = new IntermediateEffect.Effect();
            definition.Techniques[ "Sprite" ] = new IntermediateEffect.Technique { Name = "Sprite" };
            MemoryStream stream = new MemoryStream();
            definition.Write( new BinaryWriter( stream ) );
            return device.CreateEffectProgram( new EffectProgram.MultiPlatformByteCode( "Sprite",
                new Dictionary<string, byte[]> { { XNAGraphicsDevice.ByteCodeName, stream.ToArray() } } ) );
        }

        private static XNAGraphicsDevice Start( XNAPlatform platform )
        {
            // The window handle is a bare object. The 200x100 back buffer fixes the clip-space
            // numbers checked later; for example, pixel (100,50) is the screen centre.
            platform.SetTargetWindow( new object(), new PresentationParameters { BackBufferWidth = 200, BackBufferHeight = 100 } );
            // The cast gives access to the DrawCalls and PrimitivesDrawn counters the tests check.
            return (XNAGraphicsDevice)platform.GraphicsDevice;
        }

        // The renderer's compiled vertex stream (it keeps its buffer to itself).
        private static VertexPositionColorTexture[] VerticesOf( Renderer renderer )
        {
            // Looks the field up by name; if no such field exists, GetField returns null and the
            // call throws NullReferenceException.
            return ( (Buffer)typeof( Renderer ).GetField( "_SpriteBuffer", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( renderer ) ).Vertices;
        }

        [Fact]
        public void ImmediateRendererDrawsEachFormInOneBatch()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                XNAGraphicsDevice device = Start( platform );
                SpriteFx fx = new SpriteFx( MakeProgram( device ) );
                Texture2D texture = device.CreateTexture2D( 32, 16, false, false, SurfaceFormat.Color, false );
                Rectangle glyph = new Rectangle( 0, 0, 8, 8 );
                Font font = new Font( texture, new List<char> { 'a' }, new List<Rectangle> { glyph }, new List<Rectangle> { glyph }, 8, 0,
                                      new List<Vector3> { new Vector3( 0, 8, 0 ) }, null );
                // All five Draw and DrawText calls share fx, so one batch of six sprites is
                // expected, two of them glyphs for "aa": 12 triangles in one draw call.
                Renderer renderer = new Renderer();

                renderer.Begin( SpriteSortMode.Deferred );
                renderer.Draw( fx, new Vector2( 10, 20 ), new Vector2( 4, 2 ), Color.White, false );
                renderer.Draw( fx, texture, Vector2.Zero, Color.White, true );
                renderer.Draw( fx, new Vector2( 50, 50 ), new Vector2( 10, 4 ), (float)Math.PI / 2, Vector2.Zero, Color.White, 0.25f,
                               new Vector2( 0.5f, 0 ), new Vector2( 0.5f, 1 ), false );
                renderer.Draw( fx, texture, new Vector2( 100, 0 ), new Vector2( 2, 2 ), 0, Vector2.Zero, Color.White, 0,
                               new Rectangle( 8, 4, 8, 4 ), false, true, true );
                renderer.DrawText( font, fx, "aa", new Vector2( 0, 90 ), Color.White, Vector2.One, 0 );
                renderer.End();

                Assert.Equal( 1, device.DrawCalls );
                Assert.Equal( 12, device.PrimitivesDrawn );
                // End must leave these states on the device: alpha blending, no depth test, no
                // culling, and linear clamped sampling in slot 0.
                Assert.Same( BlendState.AlphaBlend, device.BlendState );
                Assert.Same( DepthStencilState.None, device.DepthStencilState );
                Assert.Same( RasterizerState.CullNone, device.RasterizerState );
                Assert.Same( SamplerState.LinearClamp, device.SamplerStates[ 0 ] );

                // Sprite k occupies vertices 4k to 4k+3, with corner 0 at the top left and corner
                // 3 at the bottom right.
                VertexPositionColorTexture[] v = VerticesOf( renderer );
                // plain: far corner at position + size
                Assert.Equal( new Vector3( 14, 22, 0 ), v[ 3 ].Position );
                // textured, centred on the position: texture-sized
                Assert.Equal( new Vector3( -16, -8, 0 ), v[ 4 ].Position );
                Assert.Equal( new Vector3( 16, 8, 0 ), v[ 7 ].Position );
                Assert.Equal( new Vector2( 1, 1 ), v[ 7 ].TextureCoordinate );
                // rotated a quarter turn: corner (1,0) of 10x4 lands 10 below, at its layer depth, with its own UVs
                Assert.Equal( 50, v[ 9 ].Position.X, 3 );
                Assert.Equal( 60, v[ 9 ].Position.Y, 3 );
                Assert.Equal( 0.25f, v[ 9 ].Position.Z );
                Assert.Equal( new Vector2( 1, 0 ), v[ 9 ].TextureCoordinate );
                // 8x4 source rectangle at (8,4) doubled, flipped both ways
                Assert.Equal( new Vector3( 116, 8, 0 ), v[ 15 ].Position );
                Assert.Equal( new Vector2( 0.5f, 0.5f ), v[ 12 ].TextureCoordinate );
                Assert.Equal( new Vector2( 0.25f, 0.25f ), v[ 15 ].TextureCoordinate );
                // text: second glyph one advance to the right
                Assert.Equal( new Vector3( 8, 90, 0 ), v[ 20 ].Position );
            }
        }

        /// <summary>
        /// Three sprites use effects a, b, a at depths 0.2, 0.9, 0.5. Deferred keeps that order,
        /// giving three batches; the third sprite's first index is 0 because it opens a batch.
        /// DepthAndEffect sorts by depth descending, giving b and then two a sprites in two
        /// batches; the last sprite is second in its batch, so its first index is 4. Effect sorting
        /// groups by effect and has no depth row to check.
        /// </summary>
        [Theory]
        [InlineData( SpriteSortMode.Deferred, new[] { 0.2f, 0.9f, 0.5f }, 3, 0 )]
        [InlineData( SpriteSortMode.DepthAndEffect, new[] { 0.9f, 0.5f, 0.2f }, 2, 4 )]
        [InlineData( SpriteSortMode.Effect, null, 2, -1 )]
        public void BufferSortsThenBatchesByEffect( SpriteSortMode mode, float[] depths, int batches, int lastSpriteFirstIndex )
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                XNAGraphicsDevice device = Start( platform );
                EffectProgram program = MakeProgram( device );
                SpriteFx a = new SpriteFx( program );
                SpriteFx b = new SpriteFx( program );
                SpritePooledCollection sprites = new SpritePooledCollection();
                foreach ( var item in new[] { Tuple.Create( a, 0.2f ), Tuple.Create( b, 0.9f ), Tuple.Create( a, 0.5f ) } )
                {
                    Sprite sprite = sprites.AddNew();
                    sprite.Set( item.Item1, Vector2.Zero, Vector2.One, Vector2.Zero, Color.White, false );
                    sprite.LayerDepth = item.Item2;
                }
                Buffer buffer = new Buffer();

                buffer.SetData( sprites, mode );
                buffer.Draw( SamplerState.LinearClamp );

                Assert.Equal( batches, buffer.Batches.Count );
                // Adjacent batches must never share an effect.
                for ( int i = 1; i < batches; i++ )
                    Assert.NotSame( buffer.Batches[ i - 1 ].Effect, buffer.Batches[ i ].Effect );
                if ( mode == SpriteSortMode.Effect )
                    Assert.True( buffer.Batches[ 0 ].Effect.GetHashCode() < buffer.Batches[ 1 ].Effect.GetHashCode() );
                else
                {
                    // Vertices 0, 4 and 8 are the first corners of the three sprites, so their Z
                    // values give the sorted depth order.
                    Assert.Equal( depths, new[] { buffer.Vertices[ 0 ].Position.Z, buffer.Vertices[ 4 ].Position.Z, buffer.Vertices[ 8 ].Position.Z } );
                    // indices count from each batch's first vertex
                    Assert.Equal( lastSpriteFirstIndex, buffer.Indices[ 12 ] );
                }
                // One draw call per batch, while the triangle total stays 6, two per sprite,
                // whatever the batching.
                Assert.Equal( batches, device.DrawCalls );
                Assert.Equal( 6, device.PrimitivesDrawn );
            }
        }

        [Fact]
        public void CustomEffectVerticesArePreProjectedLikeSpriteEffectProjection()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                XNAGraphicsDevice device = Start( platform );
                EffectProgram program = MakeProgram( device );
                Effect custom = new Effect( program );
                SpriteFx fx = new SpriteFx( program );
                Renderer renderer = new Renderer();

                renderer.Begin( SpriteSortMode.Deferred );
                // Both sprites cover pixels (100,50) to (200,100). One is drawn with a plain
                // Effect and one with the sprite effect, so they fall into separate batches and
                // give two draw calls.
                renderer.Draw( custom, new Vector2( 100, 50 ), new Vector2( 100, 50 ), Color.White, false );
                renderer.Draw( fx, new Vector2( 100, 50 ), new Vector2( 100, 50 ), Color.White, false );
                renderer.End();

                VertexPositionColorTexture[] v = VerticesOf( renderer );
                // the custom effect gets clip space: the screen centre and the bottom right corner
                Assert.Equal( new Vector3( 0, 0, 0 ), v[ 0 ].Position );
                Assert.Equal( new Vector3( 1, -1, 0 ), v[ 3 ].Position );
                // the sprite effect gets pixels and a projection that takes them to the same place
                Matrix p = fx.Projection;
                foreach ( int i in new[] { 4, 7 } )
                {
                    Vector3 pixel = v[ i ].Position;
                    // Applies the row-vector transform to the pixel corner, x*M11 + y*M21 + M41
                    // and likewise for Y; the result must match the plain effect's clip-space
                    // corner to 4 places.
                    Assert.Equal( v[ i - 4 ].Position.X, pixel.X * p.M11 + pixel.Y * p.M21 + p.M41, 4 );
                    Assert.Equal( v[ i - 4 ].Position.Y, pixel.X * p.M12 + pixel.Y * p.M22 + p.M42, 4 );
                }
                Assert.Equal( 2, device.DrawCalls );
            }
        }

        [Fact]
        public void CustomProjectionGoesToSpriteEffectsAndIsRefusedByOthers()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                XNAGraphicsDevice device = Start( platform );
                EffectProgram program = MakeProgram( device );
                SpriteFx fx = new SpriteFx( program );
                Renderer renderer = new Renderer();
                Matrix projection = Matrix.CreateScale( 3, 4, 5 );

                renderer.Begin( SpriteSortMode.Deferred );
                renderer.Draw( fx, Vector2.Zero, Vector2.One, Color.White, false );
                // End with an explicit matrix hands that matrix, unchanged, to the ISpriteEffect.
                renderer.End( projection );
                Assert.Equal( projection, fx.Projection );
                Assert.Equal( 1, device.DrawCalls );

                renderer.Begin( SpriteSortMode.Deferred );
                renderer.Draw( new Effect( program ), Vector2.Zero, Vector2.One, Color.White, false );
                // With a plain Effect in the batch, End(projection) throws exactly
                // System.Exception and draws nothing, so the draw count stays at 1.
                Assert.Throws<Exception>( () => renderer.End( projection ) );
                Assert.Equal( 1, device.DrawCalls );
            }
        }
    }
}

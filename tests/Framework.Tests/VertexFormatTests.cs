/*
 * Checks the vertex formats on a live XNA platform. Each format's declaration must be the instance
 * held by VertexDeclarationCache, match the struct's unmanaged size and list its elements in
 * order. The formats that take sprites must turn a sprite corner into position, colour and texture
 * coordinate, either as pixels or scaled and offset per axis.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Graphics.Buffers.Formats;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Primitives;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Job 8: the four vertex formats, their declarations and their sprite conversion.
    /// </summary>
    public class VertexFormatTests
    {
        /// <summary>
        /// The sprite covers (10,20) to (14,28), samples UVs from 0.25 to 0.75 and sits at depth
        /// 0.25; the effect is null because only vertex filling is tested.
        /// </summary>
        private static Sprite MakeSprite()
        {
            Sprite sprite = new Sprite( null, new Vector2( 10, 20 ), new Vector2( 4, 8 ), Vector2.Zero, new Color( 10, 20, 30 ), false );
            sprite.UVPosition = new Vector2( 0.25f, 0.25f );
            sprite.UVSize = new Vector2( 0.5f, 0.5f );
            sprite.LayerDepth = 0.25f;
            return sprite;
        }

        [Fact]
        public void SpriteCorner_BecomesVertexOfCachedDeclaration_WithAndWithoutProjection()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                VertexDeclaration declaration = VertexDeclarationCache<VertexPositionColorTexture>.VertexDeclaration;
                Assert.Same( new VertexPositionColorTexture().VertexDeclaration, declaration );

                Sprite sprite = MakeSprite();
                // CornerD is the far corner: position plus size gives (14,28), UV origin plus UV
                // size gives (0.75,0.75), and the layer depth becomes Z.
                Vector2 corner = Sprite.CornerD;
                VertexPositionColorTexture vertex = new VertexPositionColorTexture();
                vertex.SetData( sprite, ref corner );
                Assert.Equal( new[] { 14f, 28f, 0.25f }, new[] { vertex.Position.X, vertex.Position.Y, vertex.Position.Z } );
                Assert.Equal( new[] { 0.75f, 0.75f }, new[] { vertex.TextureCoordinate.X, vertex.TextureCoordinate.Y } );
                Assert.Equal( new Color( 10, 20, 30 ).PackedValue, vertex.Color.PackedValue );

                Vector2 scale = new Vector2( 0.5f, -0.25f );
                Vector2 offset = new Vector2( -1, 1 );
                // Each axis is multiplied by scale and then has offset added: 14*0.5-1 = 6 and
                // 28*-0.25+1 = -6. Z and the UVs stay unchanged.
                vertex.SetData( sprite, ref corner, ref scale, ref offset );
                Assert.Equal( new[] { 6f, -6f, 0.25f }, new[] { vertex.Position.X, vertex.Position.Y, vertex.Position.Z } );
                Assert.Equal( new[] { 0.75f, 0.75f }, new[] { vertex.TextureCoordinate.X, vertex.TextureCoordinate.Y } );
            }
        }

        [Theory]
        [InlineData( typeof( VertexPositionColor ), 16, "Position Vector3 0,Color Color 12" )]
        [InlineData( typeof( VertexPositionColorTexture ), 24, "Position Vector3 0,Color Color 12,TextureCoordinate Vector2 16" )]
        [InlineData( typeof( VertexPositionNormalTexture ), 32, "Position Vector3 0,Normal Vector3 12,TextureCoordinate Vector2 24" )]
        [InlineData( typeof( VertexPositionTexture ), 20, "Position Vector3 0,TextureCoordinate Vector2 12" )]
        public void Declaration_MatchesTheStructLayout_AndIsTheCachedOne( Type format, int stride, string elements )
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                // Activator gives a default boxed struct, which is enough to read its declaration
                // through IVertexFormat.
                VertexDeclaration declaration = ( ( IVertexFormat )Activator.CreateInstance( format ) ).VertexDeclaration;
                // Reads the static VertexDeclaration field of the cache closed over this format.
                object cached = typeof( VertexDeclarationCache<> ).MakeGenericType( format ).GetField( "VertexDeclaration" ).GetValue( null );

                Assert.Same( declaration, cached );
                Assert.Equal( stride, declaration.VertexStride );
                // The stride equals the unmanaged size, so the struct has no padding; for example,
                // a 12-byte Vector3 plus a 4-byte Color make 16.
                Assert.Equal( Marshal.SizeOf( format ), declaration.VertexStride );
                // Each element is written as usage, format and byte offset, joined by commas in
                // declaration order.
                Assert.Equal( elements, string.Join( ",", declaration.VertexElements.Select(
                    e => e.VertexElementUsage + " " + e.VertexElementFormat + " " + e.Offset ) ) );
            }
        }

        [Theory]
        [InlineData( false, false )]
        [InlineData( false, true )]
        [InlineData( true, false )]
        [InlineData( true, true )]
        public void OtherConvertibleFormats_TakeTheSpriteCorner( bool withNormal, bool projected )
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                Sprite sprite = MakeSprite();
                // CornerB is the corner at full width and zero height: (14,20) in pixels with UV
                // (0.75,0.25). Projected, it becomes 14*0.5-1 = 6 and 20*-0.25+1 = -4.
                Vector2 corner = Sprite.CornerB;
                Vector2 scale = new Vector2( 0.5f, -0.25f );
                Vector2 offset = new Vector2( -1, 1 );
                Vector3 position;
                Vector2 uv;
                if ( withNormal )
                {
                    // The vertex starts with a normal of (1,1,1) to show that both SetData forms
                    // overwrite it with (0,0,-1).
                    VertexPositionNormalTexture vertex = new VertexPositionNormalTexture( Vector3.One, Vector3.One, Vector2.Zero );
                    if ( projected )
                        vertex.SetData( sprite, ref corner, ref scale, ref offset );
                    else
                        vertex.SetData( sprite, ref corner );
                    Assert.Equal( new[] { 0f, 0f, -1f }, new[] { vertex.Normal.X, vertex.Normal.Y, vertex.Normal.Z } );
                    position = vertex.Position;
                    uv = vertex.TextureCoordinate;
                }
                else
                {
                    VertexPositionTexture vertex = new VertexPositionTexture();
                    if ( projected )
                        vertex.SetData( sprite, ref corner, ref scale, ref offset );
                    else
                        vertex.SetData( sprite, ref corner );
                    position = vertex.Position;
                    uv = vertex.TextureCoordinate;
                }

                float[] expected = projected ? new[] { 6f, -4f, 0.25f } : new[] { 14f, 20f, 0.25f };
                Assert.Equal( expected, new[] { position.X, position.Y, position.Z } );
                Assert.Equal( new[] { 0.75f, 0.25f }, new[] { uv.X, uv.Y } );
            }
        }
    }
}

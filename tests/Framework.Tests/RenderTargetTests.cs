/*
 * Exercises render targets on a live XNA platform. Each test builds targets and textures on the
 * platform's graphics device, binds and clears them, then reads texels back as packed 32-bit
 * values through the Read helpers and compares them with arrays built by Filled. Besides binding
 * and read-back, the tests pin down several rules: how the binding table fills and empties its
 * slots, the mip-level and format rules of CopyTo, and which resources refuse SetData or accept it
 * a first or second time. Each platform is disposed at the end of its test by its using block.
 */
using System;
using System.Linq;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Graphics.Buffers.Formats;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Job 6: render targets set, cleared and read back; copies; which resources accept data.
    /// </summary>
    public class RenderTargetTests
    {
        /// <summary>
        /// Opaque red, shared by several tests; Filled turns it into the packed value that a
        /// cleared Color surface reads back as.
        /// </summary>
        private static readonly Vector4 Red = new Vector4( 1, 0, 0, 1 );

        /// <summary>
        /// Copies the first count texels of one mip level into a new array, so Assert.Equal can
        /// compare texel by texel; for a 4x2 level, a count of 8 covers the whole level.
        /// </summary>
        private static uint[] Read( Texture2D texture, int level, int count )
        {
            uint[] data = new uint[count];
            texture.GetData( level, data, 0, count );
            return data;
        }

        /// <summary>
        /// Reads one whole face, so the array holds Size*Size texels, 4 for the 2-wide cubes here.
        /// The face-reading overload lives on the driver type, so the cast throws
        /// InvalidCastException for a cube of any other class.
        /// </summary>
        private static uint[] Read( RenderTargetCube cube, CubeMapFace face )
        {
            uint[] data = new uint[cube.Size * cube.Size];
            ( ( XNARenderTargetCube )cube ).GetData( face, 0, data );
            return data;
        }

        /// <summary>
        /// Builds the expected read-back: count copies of the colour's packed value. For example,
        /// Filled(4, green) gives four equal uints, matching a 2x2 face cleared to green.
        /// </summary>
        private static uint[] Filled( int count, Vector4 color )
        {
            return Enumerable.Repeat( new Color( color ).PackedValue, count ).ToArray();
        }

        [Fact]
        public void Targets_SetOneCubeFaceAndSeveral_AreFilledReadBackAndCopied()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                GraphicsDevice device = platform.GraphicsDevice;
                Vector4 green = new Vector4( 0, 1, 0, 1 ), blue = new Vector4( 0, 0, 1, 1 );
                // Two 4x2 targets and one 2-wide cube, all without depth, so ClearOptions.Target
                // is the only part any clear touches.
                RenderTarget2D first = device.CreateRenderTarget2D( 4, 2, false, SurfaceFormat.Color, DepthFormat.None, 0 );
                RenderTarget2D second = device.CreateRenderTarget2D( 4, 2, false, SurfaceFormat.Color, DepthFormat.None, 0 );
                RenderTargetCube cube = device.CreateRenderTargetCube( 2, false, SurfaceFormat.Color, DepthFormat.None );

                device.SetRenderTarget( first );
                // Binding a single target sizes the viewport to it, giving a width of 4 here.
                Assert.Equal( 4, device.Viewport.Width );
                device.Clear( ClearOptions.Target, Red, 1, 0 );
                // Binding one cube face makes the next clear reach only that face, here -Y.
                device.SetRenderTarget( cube, CubeMapFace.NegativeY );
                device.Clear( ClearOptions.Target, green, 1, 0 );
                // The array mixes a plain target with a binding; the target converts implicitly
                // into slot 0 and the cube face takes slot 1. One clear then fills every bound
                // target, so second and face +Z both turn blue.
                device.SetRenderTargets( new[] { second, new RenderTargetBinding( cube, CubeMapFace.PositiveZ ) } );
                device.Clear( ClearOptions.Target, blue, 1, 0 );

                // The array is sized to the device's maximum; slot 2 must come back null because
                // only two targets were bound.
                RenderTargetBinding[] bindings = new RenderTargetBinding[GraphicsDevice.MaximumActiveRenderTargets];
                device.GetRenderTargets( bindings );
                Assert.Same( second, bindings[0].RenderTarget );
                Assert.Same( cube, bindings[1].RenderTarget );
                Assert.Equal( CubeMapFace.PositiveZ, bindings[1].CubeMapFace );
                Assert.Null( bindings[2].RenderTarget );
                // Unbinds everything before reading back, so no target is still bound while its
                // texels are read.
                device.SetRenderTarget( null );

                Assert.Equal( Filled( 8, Red ), Read( first, 0, 8 ) );
                Assert.Equal( Filled( 8, blue ), Read( second, 0, 8 ) );
                Assert.Equal( Filled( 4, green ), Read( cube, CubeMapFace.NegativeY ) );
                Assert.Equal( Filled( 4, blue ), Read( cube, CubeMapFace.PositiveZ ) );
                // Face +X was never cleared, so it must read back as four zero texels.
                Assert.Equal( new uint[4], Read( cube, CubeMapFace.PositiveX ) );

                // Same size and format and no mips, so CopyTo moves level 0 one to one.
                Texture2D copy = device.CreateTexture2D( 4, 2, false, false, SurfaceFormat.Color, false );
                first.CopyTo( copy );
                Assert.Equal( Filled( 8, Red ), Read( copy, 0, 8 ) );
            }
        }

        [Theory]
        [InlineData( 0 )]
        [InlineData( 1 )]
        [InlineData( 2 )]
        public void SettingFewerTargets_EmptiesTheOtherSlots( int how )
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                GraphicsDevice device = platform.GraphicsDevice;
                RenderTarget2D a = device.CreateRenderTarget2D( 2, 2, false, SurfaceFormat.Color, DepthFormat.None, 0 );
                RenderTarget2D b = device.CreateRenderTarget2D( 2, 2, false, SurfaceFormat.Color, DepthFormat.None, 0 );
                RenderTargetCube cube = device.CreateRenderTargetCube( 2, false, SurfaceFormat.Color, DepthFormat.None );
                // Fills three slots first, binding a twice, so each case below must empty slots 1
                // and 2 rather than leave them as they were. The value of how picks the
                // replacement: 0 binds a one-entry array, 1 a single 2D target, and 2 a single
                // cube face.
                device.SetRenderTargets( new RenderTargetBinding[] { a, b, a } );

                if ( how == 0 )
                    device.SetRenderTargets( new RenderTargetBinding[] { b } );
                else if ( how == 1 )
                    device.SetRenderTarget( b );
                else
                    device.SetRenderTarget( cube, CubeMapFace.NegativeZ );

                // One longer than the maximum, so the check below also covers a slot the device
                // can never fill; every slot after 0 must be null.
                RenderTargetBinding[] bindings = new RenderTargetBinding[GraphicsDevice.MaximumActiveRenderTargets + 1];
                device.GetRenderTargets( bindings );
                Assert.Same( how == 2 ? ( Texture )cube : b, bindings[0].RenderTarget );
                // A 2D target's binding reports CubeMapFace.PositiveX; only the cube case sets a
                // face of its own.
                Assert.Equal( how == 2 ? CubeMapFace.NegativeZ : CubeMapFace.PositiveX, bindings[0].CubeMapFace );
                Assert.All( bindings.Skip( 1 ), binding => Assert.Null( binding.RenderTarget ) );
                // An array shorter than the maximum is refused with an exception.
                Assert.ThrowsAny<Exception>( () => device.GetRenderTargets( new RenderTargetBinding[GraphicsDevice.MaximumActiveRenderTargets - 1] ) );
            }
        }

        /// <summary>
        /// Each row gives the source mip flag, the destination size, the destination mip flag, the
        /// destination format and part of the expected message, with null meaning success. The
        /// source is always 4x4 Color, so its levels are 4, 2 and 1 with mips, and a single level
        /// without.
        /// </summary>
        [Theory]
        [InlineData( false, 4, true, SurfaceFormat.Color, "must be mip-mapped" )]
        [InlineData( true, 8, true, SurfaceFormat.Color, "same size or smaller" )]
        [InlineData( false, 4, false, SurfaceFormat.Single, "same format" )]
        [InlineData( true, 4, true, SurfaceFormat.Color, null )]
        [InlineData( true, 2, true, SurfaceFormat.Color, null )]
        [InlineData( true, 1, false, SurfaceFormat.Color, null )]
        public void CopyTo_FollowsLevelAndFormatRules( bool sourceMipMap, int destinationSize, bool destinationMipMap, SurfaceFormat format, string error )
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                GraphicsDevice device = platform.GraphicsDevice;
                RenderTarget2D source = device.CreateRenderTarget2D( 4, 4, sourceMipMap, SurfaceFormat.Color, DepthFormat.None, 0 );
                Texture2D destination = device.CreateTexture2D( destinationSize, destinationSize, destinationMipMap, false, format, false );
                // Clears the source's top level to red and unbinds it before any copy.
                device.SetRenderTarget( source );
                device.Clear( ClearOptions.Target, Red, 1, 0 );
                device.SetRenderTarget( null );

                if ( error != null )
                {
                    // The message must contain the row's text; the test stops there, since nothing
                    // was copied.
                    Assert.Contains( error, Assert.ThrowsAny<Exception>( () => source.CopyTo( destination ) ).Message );
                    return;
                }
                source.CopyTo( destination );
                int count = destinationSize * destinationSize;
                // Counts the levels the source has beyond the destination: 3-2 = 1 for a 2x2
                // mipped destination and 3-1 = 2 for a 1x1 one. Destination level 0 is therefore
                // compared with source level 1 or 2, whichever matches it in size.
                int skipped = source.LevelCount - destination.LevelCount;
                Assert.Equal( Read( source, skipped, count ), Read( destination, 0, count ) );
                // Only a same-size copy checks the colour directly; the smaller destinations just
                // have to equal the source's own smaller level.
                if ( skipped == 0 )
                    Assert.Equal( Filled( count, Red ), Read( destination, 0, count ) );
            }
        }

        [Theory]
        [InlineData( 0 )]
        [InlineData( 1 )]
        [InlineData( 2 )]
        [InlineData( 3 )]
        public void RenderTargets_RefuseData( int call )
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                GraphicsDevice device = platform.GraphicsDevice;
                RenderTarget2D target = device.CreateRenderTarget2D( 2, 2, false, SurfaceFormat.Color, DepthFormat.None, 0 );
                RenderTargetCube cube = device.CreateRenderTargetCube( 2, false, SurfaceFormat.Color, DepthFormat.None );
                uint[] data = new uint[4];
                // Four SetData forms are tried: the whole 2D target, the 2D target level by level,
                // the cube by six face arrays, and the cube by a 6x1 face-by-level array whose
                // entries are all null. Each must fail with the render-target message, the last
                // one even though its entries are null.
                Action[] calls =
                {
                    () => target.SetData( data ),
                    () => target.SetData( new[] { data } ),
                    () => cube.SetData( new[] { data, data, data, data, data, data } ),
                    () => cube.SetData( new uint[6, 1][] )
                };
                Assert.Contains( "Cannot set data on render targets", Assert.ThrowsAny<Exception>( calls[call] ).Message );
            }
        }

        [Theory]
        [InlineData( "Texture2D", false )]
        [InlineData( "Texture2D", true )]
        [InlineData( "TextureCube", false )]
        [InlineData( "TextureCube", true )]
        [InlineData( "Texture3D", false )]
        [InlineData( "Texture3D", true )]
        [InlineData( "VertexBuffer", false )]
        [InlineData( "VertexBuffer", true )]
        [InlineData( "IndexBuffer", false )]
        [InlineData( "IndexBuffer", true )]
        public void StaticResources_AcceptDataOnce_DynamicOnesAgain( string kind, bool dynamic )
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                GraphicsDevice device = platform.GraphicsDevice;
                // Sixteen bytes of data: four Color texels for the 2x2 textures and for each cube
                // face, or exactly one 16-byte VertexPositionColor.
                uint[] data = new uint[4];
                Action setData;
                switch ( kind )
                {
                    case "Texture2D":
                        Texture2D texture = device.CreateTexture2D( 2, 2, false, false, SurfaceFormat.Color, dynamic );
                        setData = () => texture.SetData( data );
                        break;
                    case "TextureCube":
                        TextureCube cube = device.CreateTextureCube( 2, false, false, SurfaceFormat.Color, dynamic );
                        setData = () => cube.SetData( new[] { data, data, data, data, data, data } );
                        break;
                    case "Texture3D":
                        Texture3D volume = device.CreateTexture3D( 2, 2, 1, false, false, SurfaceFormat.Color, dynamic );
                        setData = () => volume.SetData( data );
                        break;
                    case "VertexBuffer":
                        VertexBuffer vertices = device.CreateVertexBuffer<VertexPositionColor>( 1, dynamic );
                        setData = () => vertices.SetData( data );
                        break;
                    default:
                        IndexBuffer indices = device.CreateIndexBuffer( false, 8, dynamic );
                        setData = () => indices.SetData( data );
                        break;
                }

                // The first SetData must succeed for every kind. A dynamic resource then takes a
                // second call, while a static one throws with a message containing "once".
                setData();
                if ( dynamic )
                    setData();
                else
                    Assert.Contains( "once", Assert.ThrowsAny<Exception>( setData ).Message );
            }
        }

        /// <summary>
        /// Rows: a static mipmapped texture refuses per-level data even at level 0; a dynamic
        /// texture without mips has no level 1; a dynamic mipmapped texture takes level 1, whose
        /// 2x2 texels match the four values.
        /// </summary>
        [Theory]
        [InlineData( true, false, 0, "individual mip levels" )]
        [InlineData( false, true, 1, "does not exist" )]
        [InlineData( true, true, 1, null )]
        public void TextureMipLevels_TakeDataOnlyWhereTheRulesAllow( bool mipMap, bool dynamic, int level, string error )
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                Texture2D texture = platform.GraphicsDevice.CreateTexture2D( 4, 4, mipMap, false, SurfaceFormat.Color, dynamic );
                uint[] data = { 1, 2, 3, 4 };
                if ( error != null )
                {
                    Assert.Contains( error, Assert.ThrowsAny<Exception>( () => texture.SetData( level, data, 0, 4 ) ).Message );
                    return;
                }
                texture.SetData( level, data, 0, 4 );
                // Reading the same level back must give the values just set, in order.
                Assert.Equal( data, Read( texture, level, 4 ) );
            }
        }
    }
}

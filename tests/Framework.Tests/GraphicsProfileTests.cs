/*
 * Checks GraphicsProfile limits. A device made with GraphicsProfile.Any reports the Xbox360_Alias
 * profile, accepts a set of common textures, render targets, a blend state and an index buffer,
 * and refuses oversized creations itself. A data-driven test then builds one resource on a
 * DirectX10OrHigher device and checks it against a named profile. It expects NotSupportedException
 * where that profile's limits are exceeded and a normal return otherwise.
 */
using System;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using Xunit;

namespace Framework.Tests
{
    public class GraphicsProfileTests
    {
        [Fact]
        public void ConsoleProfileAcceptsCommonResourcesAndRefusesOversizedOnes()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                GraphicsDevice device = platform.GraphicsDevice;
                GraphicsProfile profile = device.GraphicsProfile;
                // Assert.Same: Any resolves to the very Xbox360_Alias instance.
                Assert.Same( GraphicsProfile.Xbox360_Alias, profile );

                profile.VerifySupport( device.CreateTexture2D( 256, 256, true, false, SurfaceFormat.Color, false ) );
                profile.VerifySupport( device.CreateRenderTarget2D( 128, 64, false, SurfaceFormat.Color, DepthFormat.Depth24, 0 ) );
                profile.VerifySupport( device.CreateTextureCube( 64, true, false, SurfaceFormat.Color, false ) );
                profile.VerifySupport( device.CreateRenderTargetCube( 32, false, SurfaceFormat.Color, DepthFormat.None ) );
                profile.VerifySupport( device.CreateTexture3D( 16, 16, 16, true, false, SurfaceFormat.Color, false ) );
                profile.VerifySupport( BlendState.AlphaBlend );
                profile.VerifySupport( device.CreateIndexBuffer( true, 6, false ) );
                // The full MaximumActiveRenderTargets count passes for this profile, while the
                // DirectX9_1 row below refuses just 2.
                profile.VerifyRenderTargetSupport( GraphicsDevice.MaximumActiveRenderTargets );

                // the device checks what it creates against its profile
                Assert.Throws<NotSupportedException>( () => device.CreateTexture3D( 257, 1, 1, false, false, SurfaceFormat.Color, false ) );
                // This creation combines a mipmapped render target with a multisample count of -1,
                // and the test expects it to throw without telling which of the two causes it.
                Assert.Throws<NotSupportedException>( () => device.CreateRenderTarget2D( 64, 64, true, SurfaceFormat.Color, DepthFormat.None, -1 ) );
            }
        }

        /// <summary>
        /// Parameters are the profile field name, the resource kind, a width, edge length or render
        /// target count, the mipmap flag and the expected outcome. The blend and index buffer rows
        /// ignore the size. For example, DirectX9_1 accepts a 2048-wide texture but not one 2049
        /// wide, and caps cube edges below 513. The DirectX9 profiles refuse 100-wide mipmapped
        /// textures, which DirectX10OrHigher accepts.
        /// </summary>
        [Theory]
        [InlineData( "DirectX9_1", "Texture2D", 2048, false, true )]
        [InlineData( "DirectX9_1", "Texture2D", 2049, false, false )]
        [InlineData( "DirectX9_3_SM3", "Texture2D", 100, true, false )]
        [InlineData( "DirectX10OrHigher", "Texture2D", 100, true, true )]
        [InlineData( "DirectX9_1", "RenderTarget2D", 2049, false, false )]
        [InlineData( "DirectX9_1", "RenderTarget2D", 100, true, false )]
        [InlineData( "DirectX9_1", "TextureCube", 513, false, false )]
        [InlineData( "DirectX9_1", "TextureCube", 100, true, false )]
        [InlineData( "DirectX9_1", "RenderTargetCube", 513, false, false )]
        [InlineData( "DirectX9_3_SM2", "Texture3D", 64, true, true )]
        [InlineData( "DirectX9_3_SM2", "Texture3D", 100, true, false )]
        [InlineData( "DirectX9_1", "BlendWriteChannels", 0, false, false )]
        [InlineData( "DirectX9_3_SM2", "BlendWriteChannels", 0, false, true )]
        [InlineData( "DirectX9_1", "BlendSeparateAlpha", 0, false, false )]
        [InlineData( "DirectX9_3_SM2", "IndexBuffer32", 0, false, true )]
        [InlineData( "DirectX9_1", "IndexBuffer32", 0, false, false )]  // 16-bit indices only
        [InlineData( "DirectX9_1", "RenderTargets", 2, false, false )]
        [InlineData( "Any", "RenderTargets", 1, false, true )]
        public void ProfileLimits( string profileName, string kind, int size, bool mipMap, bool supported )
        {
            // The profile is one of GraphicsProfile's static fields, looked up by name through
            // reflection so that rows can be plain strings.
            GraphicsProfile profile = (GraphicsProfile)typeof( GraphicsProfile ).GetField( profileName ).GetValue( null );
            // The device gets the most permissive profile so that resources beyond the profile
            // under test can still be created, since the device checks each creation against its
            // own profile.
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.DirectX10OrHigher ) )
            {
                GraphicsDevice device = platform.GraphicsDevice;
                // Resources are created right away in the switch, and only the VerifySupport call
                // is deferred into verify. So the expected exception can come only from the
                // profile under test.
                Action verify;
                switch ( kind )
                {
                    case "Texture2D": { var t = device.CreateTexture2D( size, 1, mipMap, false, SurfaceFormat.Color, false ); verify = () => profile.VerifySupport( t ); break; }
                    case "RenderTarget2D": { var t = device.CreateRenderTarget2D( size, 1, mipMap, SurfaceFormat.Color, DepthFormat.None, 0 ); verify = () => profile.VerifySupport( t ); break; }
                    case "TextureCube": { var t = device.CreateTextureCube( size, mipMap, false, SurfaceFormat.Color, false ); verify = () => profile.VerifySupport( t ); break; }
                    case "RenderTargetCube": { var t = device.CreateRenderTargetCube( size, mipMap, SurfaceFormat.Color, DepthFormat.None ); verify = () => profile.VerifySupport( t ); break; }
                    case "Texture3D": { var t = device.CreateTexture3D( size, 1, 1, mipMap, false, SurfaceFormat.Color, false ); verify = () => profile.VerifySupport( t ); break; }
                    case "IndexBuffer32": { var t = device.CreateIndexBuffer( true, 3, false ); verify = () => profile.VerifySupport( t ); break; }
                    case "RenderTargets": verify = () => profile.VerifyRenderTargetSupport( size ); break;
                    default:
                    {
                        // Blend rows change a single property on a newly created blend state.
                        // BlendWriteChannels limits writes to red; any other kind, here
                        // BlendSeparateAlpha, sets alpha's destination blend to One.
                        BlendState blend = device.CreateBlendState();
                        if ( kind == "BlendWriteChannels" )
                            blend.ColorWriteChannels = ColorWriteChannels.Red;
                        else
                            blend.AlphaDestinationBlend = Blend.One;
                        verify = () => profile.VerifySupport( blend );
                        break;
                    }
                }

                // Rows marked supported call verify directly, so any exception fails the test.
                if ( supported )
                    verify();
                else
                    Assert.Throws<NotSupportedException>( verify );
            }
        }
    }
}

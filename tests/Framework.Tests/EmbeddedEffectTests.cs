/*
 * Drives DefaultEffect and SpriteEffect against the built-in effect program and reads back what
 * Apply wrote into the XNA parameters and the current technique. One test checks how
 * DefaultEffect's flags choose the technique name. Another checks how its properties are combined
 * into shader parameters, with a worked fog vector. The last checks that a texture hands out one
 * SpriteEffect bound to itself.
 */
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// DefaultEffect and SpriteEffect on Shaders/DefaultEffect from the shipped BraveTo.SunBurn.Platform.xdb.
    /// </summary>
    public class EmbeddedEffectTests
    {
        /// <summary>
        /// Reads the raw value stored in the XNA parameter, so tests see what Apply actually wrote
        /// rather than the effect's own property.
        /// </summary>
        static object Value( Effect effect, string parameter )
        {
            return ( (XNAEffectParameter)effect.Parameters[parameter] ).Value;
        }

        /// <summary>
        /// The technique is read from the program, so it reflects the choice made by the last
        /// Apply.
        /// </summary>
        static string Technique( Effect effect )
        {
            return ( (XNAEffectProgram)effect.Program ).CurrentTechnique.Name;
        }

        static Texture2D NewTexture( XNAPlatform platform )
        {
            return platform.GraphicsDevice.CreateTexture2D( 4, 4, false, false, SurfaceFormat.Color, false );
        }

        /// <summary>
        /// The technique name is built from NoTexture, SingleTexture (Texture only) or DualTexture
        /// (Texture plus LightingTexture), then Lighting or NoLighting, then Fog or NoFog.
        /// AlphaClip is appended only when a texture is set; the second row enables alpha clip
        /// without a texture and gets no suffix.
        /// </summary>
        [Theory]
        [InlineData( false, false, false, false, false, "NoTexture_NoLighting_NoFog" )]
        [InlineData( false, false, true, true, true, "NoTexture_Lighting_Fog" )]
        [InlineData( false, false, false, true, false, "NoTexture_NoLighting_Fog" )]
        [InlineData( true, false, true, false, true, "SingleTexture_Lighting_NoFog_AlphaClip" )]
        [InlineData( true, false, false, true, false, "SingleTexture_NoLighting_Fog" )]
        [InlineData( true, true, true, true, true, "DualTexture_Lighting_Fog_AlphaClip" )]
        [InlineData( true, true, false, false, true, "DualTexture_Lighting_NoFog" )]
        [InlineData( true, true, true, false, false, "DualTexture_NoLighting_NoFog_AlphaClip" )]
        public void DefaultEffectChoosesTheTechniqueOfItsFlags( bool texture, bool lightMap, bool alphaClip, bool fog, bool light, string technique )
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                DefaultEffect effect = new DefaultEffect();
                if ( texture )
                    effect.Texture = NewTexture( platform );
                if ( lightMap )
                    effect.LightingTexture = NewTexture( platform );
                effect.AlphaClipEnabled = alphaClip;
                effect.FogEnabled = fog;
                effect.DirectionalLightEnabled = light;
                effect.Apply();

                Assert.Equal( technique, Technique( effect ) );
                // When no texture is assigned both sides are null, so these checks also cover the
                // unset case.
                Assert.Same( effect.Texture, Value( effect, "Texture1Texture" ) );
                Assert.Same( effect.LightingTexture, Value( effect, "Texture2Texture" ) );
            }
        }

        [Fact]
        public void DefaultEffectSetsItsParametersOnApply()
        {
            // The platform is held only for the scope of the test and disposed at its end; nothing
            // here refers to it directly.
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                DefaultEffect effect = new DefaultEffect();
                Matrix world = Matrix.CreateScale( 2, 4, 0.5f ) * Matrix.CreateTranslation( new Vector3( 1, 2, 3 ) );
                Matrix view = Matrix.CreateTranslation( new Vector3( 0, 0, -10 ) );
                Matrix projection = Matrix.CreateScale( 2, 2, 1 );
                effect.World = world;
                effect.View = view;
                effect.Projection = projection;
                effect.DiffuseColor = new Vector3( 0.5f, 0.25f, 1 );
                effect.Alpha = 0.75f;
                effect.AmbientLightColor = new Vector3( 0.25f, 0.5f, 0 );
                effect.EmissiveColor = new Vector3( 0.5f, 0.25f, 1 );
                effect.DirectionalLightDirection = new Vector3( 1, 1, 1 );
                effect.DirectionalLightColor = new Vector3( 1, 1, 0 );
                effect.FogStart = 10;
                effect.FogEnd = 20;
                effect.FogColor = new Vector3( 0, 0, 1 );
                effect.AlphaClipReference = 0.5f;
                effect.Apply();

                Assert.Equal( world * view * projection, Value( effect, "WorldViewProjection" ) );
                Assert.Equal( new Vector4( 0.5f, 0.25f, 1, 0.75f ), Value( effect, "MaterialColor" ) );
                // The expected ambient is the ambient plus the emissive colour: (0.25, 0.5, 0) +
                // (0.5, 0.25, 1) = (0.75, 0.75, 1).
                Assert.Equal( new Vector3( 0.75f, 0.75f, 1 ), Value( effect, "AmbientLightColor" ) );
                // The world scale (2, 4, 0.5) divides the light direction (1, 1, 1) per axis,
                // giving (0.5, 0.25, 2) without normalizing, and the translation plays no part.
                // The values are rounded to 5 places to absorb float error.
                Vector3 direction = (Vector3)Value( effect, "DirectionalLightDirection_ObjectSpace" );
                Assert.Equal( new[] { 0.5, 0.25, 2 }, new[] { System.Math.Round( direction.X, 5 ), System.Math.Round( direction.Y, 5 ), System.Math.Round( direction.Z, 5 ) } );
                Assert.Equal( new Vector3( 1, 1, 0 ), Value( effect, "DirectionalLightColor" ) );
                Assert.Equal( new Vector3( 0, 0, 1 ), Value( effect, "FogColor" ) );
                Assert.Equal( 0.5f, Value( effect, "AlphaClipReference" ) );

                // fog vector: world-view's third column and the fog start, over (start - end)
                Matrix worldView = world * view;
                // Here m = 1 / (10 - 20) = -0.1. worldView has M13 = M23 = 0 and M33 = 0.5, and
                // M43 = 3 - 10 = -7. So the expected vector is (0, 0, -0.05, (-7 + 10) * -0.1 =
                // -0.3).
                float m = 1f / ( 10f - 20f );
                Assert.Equal( new Vector4( worldView.M13 * m, worldView.M23 * m, worldView.M33 * m, ( worldView.M43 + 10 ) * m ), Value( effect, "FogMatrix" ) );
            }
        }

        /// <summary>
        /// GetEffect caches one SpriteEffect per texture, with that texture as its Texture; a
        /// second texture gets a separate instance.
        /// </summary>
        [Fact]
        public void SpriteEffectDrawsWithTheSpriteTechniqueItsProjectionAndTexture()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                Texture2D texture = NewTexture( platform );
                SpriteEffect effect = texture.GetEffect<SpriteEffect>();
                Assert.Same( effect, texture.GetEffect<SpriteEffect>() );
                Assert.Same( texture, effect.Texture );
                Assert.NotSame( effect, NewTexture( platform ).GetEffect<SpriteEffect>() );

                // The scale maps a 640 by 480 pixel range onto clip space with y flipped. The
                // expected WorldViewProjection is this projection alone.
                Matrix projection = Matrix.CreateScale( 2f / 640, -2f / 480, 1 );
                effect.Projection = projection;
                effect.Apply();

                Assert.Equal( "Sprite", Technique( effect ) );
                Assert.Equal( projection, Value( effect, "WorldViewProjection" ) );
                Assert.Same( texture, Value( effect, "Texture1Texture" ) );
            }
        }
    }
}

/*
 * Tests the SGFXO intermediate effect format and the effects built on programs made from it.
 * MakeDefinition builds one effect with two shaders, a constant buffer, two techniques and a
 * sampler. ToBytes and Read turn that definition into bytes and back. CreateProgram wraps the
 * bytes as per-platform byte code for a device. The tests then check that the bytes round-trip
 * exactly and that bad headers are refused. They also check how a sampler name resolves to a
 * texture slot, and that effects and clones sharing one program keep their own parameter values
 * and technique.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Job 7: SGFXO byte code (IntermediateEffect) and effects over the programs built from it.
    /// </summary>
    public class EffectTests
    {
        #region SGFXO byte code

        /// <summary>
        /// Builds the shared test definition; every value is distinct so the round-trip test can
        /// tell fields apart. "Plain" reads shader 0 as vertex and 1 as pixel, "Textured" the other
        /// way round. "OrphanSampler" is remapped to a texture name, "Gone", that has no entry in
        /// Textures, which the slot test relies on for its -1 case.
        /// </summary>
        private static IntermediateEffect.Effect MakeDefinition()
        {
            IntermediateEffect.Effect effect = new IntermediateEffect.Effect();
            effect.Shaders.Add( new IntermediateEffect.ShaderBytecode { Type = IntermediateEffect.ShaderBytecode.ShaderType.VertexShader, Bytecode = new byte[] { 1, 2, 3 } } );
            effect.Shaders.Add( new IntermediateEffect.ShaderBytecode { Type = IntermediateEffect.ShaderBytecode.ShaderType.PixelShader, Bytecode = new byte[] { 4, 5 } } );

            IntermediateEffect.ConstantBuffer buffer = new IntermediateEffect.ConstantBuffer { Name = "Globals", Size = 80 };
            buffer.Members["World"] = new IntermediateEffect.ConstantBufferMember { Name = "World", Semantic = "WORLD", Size = 64, TypeColumnCount = 4, TypeRowCount = 4,
                                                                                    ParameterClass = EffectParameterClass.Matrix, ParameterType = EffectParameterType.Single };
            // Tint sits right after World's 64 bytes, so its BufferOffset is 64 and the buffer
            // Size of 80 is 64 + 16.
            buffer.Members["Tint"] = new IntermediateEffect.ConstantBufferMember { Name = "Tint", BufferOffset = 64, Size = 16, ArrayElementCount = 2, ArrayStride = 8,
                                                                                   TypeColumnCount = 4, TypeRowCount = 1, ParameterClass = EffectParameterClass.Vector,
                                                                                   ParameterType = EffectParameterType.Single };
            buffer.Members["Tint"].Annotations["Binding"] = "tint";
            effect.ConstantBuffers[buffer.Name] = buffer;

            IntermediateEffect.Technique plain = new IntermediateEffect.Technique { Name = "Plain", VertexShaderIndex = 0, PixelShaderIndex = 1 };
            plain.VertexShaderConstantBuffers["Globals"] = 3;
            effect.Techniques[plain.Name] = plain;

            IntermediateEffect.Technique textured = new IntermediateEffect.Technique { Name = "Textured", VertexShaderIndex = 1, PixelShaderIndex = 0 };
            textured.Textures["Diffuse"] = new IntermediateEffect.TextureMember { Name = "Diffuse", Semantic = "DIFFUSE", Slot = 2 };
            textured.Textures["Diffuse"].Annotations["ResourceName"] = "white";
            // Maps the sampler name as it appears in Textured's SamplerStates to the key of its
            // texture in Textures; GetSamplerStateTextureSlot goes through this map.
            textured.TextureOriginalNameRemappings["DiffuseSampler"] = "Diffuse";
            textured.TextureOriginalNameRemappings["OrphanSampler"] = "Gone";
            textured.SamplerStates["DiffuseSampler"] = 5;
            textured.PixelShaderConstantBuffers["Globals"] = 7;
            textured.VertexStreamInputRegisters["POSITION0"] = 9;
            effect.Techniques[textured.Name] = textured;

            effect.SamplerStates["DiffuseSampler"] = new IntermediateEffect.SamplerState { Name = "DiffuseSampler", AddressU = TextureAddressMode.Clamp,
                                                                                        AddressV = TextureAddressMode.Mirror, Filter = TextureFilter.Point, MaxAnisotropy = 4,
                                                                                        MipMapLevelOfDetailBias = 0.5f, CompareFunction = CompareFunction.LessEqual };
            return effect;
        }

        /// <summary>
        /// Serializes through Effect.Write; MemoryStream.ToArray copies the whole written content
        /// whatever the stream position is.
        /// </summary>
        private static byte[] ToBytes( IntermediateEffect.Effect effect )
        {
            MemoryStream stream = new MemoryStream();
            effect.Write( new BinaryWriter( stream ) );
            return stream.ToArray();
        }

        private static IntermediateEffect.Effect Read( byte[] bytes )
        {
            IntermediateEffect.Effect effect = new IntermediateEffect.Effect();
            effect.Read( bytes );
            return effect;
        }

        /// <summary>
        /// The blob dictionary is keyed by platform name, and the device only accepts a set that
        /// has an entry under its own byte code name, as
        /// Program_WithoutByteCodeForThePlatform_IsRefused shows.
        /// </summary>
        private static EffectProgram CreateProgram( GraphicsDevice device, string platformName )
        {
            Dictionary<string, byte[]> blobs = new Dictionary<string, byte[]> { { platformName, ToBytes( MakeDefinition() ) } };
            return device.CreateEffectProgram( new EffectProgram.MultiPlatformByteCode( "Test", blobs ) );
        }

        #endregion

        /// <summary>
        /// Exercises one effect end to end: name lookups return null rather than throwing for
        /// unknown names, and Apply binds the program and the parameter's texture. A clone gets its
        /// own program yet still carries the texture value.
        /// </summary>
        [Fact]
        public void Effect_OverProgram_FindsByName_SetsTechnique_Applies_AndClones()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                XNAGraphicsDevice device = ( XNAGraphicsDevice )platform.GraphicsDevice;
                Effect effect = new Effect( CreateProgram( device, XNAGraphicsDevice.ByteCodeName ) );
                Texture2D texture = device.CreateTexture2D( 4, 4, false, false, SurfaceFormat.Color, false );

                Assert.Equal( EffectParameterClass.Matrix, effect.Parameters["World"].ParameterClass );
                Assert.Equal( "tint", effect.Parameters["Tint"].AnnotationBinding );
                Assert.Null( effect.Parameters["Missing"] );
                Assert.Null( effect.Techniques["Missing"] );

                // Diffuse is declared at slot 2 in the Textured technique, so after Apply the
                // texture is expected in device.Textures[2].
                effect.Parameters["Diffuse"].SetValue( texture );
                effect.SetTechnique( effect.Techniques["Textured"] );
                effect.Apply();
                Assert.Same( effect.Program, device.CurrentEffectProgram );
                Assert.Same( texture, device.Textures[2] );

                // Clears the slots first, so finding the texture in slot 2 again can only come
                // from the clone's own Apply.
                device.ResetTextures();
                Effect clone = effect.Clone();
                Assert.NotSame( effect.Program, clone.Program );
                clone.Apply();
                Assert.Same( clone.Program, device.CurrentEffectProgram );
                Assert.Same( texture, device.Textures[2] );
            }
        }

        /// <summary>
        /// Writing the read-back effect must reproduce the original bytes exactly. The field checks
        /// then confirm each value landed in the right member, not just that the byte count
        /// matches.
        /// </summary>
        [Fact]
        public void IntermediateEffect_WrittenThenRead_ComesBackWhole()
        {
            byte[] bytes = ToBytes( MakeDefinition() );
            IntermediateEffect.Effect read = Read( bytes );

            Assert.Equal( bytes, ToBytes( read ) );
            Assert.Equal( new byte[] { 4, 5 }, read.Shaders[1].Bytecode );
            Assert.Equal( IntermediateEffect.ShaderBytecode.ShaderType.PixelShader, read.Shaders[1].Type );
            IntermediateEffect.ConstantBufferMember tint = read.ConstantBuffers["Globals"].Members["Tint"];
            Assert.Equal( new[] { 64, 16, 2, 8, 4, 1 }, new[] { tint.BufferOffset, tint.Size, tint.ArrayElementCount, tint.ArrayStride, tint.TypeColumnCount, tint.TypeRowCount } );
            Assert.Equal( "tint", tint.Annotations["Binding"] );
            Assert.Equal( "WORLD", read.ConstantBuffers["Globals"].Members["World"].Semantic );
            IntermediateEffect.Technique textured = read.Techniques["Textured"];
            Assert.Equal( new[] { 1, 0, 2, 5, 7, 9 }, new[] { textured.VertexShaderIndex, textured.PixelShaderIndex, textured.Textures["Diffuse"].Slot,
                                                              textured.SamplerStates["DiffuseSampler"], textured.PixelShaderConstantBuffers["Globals"],
                                                              textured.VertexStreamInputRegisters["POSITION0"] } );
            Assert.Equal( "white", textured.Textures["Diffuse"].Annotations["ResourceName"] );
            Assert.Equal( 3, read.Techniques["Plain"].VertexShaderConstantBuffers["Globals"] );
            IntermediateEffect.SamplerState sampler = read.SamplerStates["DiffuseSampler"];
            Assert.Equal( new object[] { TextureAddressMode.Clamp, TextureAddressMode.Mirror, TextureFilter.Point, 4, 0.5f, CompareFunction.LessEqual },
                          new object[] { sampler.AddressU, sampler.AddressV, sampler.Filter, sampler.MaxAnisotropy, sampler.MipMapLevelOfDetailBias, sampler.CompareFunction } );
        }

        /// <summary>
        /// Overwrites one byte of valid output. Byte 0 is expected to fail the format check and
        /// byte 5 the version check, each with its own message.
        /// </summary>
        [Theory]
        [InlineData( 0, ( byte )'X', "not an SG fx object" )]
        [InlineData( 5, ( byte )4, "not the correct version" )]
        public void IntermediateEffect_Read_RefusesOtherByteCode( int index, byte value, string message )
        {
            byte[] bytes = ToBytes( MakeDefinition() );
            bytes[index] = value;
            Exception error = Assert.ThrowsAny<Exception>( () => Read( bytes ) );
            Assert.Contains( message, error.Message );
        }

        /// <summary>
        /// DiffuseSampler resolves through the remapping to Diffuse, slot 2. UnknownSampler has no
        /// remapping and OrphanSampler remaps to a missing texture; both give -1.
        /// </summary>
        [Theory]
        [InlineData( "DiffuseSampler", 2 )]
        [InlineData( "UnknownSampler", -1 )]
        [InlineData( "OrphanSampler", -1 )]
        public void Technique_FindsTheTextureSlotOfASampler( string sampler, int slot )
        {
            Assert.Equal( slot, Read( ToBytes( MakeDefinition() ) ).Techniques["Textured"].GetSamplerStateTextureSlot( sampler ) );
        }

        [Fact]
        public void Program_WithoutByteCodeForThePlatform_IsRefused()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                // The byte code is stored only under "OtherPlatform", so the XNA device finds
                // nothing under its own name and the error is expected to name that platform.
                Exception error = Assert.ThrowsAny<Exception>( () => CreateProgram( platform.GraphicsDevice, "OtherPlatform" ) );
                Assert.Contains( "does not support platform '" + XNAGraphicsDevice.ByteCodeName + "'", error.Message );
            }
        }

        /// <summary>
        /// Three effects share one program: a uses Textured with the first texture, and the clone
        /// of a keeps Textured but swaps in the second texture. b also holds the second texture but
        /// switches to Plain. Applying them in turn shows each Apply restores its own value and
        /// technique over the shared program.
        /// </summary>
        [Fact]
        public void Effects_OverOneProgram_KeepTheirOwnValuesAndTechnique()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                XNAGraphicsDevice device = ( XNAGraphicsDevice )platform.GraphicsDevice;
                EffectProgram program = CreateProgram( device, XNAGraphicsDevice.ByteCodeName );
                Texture2D first = device.CreateTexture2D( 4, 4, false, false, SurfaceFormat.Color, false );
                Texture2D second = device.CreateTexture2D( 4, 4, false, false, SurfaceFormat.Color, false );
                Effect a = new Effect( program );
                Effect b = new Effect( program );
                a.SetTechnique( a.Techniques["Textured"] );
                a.Parameters["Diffuse"].SetValue( first );
                Effect clone = a.Clone();
                clone.Parameters["Diffuse"].SetValue( second );
                b.Parameters["Diffuse"].SetValue( second );
                b.SetTechnique( b.Techniques["Plain"] );

                a.Apply();
                Assert.Same( first, device.Textures[2] );
                clone.Apply();
                Assert.Same( second, device.Textures[2] );
                // Slot 2 is cleared before b's Apply, so the null that follows shows Plain binds
                // no texture there even though b's Diffuse holds one.
                device.ResetTextures();
                b.Apply();
                Assert.Null( device.Textures[2] );
            }
        }
    }
}

/*
 * Builds the content databases that the program's parts load. Each database is a map from asset
 * name to asset bytes, handed to XdbWriter.Write. Effects are built as IntermediateEffect objects
 * with empty shader byte code but real constant-buffer layouts, techniques and samplers. They are
 * serialized with a BinaryWriter and then wrapped by FxAsset in an FxReader object, under the one
 * blob name the XNA platform asks for. AddMember places buffer members one after another, and
 * AddTechnique (or the loop in PlainEffectByteCode) binds each technique to the shared buffer and
 * its textures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;

namespace ContentBuilding
{
    /// <summary>
    /// Writes the content databases the repository ships: run with the repository's root folder
    /// (default: the current folder); each database goes to its part's Content folder.
    /// </summary>
    public static class Program
    {
        #region Constants

        /// <summary>Reader of effects stored as named byte-code blobs.</summary>
        public const string FxReaderName = "BraveTo.SunBurn.Framework.Content.Readers.FxReader, BraveTo.SunBurn.Framework";

        /// <summary>Name of the byte-code blob the XNA platform stand-in asks for.</summary>
        public const string XnaByteCodeName = "Xna";

        #endregion

        public static void Main( string[] args )
        {
            // A relative root such as the default "." resolves against the current folder, so run
            // from the repository root or pass that root as the first argument.
            string root = args.Length > 0 ? args[0] : ".";
            WritePlatformDatabase( Path.Combine( root, "003_BraveToSunBurnPlatformCont", "Content" ) );
            WriteParticlesDatabase( Path.Combine( root, "001_EnchiladaParticles", "Content" ) );
            // GameContent.WriteGameDatabase is handed the folder and creates its own database
            // there.
            GameContent.WriteGameDatabase( Path.Combine( root, "004_AvatarHollowXbox360Release", "Content" ) );
        }


        #region Databases

        /// <summary>
        /// BraveTo.SunBurn.Platform.xdb: Shaders/DefaultEffect (DefaultEffect and SpriteEffect).
        /// </summary>
        public static void WritePlatformDatabase( string folder )
        {
            // CreateDirectory does nothing when the folder already exists, so running the tool
            // again is harmless here, and a fresh folder is ready before the file is written.
            Directory.CreateDirectory( folder );
            XdbWriter.Write( Path.Combine( folder, "BraveTo.SunBurn.Platform.xdb" ), new Dictionary<string, byte[]>
            {
                { "Shaders/DefaultEffect", FxAsset( DefaultEffectByteCode() ) },
            } );
            // The database here holds one asset, which is a single effect that serves both
            // DefaultEffect and SpriteEffect through its techniques.
            Console.WriteLine( "Wrote " + Path.Combine( folder, "BraveTo.SunBurn.Platform.xdb" ) );
        }


        /// <summary>
        /// GameContent.xdb (the particle plug-in): Effects/ParticleEffect, Particles/point (a blank 1x1 placeholder)
        /// and Effects/PostProcessing/RestoreDepth.
        /// </summary>
        public static void WriteParticlesDatabase( string folder )
        {
            XnbWriter point = new XnbWriter();
            point.WriteObject( "Microsoft.Xna.Framework.Content.Texture2DReader", w =>
            {
                // These fields follow the XNA Texture2D layout: surface format, width 1, height 1,
                // one mip level, a data size of 4 bytes, then one pixel with all four bytes at
                // 255.
                w.Write( (int)SurfaceFormat.Color );
                w.Write( 1 );
                w.Write( 1 );
                w.Write( 1 );
                w.Write( 4 );
                w.Write( new byte[] { 255, 255, 255, 255 } );
            } );

            Directory.CreateDirectory( folder );
            // The two effect assets are built from PlainEffectByteCode, while the point texture is
            // taken as-is from the XNB writer above.
            XdbWriter.Write( Path.Combine( folder, "GameContent.xdb" ), new Dictionary<string, byte[]>
            {
                { "Effects/ParticleEffect", FxAsset( PlainEffectByteCode( new[] { "View", "Projection" }, new[] { "CurrentTime", "FrameCount", "FramesPerSecond" },
                    new[] { "AspectRatio" }, new[] { "Texture" }, "SphericalBillboardParticleTechnique", "NonBillboardParticleTechnique" ) ) },
                { "Particles/point", point.ToArray() },
                { "Effects/PostProcessing/RestoreDepth", FxAsset( PlainEffectByteCode( new[] { "Projection", "InvProjection" }, new[] { "FarPlane" },
                    new string[0], new[] { "DepthMap", "DiffuseMap" }, "RestoreDepth" ) ) },
            } );
            Console.WriteLine( "Wrote " + Path.Combine( folder, "GameContent.xdb" ) );
        }


        /// <summary>
        /// An SGFXO effect with blank shader code: matrix, float and float2 parameters in one constant buffer, and
        /// techniques that each read the buffer and the named textures (slots in order, a clamped linear sampler each).
        /// </summary>
        public static byte[] PlainEffectByteCode( string[] matrices, string[] floats, string[] float2s, string[] textures, params string[] techniques )
        {
            var effect = new IntermediateEffect.Effect();
            // The order of these two Adds matters, because every technique below points at shader
            // index 0 for the vertex shader and 1 for the pixel shader.
            effect.Shaders.Add( new IntermediateEffect.ShaderBytecode { Type = IntermediateEffect.ShaderBytecode.ShaderType.VertexShader, Bytecode = new byte[0] } );
            effect.Shaders.Add( new IntermediateEffect.ShaderBytecode { Type = IntermediateEffect.ShaderBytecode.ShaderType.PixelShader, Bytecode = new byte[0] } );

            var buffer = new IntermediateEffect.ConstantBuffer { Name = "Parameters" };
            // Members are laid out in call order: all matrices, then floats, then float2s. For the
            // particle effect, taking the buffer's starting size as 0, View sits at 0, Projection
            // at 64, CurrentTime at 128, FrameCount at 144, FramesPerSecond at 160 and AspectRatio
            // at 176, for a total of 192.
            foreach ( string name in matrices )
                AddMember( buffer, name, EffectParameterClass.Matrix, 4, 4 );
            foreach ( string name in floats )
                AddMember( buffer, name, EffectParameterClass.Scalar, 1, 1 );
            foreach ( string name in float2s )
                AddMember( buffer, name, EffectParameterClass.Vector, 2, 1 );
            // The buffer is keyed by its own name, which must match the "Parameters" key that each
            // technique binds to slot 0.
            effect.ConstantBuffers[buffer.Name] = buffer;

            foreach ( string name in techniques )
            {
                var technique = new IntermediateEffect.Technique { Name = name, VertexShaderIndex = 0, PixelShaderIndex = 1 };
                technique.VertexShaderConstantBuffers["Parameters"] = 0;
                technique.PixelShaderConstantBuffers["Parameters"] = 0;
                // Texture i goes to slot i and its sampler "<name>Sampler" also uses slot i. For
                // RestoreDepth, DepthMap goes to slot 0 and DiffuseMap to slot 1.
                for ( int i = 0; i < textures.Length; i++ )
                {
                    technique.Textures[textures[i]] = new IntermediateEffect.TextureMember { Name = textures[i], Slot = i };
                    technique.TextureOriginalNameRemappings[textures[i] + "Sampler"] = textures[i];
                    technique.SamplerStates[textures[i] + "Sampler"] = i;
                    // This effect-level sampler is set again for every technique. It is keyed by
                    // name, so each pass overwrites it with an equal value and one sampler per
                    // texture remains.
                    effect.SamplerStates[textures[i] + "Sampler"] = new IntermediateEffect.SamplerState { Name = textures[i] + "Sampler", AddressU = TextureAddressMode.Clamp, AddressV = TextureAddressMode.Clamp, AddressW = TextureAddressMode.Clamp, Filter = TextureFilter.Linear };
                }
                effect.Techniques[name] = technique;
            }

            MemoryStream stream = new MemoryStream();
            // Disposing the writer flushes it before ToArray is called, and MemoryStream.ToArray
            // still works after the stream is closed.
            using ( BinaryWriter writer = new BinaryWriter( stream ) )
                effect.Write( writer );
            return stream.ToArray();
        }

        #endregion


        #region Effects

        /// <summary>
        /// An FxReader asset holding one byte-code blob for the XNA platform.
        /// </summary>
        public static byte[] FxAsset( byte[] byteCode )
        {
            XnbWriter xnb = new XnbWriter();
            xnb.WriteObject( FxReaderName, w =>
            {
                // The payload is a blob count of one, then the blob name as a length-prefixed
                // string, then the byte-code length, then the byte code itself.
                w.Write( 1 );
                w.Write( XnaByteCodeName );
                w.Write( byteCode.Length );
                w.Write( byteCode );
            } );
            return xnb.ToArray();
        }


        /// <summary>
        /// The SGFXO effect behind DefaultEffect and SpriteEffect: blank shader code, real parameters and techniques.
        /// </summary>
        public static byte[] DefaultEffectByteCode()
        {
            var effect = new IntermediateEffect.Effect();
            effect.Shaders.Add( new IntermediateEffect.ShaderBytecode { Type = IntermediateEffect.ShaderBytecode.ShaderType.VertexShader, Bytecode = new byte[0] } );
            effect.Shaders.Add( new IntermediateEffect.ShaderBytecode { Type = IntermediateEffect.ShaderBytecode.ShaderType.PixelShader, Bytecode = new byte[0] } );

            var buffer = new IntermediateEffect.ConstantBuffer { Name = "Parameters" };
            AddMember( buffer, "WorldViewProjection", EffectParameterClass.Matrix, 4, 4 );
            AddMember( buffer, "MaterialColor", EffectParameterClass.Vector, 4, 1 );
            AddMember( buffer, "AmbientLightColor", EffectParameterClass.Vector, 3, 1 );
            AddMember( buffer, "DirectionalLightDirection_ObjectSpace", EffectParameterClass.Vector, 3, 1 );
            AddMember( buffer, "DirectionalLightColor", EffectParameterClass.Vector, 3, 1 );
            AddMember( buffer, "FogColor", EffectParameterClass.Vector, 3, 1 );
            AddMember( buffer, "FogMatrix", EffectParameterClass.Vector, 4, 1 );
            AddMember( buffer, "AlphaClipReference", EffectParameterClass.Scalar, 1, 1 );
            effect.ConstantBuffers[buffer.Name] = buffer;

            // This yields 2 lighting × 2 fog × (1 untextured + 2 clip variants × 2 textured) = 20
            // techniques, for example NoTexture_Lighting_Fog and
            // DualTexture_NoLighting_NoFog_AlphaClip. Sprite below makes 21.
            foreach ( string lighting in new[] { "Lighting", "NoLighting" } )
                foreach ( string fog in new[] { "Fog", "NoFog" } )
                {
                    AddTechnique( effect, "NoTexture_" + lighting + "_" + fog, 0 );
                    foreach ( string clip in new[] { "", "_AlphaClip" } )
                    {
                        AddTechnique( effect, "SingleTexture_" + lighting + "_" + fog + clip, 1 );
                        AddTechnique( effect, "DualTexture_" + lighting + "_" + fog + clip, 2 );
                    }
                }
            AddTechnique( effect, "Sprite", 1 );

            // AddTechnique only binds sampler slots, so the two effect-level sampler states are
            // defined here. Texture1 wraps, and Texture2 clamps.
            effect.SamplerStates["Texture1Sampler"] = new IntermediateEffect.SamplerState { Name = "Texture1Sampler", AddressU = TextureAddressMode.Wrap, AddressV = TextureAddressMode.Wrap, AddressW = TextureAddressMode.Wrap, Filter = TextureFilter.Linear };
            effect.SamplerStates["Texture2Sampler"] = new IntermediateEffect.SamplerState { Name = "Texture2Sampler", AddressU = TextureAddressMode.Clamp, AddressV = TextureAddressMode.Clamp, AddressW = TextureAddressMode.Clamp, Filter = TextureFilter.Linear };

            MemoryStream stream = new MemoryStream();
            using ( BinaryWriter writer = new BinaryWriter( stream ) )
                effect.Write( writer );
            return stream.ToArray();
        }


        /// <summary>
        /// Adds a float member (scalar, vector or matrix) at the buffer's end, 16-byte registers.
        /// </summary>
        static void AddMember( IntermediateEffect.ConstantBuffer buffer, string name, EffectParameterClass parameterClass, int columns, int rows )
        {
            // The offset is taken before the buffer grows, so each member starts where the
            // previous one's registers end.
            buffer.Members[name] = new IntermediateEffect.ConstantBufferMember
            {
                Name = name,
                BufferOffset = buffer.Size,
                Size = 4 * columns * rows,
                TypeColumnCount = columns,
                TypeRowCount = rows,
                ParameterClass = parameterClass,
                ParameterType = EffectParameterType.Single,
            };
            // Each row uses one 16-byte register, whatever its width. A 4x4 matrix gets Size 64
            // and advances the buffer by 64. A float3 gets Size 12 but still advances by 16, and a
            // scalar gets Size 4 and advances by 16.
            buffer.Size += 16 * rows;
        }


        /// <summary>
        /// Adds a technique reading the constant buffer and the first textureCount textures.
        /// </summary>
        static void AddTechnique( IntermediateEffect.Effect effect, string name, int textureCount )
        {
            var technique = new IntermediateEffect.Technique { Name = name, VertexShaderIndex = 0, PixelShaderIndex = 1 };
            technique.VertexShaderConstantBuffers["Parameters"] = 0;
            technique.PixelShaderConstantBuffers["Parameters"] = 0;
            // The count starts at 1 because the names are 1-based while the slots are 0-based.
            // Texture1Texture and Texture1Sampler use slot 0, and Texture2Texture and
            // Texture2Sampler use slot 1.
            for ( int i = 1; i <= textureCount; i++ )
            {
                string texture = "Texture" + i + "Texture";
                technique.Textures[texture] = new IntermediateEffect.TextureMember { Name = texture, Slot = i - 1 };
                technique.TextureOriginalNameRemappings["Texture" + i + "Sampler"] = texture;
                technique.SamplerStates["Texture" + i + "Sampler"] = i - 1;
            }
            // The technique is stored by name, so adding a name a second time replaces the earlier
            // technique.
            effect.Techniques[name] = technique;
        }

        #endregion
    }
}

namespace BraveTo.SunBurn.Framework.Graphics
{
    #region Using Statements

    using global::System;
    using Core;
    using Graphics.Buffers;
    using Graphics.Textures;
    using Primitives;
    
    #endregion

    /// <summary>
    /// A graphics profile describes the features which are supported when creating the graphics device.
    /// Typically, the lowest feature set is used, to ensure that the game can run on low-end machines.
    /// </summary>
    public abstract class GraphicsProfile
    {
        /// <summary>
        /// GRAPHICS_PROFILE_ANY - A profile that reports no optional features and no texture size limits.
        /// </summary>
        public static readonly GraphicsProfile Any = new GraphicsProfile_Any();

        /// <summary>
        /// GRAPHICS_PROFILE_DIRECTX_9_1 - This profile uses the more limited DirectX 9.1 graphics feature set.
        /// </summary>
        public static readonly GraphicsProfile DirectX9_1 = new GraphicsProfile_DirectX9_1();

        /// <summary>
        /// GRAPHICS_PROFILE_DIRECTX_9_3_SM2 This profile is the base DirectX9.3 profile used in SunBurn.
        /// </summary>
        public static readonly GraphicsProfile DirectX9_3_SM2 = new GraphicsProfile_DirectX9_3_SM2();

        /// <summary>
        /// GRAPHICS_PROFILE_DIRECTX_9_3 This profile currently falls back to DirectX 9.3 with Shader Model 2 support.
        /// </summary>
        public static readonly GraphicsProfile DirectX9_3_SM3 = new GraphicsProfile_DirectX9_3_SM3();

        /// <summary>
        /// GRAPHICS_PROFILE_DIRECTX_10 - This profile enables the feature limits available under DirectX 10.
        /// </summary>
        public static readonly GraphicsProfile DirectX10OrHigher = new GraphicsProfile_DirectX10();

        /// <summary>
        /// These aliases are the same instances as the profiles they name, so a reference
        /// comparison against an alias matches the underlying profile. Static initializers run in
        /// textual order, so these must stay below the fields they copy; moved above them, they
        /// would read null.
        /// </summary>
        public static readonly GraphicsProfile Xbox360_Alias = DirectX9_3_SM3;
        public static readonly GraphicsProfile WindowsPhone8_Alias = DirectX9_3_SM2;
        public static readonly GraphicsProfile Windows8RT_Alias = DirectX9_1;

        /// <summary>
        /// Whether or not 32 bit index buffers are supported.
        /// </summary>
        public abstract bool Support32BitIndices { get; }

        /// <summary>
        /// Whether or not non-power of two mip-mapped textures are supported.
        /// </summary>
        public abstract bool NonPowerOfTwoMipMapTextures { get; }

        /// <summary>
        /// Whether or not color-write channels can be filtered from the frame-buffer.
        /// This is supported via blend state.
        /// </summary>
        public abstract bool BlendColorWriteChannels { get; }

        /// <summary>
        /// Whether or not alpha channels are separated during blending.
        /// </summary>
        public abstract bool BlendSeparateAlpha { get; }

        /// <summary>
        /// Whether or not occlusion queries are supported.
        /// </summary>
        public abstract bool OcclusionQueries { get; }

        /// <summary>
        /// Whether or not multiple render targets are supported.
        /// </summary>
        public abstract bool MultipleRenderTargets { get; }

        /// <summary>
        /// The maximum size of a 2D texture.
        /// </summary>
        public abstract int MaxTexture2DSize { get; }

        /// <summary>
        /// The maximum size of a Cube texture.
        /// </summary>
        public abstract int MaxTextureCubeSize { get; }

        /// <summary>
        /// The maximum size of a 3D texture.
        /// </summary>
        public abstract int MaxTexture3DSize { get; }

        #region Protected Constructors

        protected GraphicsProfile() { }

        #endregion

        #region Support Verification

        /// <summary>
        /// Every verification failure surfaces as NotSupportedException, with the feature named in
        /// the message.
        /// </summary>
        private static void ThrowNotSupported(String feature)
        {
            throw new NotSupportedException(String.Format("Graphics profile does not support {0}.", feature));
        }

        /// <summary>
        /// Verifies that this graphics profile supports the desired render target count.
        /// Will throw an exception if supporty is not provided.
        /// </summary>
        public void VerifyRenderTargetSupport(int count)
        {
            // A count of 0 or 1 always passes, as does any negative count. Only counts above 1
            // require MultipleRenderTargets.
            if (count > 1 && !MultipleRenderTargets)
                ThrowNotSupported("multiple render targets");
        }

        /// <summary>
        /// Verifies that this graphics profile supports the desired index buffer type.
        /// Will throw an exception if supporty is not provided.
        /// </summary>
        public void VerifySupport(IndexBuffer indexBuffer)
        {
            // Only the index width is checked; the index count is not compared against any limit.
            // A null buffer throws NullReferenceException.
            if (indexBuffer.IndexElement32Bit && !Support32BitIndices)
                ThrowNotSupported("32 bit index buffers");
        }

        /// <summary>
        /// Verifies that this 2D texture settings are supported by the prescribed profile.
        /// Will throw an exception if supporty is not provided.
        /// </summary>
        public void VerifySupport(Texture2D texture)
        {
            int width = texture.Width;
            int height = texture.Height;

            // The limit is inclusive: under DirectX9_1, 2048 passes and 2049 throws. Each side is
            // checked on its own, so 2048 by 4096 fails there.
            if (width > MaxTexture2DSize || height > MaxTexture2DSize)
                ThrowNotSupported(String.Format("2D textures larger than {0}", MaxTexture2DSize));

            // The power-of-two rule applies only when LevelCount is not 1. Under a profile without
            // non-power-of-two mipmaps, a 640 by 480 texture with one level passes, but the same
            // size with a mip chain throws. A 512 by 256 texture with mips passes, because each
            // side only has to be a power of two on its own.
            if (!NonPowerOfTwoMipMapTextures && texture.LevelCount != 1)
            {
                if (!(MathHelper.IsPowerOfTwo(width) && MathHelper.IsPowerOfTwo(height)))
                    ThrowNotSupported("mipmapped non power of two textures");
            }
        }

        /// <summary>
        /// Verifies that this render target settings are supported by the prescribed profile.
        /// Will throw an exception if supporty is not provided.
        /// </summary>
        public void VerifySupport(RenderTarget2D target)
        {
            // This rule is checked before any size rule and does not depend on the profile's
            // fields. A multisample count of 2 or more combined with a mip chain is rejected on
            // every profile. Counts of 0 and 1 both count as no multisampling here.
            if (target.MultiSampleCount >= 2 && target.LevelCount != 1)
                ThrowNotSupported("both mip mapping and multisampling on render targets");

            // This is a platform rule, not a profile rule. On Windows Phone any multisampled
            // render target throws, whichever profile is in use.
            if(Platform.Instance.PlatformType == PlatformType.WindowsPhone && target.MultiSampleCount >= 2)
                ThrowNotSupported("multisampling on Windows Phone render targets");

            int width = target.Width;
            int height = target.Height;

            if (width > MaxTexture2DSize || height > MaxTexture2DSize)
                ThrowNotSupported(String.Format("2D textures larger than {0}", MaxTexture2DSize));

            // The same mip-chain and power-of-two rule as for Texture2D.
            if (!NonPowerOfTwoMipMapTextures && target.LevelCount != 1)
            {
                if (!(MathHelper.IsPowerOfTwo(width) && MathHelper.IsPowerOfTwo(height)))
                    ThrowNotSupported("mipmapped non power of two textures");
            }
        }

        /// <summary>
        /// Verifies that this cube texture settings are supported by the prescribed profile.
        /// Will throw an exception if supporty is not provided.
        /// </summary>
        public void VerifySupport(TextureCube texture)
        {
            int size = texture.Size;

            // A cube texture has a single edge length, so one inclusive comparison covers every
            // face.
            if (size > MaxTextureCubeSize)
                ThrowNotSupported(String.Format("cube textures larger than {0}", MaxTextureCubeSize));

            if (!NonPowerOfTwoMipMapTextures && texture.LevelCount != 1)
            {
                if (!MathHelper.IsPowerOfTwo(size))
                    ThrowNotSupported("mipmapped non power of two textures");
            }
        }

        /// <summary>
        /// Verifies that this render target cube settings are supported by the prescribed profile.
        /// Will throw an exception if supporty is not provided.
        /// </summary>
        public void VerifySupport(RenderTargetCube target)
        {
            // Multisampled cube render targets are rejected on every profile, before the size
            // checks run.
            if (target.MultiSampleCount >= 2)
                ThrowNotSupported("multisampling on cube render targets");

            int size = target.Size;

            if (size > MaxTextureCubeSize)
                ThrowNotSupported(String.Format("cube textures larger than {0}", MaxTextureCubeSize));

            if (!NonPowerOfTwoMipMapTextures && target.LevelCount != 1)
            {
                if (!MathHelper.IsPowerOfTwo(size))
                    ThrowNotSupported("mipmapped non power of two textures");
            }
        }

        /// <summary>
        /// Verifies that this 3D texture settings are supported by the prescribed profile.
        /// Will throw an exception if supporty is not provided.
        /// </summary>
        public void VerifySupport(Texture3D texture)
        {
            int width = texture.Width;
            int height = texture.Height;
            int depth = texture.Depth;

            // All three dimensions share one limit. Under the DirectX 9 profiles, 256 by 256 by
            // 256 passes and 256 by 256 by 257 throws.
            if (width > MaxTexture3DSize || height > MaxTexture3DSize || depth > MaxTexture3DSize)
                ThrowNotSupported(String.Format("3D textures larger than {0}", MaxTexture3DSize));

            if (!NonPowerOfTwoMipMapTextures && texture.LevelCount != 1)
            {
                // Once a mip chain is present, every dimension, depth included, must be a power of
                // two.
                if (!(MathHelper.IsPowerOfTwo(width) && MathHelper.IsPowerOfTwo(height) && MathHelper.IsPowerOfTwo(depth)))
                    ThrowNotSupported("mipmapped non power of two textures");
            }
        }

        /// <summary>
        /// Verifies that this blend state is supported by the prescribed profile.
        /// Will throw an exception if supporty is not provided.
        /// </summary>
        public void VerifySupport(BlendState blend)
        {
            // Without channel filtering, the state must write all channels, and any mask that
            // drops one throws.
            if (!BlendColorWriteChannels && blend.ColorWriteChannels != ColorWriteChannels.All)
                ThrowNotSupported("color write channels");
            
            if (!BlendSeparateAlpha)
            {
                // Without separate alpha blending, the alpha source and destination factors must
                // equal the color factors exactly.
                if(blend.ColorSourceBlend != blend.AlphaSourceBlend || blend.ColorDestinationBlend != blend.AlphaDestinationBlend)
                    ThrowNotSupported("blend separate alpha");
            }
        }

        #endregion
    }

    /// <summary>
    /// A graphics profile which reports none of the optional features and zero maximum texture sizes.
    /// </summary>
    public class GraphicsProfile_Any : GraphicsProfile
    {
        #region Limitations

        /// <summary>
        /// Every feature flag in this class is false. VerifySupport therefore rejects 32 bit
        /// indices, color write masks, separate alpha factors and mipmapped non-power-of-two sizes,
        /// and VerifyRenderTargetSupport rejects any count above 1.
        /// </summary>
        public override bool Support32BitIndices
        {
            get { return false; }
        }
        public override bool NonPowerOfTwoMipMapTextures
        {
            get { return false; }
        }
        public override bool BlendColorWriteChannels 
        {
            get { return false; }
        }
        public override bool BlendSeparateAlpha
        {
            get { return false; }
        }
        public override bool OcclusionQueries
        {
            get { return false; }
        }
        public override bool MultipleRenderTargets
        {
            get { return false; }
        }
        /// <summary>
        /// With a maximum of 0, the size checks throw for any 2D texture or render target whose
        /// width or height is positive. The cube and 3D limits below behave the same way.
        /// </summary>
        public override int MaxTexture2DSize
        {
            get { return 0; }
        }
        public override int MaxTextureCubeSize
        {
            get { return 0; }
        }
        public override int MaxTexture3DSize
        {
            get { return 0; }
        }

        #endregion
    }

    /// <summary>
    /// This graphics profile is based upon the initial limitations of DirectX 9.1, which supports:
    /// 2048 x 2048 Texture 2Ds, 512 x 512 TextureCubes, and Maximum size of a 3D Texture is 256 x 256.
    /// Lowest graphics profile under DX 9.1.
    /// </summary>
    public class GraphicsProfile_DirectX9_1 : GraphicsProfile
    {
        #region Limitations

        /// <summary>
        /// The feature flags match GraphicsProfile_Any; only the size limits differ. Under both, 16
        /// bit index buffers and power-of-two mipmapped textures pass.
        /// </summary>
        public override bool Support32BitIndices
        {
            get { return false; }
        }
        public override bool NonPowerOfTwoMipMapTextures
        {
            get { return false; }
        }
        public override bool BlendColorWriteChannels
        {
            get { return false; }
        }

        public override bool BlendSeparateAlpha
        {
            get { return false; }
        }
        public override bool OcclusionQueries
        {
            get { return false; }
        }
        public override bool MultipleRenderTargets
        {
            get { return false; }
        }
        public override int MaxTexture2DSize
        {
            get { return 2048; }
        }
        public override int MaxTextureCubeSize
        {
            get { return 512; }
        }
        public override int MaxTexture3DSize
        {
            get { return 256; }
        }

        #endregion
    }

    /// <summary>
    /// This graphics profile is based upon the initial DirectX 9.3 specifications, which includes: 
    /// 4096 x 4096 Texture 2Ds, 4096 x 4096 TextureCubes, and a Maximum size of a 3D Texture of 256 x 256.
    /// </summary>
    public class GraphicsProfile_DirectX9_3_SM2 : GraphicsProfile
    {
        #region Limitations

        public override bool Support32BitIndices
        {
            get { return true; }
        }

        /// <summary>
        /// This is the only feature this profile lacks, so mipmapped textures and render targets
        /// here must still have power-of-two sizes.
        /// </summary>
        public override bool NonPowerOfTwoMipMapTextures
        {
            get { return false; }
        }

        public override bool BlendColorWriteChannels
        {
            get { return true; }
        }

        public override bool BlendSeparateAlpha
        {
            get { return true; }
        }

        public override bool OcclusionQueries
        {
            get { return true; }
        }

        public override bool MultipleRenderTargets
        {
            get { return true; }
        }

        public override int MaxTexture2DSize
        {
            get { return 4096; }
        }

        public override int MaxTextureCubeSize
        {
            get { return 4096; }
        }

        public override int MaxTexture3DSize
        {
            get { return 256; }
        }

        #endregion
    }

    /// <summary>
    /// This graphics profile is back-tied to DirectX 9.3 SM 2, which supports: 
    /// 4096 x 4096 Texture 2Ds, 4096 x 4096 TextureCubes, and a Maximum size of a 3D Texture is 256 x 256.
    /// </summary>
    public class GraphicsProfile_DirectX9_3_SM3 : GraphicsProfile
    {
        #region Limitations

        /// <summary>
        /// Every value in this class matches GraphicsProfile_DirectX9_3_SM2, so each VerifySupport
        /// call gives the same result for both. Only reference identity tells the two profiles
        /// apart.
        /// </summary>
        public override bool Support32BitIndices
        {
            get { return true; }
        }
        public override bool NonPowerOfTwoMipMapTextures
        {
            get { return false; }
        }
        public override bool BlendColorWriteChannels
        {
            get { return true; }
        }

        public override bool BlendSeparateAlpha
        {
            get { return true; }
        }

        public override bool OcclusionQueries
        {
            get { return true; }
        }

        public override bool MultipleRenderTargets
        {
            get { return true; }
        }

        public override int MaxTexture2DSize
        {
            get { return 4096; }
        }

        public override int MaxTextureCubeSize
        {
            get { return 4096; }
        }

        public override int MaxTexture3DSize
        {
            get { return 256; }
        }

        #endregion
    }

    /// <summary>
    /// This graphics profile is based upon the initial limitations of DirectX 10, which supports:
    /// 8192 x 8192 Texture 2Ds, 8192 x 8192 TextureCubes, and Maximum size of a 3D Texture is 2048 x 2048.
    /// </summary>
    public class GraphicsProfile_DirectX10 : GraphicsProfile
    {
        #region Limitations

        public override bool Support32BitIndices
        {
            get { return true; }
        }
        /// <summary>
        /// With this true, the power-of-two branch in every VerifySupport overload is skipped, and
        /// only the size limits and multisampling rules remain.
        /// </summary>
        public override bool NonPowerOfTwoMipMapTextures
        {
            get { return true; }
        }
        public override bool BlendColorWriteChannels
        {
            get { return true; }
        }

        public override bool BlendSeparateAlpha
        {
            get { return true; }
        }

        public override bool OcclusionQueries
        {
            get { return true; }
        }

        public override bool MultipleRenderTargets
        {
            get { return true; }
        }
        public override int MaxTexture2DSize
        {
            get { return 8192; }
        }
        public override int MaxTextureCubeSize
        {
            get { return 8192; }
        }
        public override int MaxTexture3DSize
        {
            // This limit applies separately to width, height and depth.
            get { return 2048; }
        }

        #endregion
    }
}

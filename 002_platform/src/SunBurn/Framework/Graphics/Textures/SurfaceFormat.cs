namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    #region SurfaceFormat

    /// <summary>
    /// Pixel formats of textures and render targets. The order matches the values stored in XNB texture content.
    /// </summary>
    public enum SurfaceFormat
    {
        /// <summary>
        /// 32-bit RGBA, 8 bits per channel.
        /// </summary>
        Color,

        /// <summary>
        /// 16-bit BGR, 5 bits blue, 6 bits green, 5 bits red.
        /// </summary>
        Bgr565,

        /// <summary>
        /// 16-bit BGRA, 5 bits per color channel and 1 bit alpha.
        /// </summary>
        Bgra5551,

        /// <summary>
        /// 16-bit BGRA, 4 bits per channel.
        /// </summary>
        Bgra4444,

        /// <summary>
        /// DXT1 block compression, 8 bytes per 4x4 block.
        /// </summary>
        Dxt1,

        /// <summary>
        /// DXT3 block compression, 16 bytes per 4x4 block.
        /// </summary>
        Dxt3,

        /// <summary>
        /// DXT5 block compression, 16 bytes per 4x4 block.
        /// </summary>
        Dxt5,

        /// <summary>
        /// 16-bit signed bump map, 8 bits per channel.
        /// </summary>
        NormalizedByte2,

        /// <summary>
        /// 32-bit signed bump map, 8 bits per channel.
        /// </summary>
        NormalizedByte4,

        /// <summary>
        /// 32-bit RGBA, 10 bits per color channel and 2 bits alpha.
        /// </summary>
        Rgba1010102,

        /// <summary>
        /// 32-bit RG, 16 bits per channel.
        /// </summary>
        Rg32,

        /// <summary>
        /// 64-bit RGBA, 16 bits per channel.
        /// </summary>
        Rgba64,

        /// <summary>
        /// 8-bit alpha only.
        /// </summary>
        Alpha8,

        /// <summary>
        /// 32-bit float, red only.
        /// </summary>
        Single,

        /// <summary>
        /// 64-bit, two 32-bit floats.
        /// </summary>
        Vector2,

        /// <summary>
        /// 128-bit, four 32-bit floats.
        /// </summary>
        Vector4,

        /// <summary>
        /// 16-bit float, red only.
        /// </summary>
        HalfSingle,

        /// <summary>
        /// 32-bit, two 16-bit floats.
        /// </summary>
        HalfVector2,

        /// <summary>
        /// 64-bit, four 16-bit floats.
        /// </summary>
        HalfVector4,

        /// <summary>
        /// Floating point format suited to high dynamic range blending, 64 bits per pixel.
        /// </summary>
        HdrBlendable
    }

    #endregion SurfaceFormat

    #region SurfaceFormatExtension

    /// <summary>
    /// Size information for surface formats.
    /// </summary>
    public static class SurfaceFormatExtension
    {
        /// <summary>
        /// Gets the size of one pixel of the format in bytes; for block compressed formats, the size of one 4x4 block.
        /// </summary>
        public static int GetBitDepthInBytes( this SurfaceFormat format )
        {
            switch ( format )
            {
                case SurfaceFormat.Alpha8:
                    return 1;

                case SurfaceFormat.Bgr565:
                case SurfaceFormat.Bgra5551:
                case SurfaceFormat.Bgra4444:
                case SurfaceFormat.NormalizedByte2:
                case SurfaceFormat.HalfSingle:
                    return 2;

                case SurfaceFormat.Dxt1:
                case SurfaceFormat.Rgba64:
                case SurfaceFormat.Vector2:
                case SurfaceFormat.HalfVector4:
                case SurfaceFormat.HdrBlendable:
                    return 8;

                case SurfaceFormat.Dxt3:
                case SurfaceFormat.Dxt5:
                case SurfaceFormat.Vector4:
                    return 16;

                default:
                    return 4;
            }
        }
    }

    #endregion SurfaceFormatExtension
}

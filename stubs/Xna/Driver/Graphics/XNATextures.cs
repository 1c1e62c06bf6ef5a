// Stand-in for the XNA Game Studio 4.0 driver of the SunBurn framework (XNAPlatform and its devices):
// textures and render targets, their texels kept in memory per cube face and mip level.
using System;
using System.Runtime.InteropServices;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Driver.Xna.Graphics
{
    #region TextureLevels

    /// <summary>
    /// The texels of a texture: one byte array per face and mip level, allocated on first use.
    /// </summary>
    public sealed class TextureLevels
    {
        private readonly byte[,][] _Data;
        private readonly int[] _Sizes;
        private readonly SurfaceFormat _Format;

        /// <summary>
        /// A full mip chain down to one texel when mip-mapped, else one level.
        /// </summary>
        public TextureLevels( SurfaceFormat format, int width, int height, int depth, bool mipMap, int faces )
        {
            int levelCount = 1;
            for ( int size = Math.Max( width, Math.Max( height, depth ) ); mipMap && size > 1; size >>= 1 )
                levelCount++;
            _Format = format;
            _Sizes = new int[levelCount];
            _Data = new byte[faces, levelCount][];
            bool block = format == SurfaceFormat.Dxt1 || format == SurfaceFormat.Dxt3 || format == SurfaceFormat.Dxt5;
            int bytes = format.GetBitDepthInBytes();
            for ( int i = 0; i < levelCount; i++ )
            {
                _Sizes[i] = ( block ? ( ( width + 3 ) / 4 ) * ( ( height + 3 ) / 4 ) : width * height ) * depth * bytes;
                width = Math.Max( width >> 1, 1 );
                height = Math.Max( height >> 1, 1 );
                depth = Math.Max( depth >> 1, 1 );
            }
        }

        public SurfaceFormat Format { get { return _Format; } }
        public int LevelCount { get { return _Sizes.Length; } }

        /// <summary>
        /// The bytes of one face and level.
        /// </summary>
        public byte[] this[ int face, int level ]
        {
            get
            {
                byte[] data = _Data[face, level];
                if ( data == null )
                    _Data[face, level] = data = new byte[_Sizes[level]];
                return data;
            }
        }

        public void Write<T>( int face, int level, T[] data, int startIndex, int elementCount ) where T : struct
        {
            // Data larger than the level makes the span copy throw. Data smaller than the level is
            // accepted and overwrites only the level's first bytes, so the rest keep their earlier
            // or zero texels. XNA 4.0's SetData instead throws an ArgumentException whenever the
            // byte size does not match the level.
            MemoryMarshal.AsBytes( data.AsSpan( startIndex, elementCount ) ).CopyTo( this[face, level] );
        }

        public void Read<T>( int face, int level, T[] data, int startIndex, int elementCount ) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes( data.AsSpan( startIndex, elementCount ) );
            byte[] source = this[face, level];
            // A size mismatch never throws in this stub. If the level is smaller than the request,
            // only the start of the caller's array is filled; if it is larger, its bytes are cut
            // off. XNA 4.0's GetData throws an ArgumentException when the requested byte size does
            // not match the level.
            source.AsSpan( 0, Math.Min( source.Length, target.Length ) ).CopyTo( target );
        }

        /// <summary>
        /// Fills a face's top level with a color in the texture's format (formats not listed are zeroed).
        /// </summary>
        public void Fill( int face, Vector4 color )
        {
            byte[] pattern;
            switch ( _Format )
            {
                case SurfaceFormat.Color:
                    pattern = BitConverter.GetBytes( new Color( color ).PackedValue );
                    break;
                case SurfaceFormat.Alpha8:
                    pattern = new byte[] { new Color( color ).A };
                    break;
                case SurfaceFormat.Single:
                    pattern = MemoryMarshal.AsBytes( new float[] { color.X }.AsSpan() ).ToArray();
                    break;
                case SurfaceFormat.Vector2:
                    pattern = MemoryMarshal.AsBytes( new float[] { color.X, color.Y }.AsSpan() ).ToArray();
                    break;
                case SurfaceFormat.Vector4:
                    pattern = MemoryMarshal.AsBytes( new float[] { color.X, color.Y, color.Z, color.W }.AsSpan() ).ToArray();
                    break;
                case SurfaceFormat.HalfSingle:
                    pattern = MemoryMarshal.AsBytes( new Half[] { ( Half )color.X }.AsSpan() ).ToArray();
                    break;
                case SurfaceFormat.HalfVector2:
                    pattern = MemoryMarshal.AsBytes( new Half[] { ( Half )color.X, ( Half )color.Y }.AsSpan() ).ToArray();
                    break;
                case SurfaceFormat.HalfVector4:
                case SurfaceFormat.HdrBlendable:
                    pattern = MemoryMarshal.AsBytes( new Half[] { ( Half )color.X, ( Half )color.Y, ( Half )color.Z, ( Half )color.W }.AsSpan() ).ToArray();
                    break;
                default:
                    pattern = new byte[1];
                    break;
            }

            byte[] data = this[face, 0];
            pattern.AsSpan( 0, Math.Min( pattern.Length, data.Length ) ).CopyTo( data );
            for ( int filled = pattern.Length; filled < data.Length; filled *= 2 )
                data.AsSpan( 0, Math.Min( filled, data.Length - filled ) ).CopyTo( data.AsSpan( filled ) );
        }

        /// <summary>
        /// Turns gamma-space color texels into linear ones (power 2.2); other formats are left alone.
        /// </summary>
        public void RemoveGammaCorrection()
        {
            if ( _Format != SurfaceFormat.Color )
                return;

            byte[] table = new byte[256];
            for ( int i = 0; i < 256; i++ )
                table[i] = ( byte )( Math.Pow( i / 255.0, 2.2 ) * 255.0 + 0.5 );

            foreach ( byte[] data in _Data )
            {
                if ( data == null )
                    continue;
                for ( int i = 0; i < data.Length; i++ )
                    if ( i % 4 != 3 )
                        data[i] = table[data[i]];
            }
        }
    }

    #endregion


    #region IXNATexture

    /// <summary>
    /// A texture of this driver, whose texels other resources may copy.
    /// </summary>
    public interface IXNATexture
    {
        TextureLevels Levels { get; }
    }

    #endregion


    #region XNATexture2D

    /// <summary>
    /// A 2D texture in memory; a static one accepts its data once.
    /// </summary>
    public class XNATexture2D : Texture2D, IXNATexture
    {
        private readonly int _Width, _Height;
        private readonly bool _GammaCorrect, _Dynamic;
        private readonly TextureLevels _Levels;
        private bool _DataSet;

        public XNATexture2D( int width, int height, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic )
        {
            _Width = width;
            _Height = height;
            _GammaCorrect = gammaCorrect;
            _Dynamic = dynamic;
            _Levels = new TextureLevels( format, width, height, 1, mipMap, 1 );
        }

        public TextureLevels Levels { get { return _Levels; } }
        public override int Width { get { return _Width; } }
        public override int Height { get { return _Height; } }
        public override bool Dynamic { get { return _Dynamic; } }
        public override SurfaceFormat Format { get { return _Levels.Format; } }
        public override int LevelCount { get { return _Levels.LevelCount; } }
        public override bool GammaCorrect { get { return _GammaCorrect; } }

        public override void RemoveGammaCorrection()
        {
            _Levels.RemoveGammaCorrection();
        }

        public override void GetData<T>( int level, T[] data, int startIndex, int elementCount )
        {
            _Levels.Read( 0, level, data, startIndex, elementCount );
        }

        public override void SetData<T>( T[][] mipdata )
        {
            TextureExceptionHelper.VerifyCanSetDataWithMip( _Dynamic, 1, 0, !_DataSet );
            for ( int level = 0; level < mipdata.Length; level++ )
                _Levels.Write( 0, level, mipdata[level], 0, mipdata[level].Length );
            _DataSet = true;
        }

        public override void SetData<T>( int level, T[] data, int startIndex, int elementCount )
        {
            TextureExceptionHelper.VerifyCanSetDataWithMip( _Dynamic, _Levels.LevelCount, level, !_DataSet );
            _Levels.Write( 0, level, data, startIndex, elementCount );
            _DataSet = true;
        }
    }

    #endregion


    #region XNARenderTarget2D

    /// <summary>
    /// A 2D render target in memory: clears fill it, GetData reads it back.
    /// </summary>
    public class XNARenderTarget2D : RenderTarget2D, IXNATexture
    {
        private readonly int _Width, _Height, _MultiSampleCount;
        private readonly DepthFormat _DepthFormat;
        private readonly TextureLevels _Levels;

        public XNARenderTarget2D( int width, int height, bool mipMap, SurfaceFormat format, DepthFormat depthFormat,
                                  int multiSampleCount )
        {
            _Width = width;
            _Height = height;
            _DepthFormat = depthFormat;
            _MultiSampleCount = multiSampleCount;
            _Levels = new TextureLevels( format, width, height, 1, mipMap, 1 );
        }

        public TextureLevels Levels { get { return _Levels; } }
        public override int Width { get { return _Width; } }
        public override int Height { get { return _Height; } }
        public override bool Dynamic { get { return false; } }
        public override SurfaceFormat Format { get { return _Levels.Format; } }
        public override int LevelCount { get { return _Levels.LevelCount; } }
        public override bool GammaCorrect { get { return false; } }
        public override DepthFormat DepthStencilFormat { get { return _DepthFormat; } }
        public override int MultiSampleCount { get { return _MultiSampleCount; } }

        public override void GetData<T>( int level, T[] data, int startIndex, int elementCount )
        {
            _Levels.Read( 0, level, data, startIndex, elementCount );
        }

        protected override void CopyMipLevelTo( int mipLevel, int width, int height, int bitdepth, Texture2D destination, int destinationMipLevel )
        {
            byte[] source = _Levels[0, mipLevel];
            byte[] target = ( ( IXNATexture )destination ).Levels[0, destinationMipLevel];
            Array.Copy( source, target, Math.Min( width * height * bitdepth, Math.Min( source.Length, target.Length ) ) );
        }
    }

    #endregion


    #region XNATextureCube

    /// <summary>
    /// A cube texture in memory, six faces of mip levels; a static one accepts its data once.
    /// </summary>
    public class XNATextureCube : TextureCube, IXNATexture
    {
        private readonly int _Size;
        private readonly bool _GammaCorrect, _Dynamic;
        private readonly TextureLevels _Levels;
        private bool _DataSet;

        public XNATextureCube( int size, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic )
        {
            _Size = size;
            _GammaCorrect = gammaCorrect;
            _Dynamic = dynamic;
            _Levels = new TextureLevels( format, size, size, 1, mipMap, 6 );
        }

        public TextureLevels Levels { get { return _Levels; } }
        public override int Size { get { return _Size; } }
        public override bool Dynamic { get { return _Dynamic; } }
        public override SurfaceFormat Format { get { return _Levels.Format; } }
        public override int LevelCount { get { return _Levels.LevelCount; } }
        public override bool GammaCorrect { get { return _GammaCorrect; } }

        public override void RemoveGammaCorrection()
        {
            _Levels.RemoveGammaCorrection();
        }

        /// <summary>
        /// Reads a face's mip level.
        /// </summary>
        public void GetData<T>( CubeMapFace face, int level, T[] data ) where T : struct
        {
            _Levels.Read( ( int )face, level, data, 0, data.Length );
        }

        public override void SetData<T>( T[][] facedata )
        {
            TextureExceptionHelper.VerifyCanSetDataWithMip( _Dynamic, 1, 0, !_DataSet );
            for ( int face = 0; face < facedata.Length; face++ )
                _Levels.Write( face, 0, facedata[face], 0, facedata[face].Length );
            _DataSet = true;
        }

        public override void SetData<T>( T[,][] facemipdata )
        {
            TextureExceptionHelper.VerifyCanSetDataWithMip( _Dynamic, 1, 0, !_DataSet );
            for ( int face = 0; face < facemipdata.GetLength( 0 ); face++ )
                for ( int level = 0; level < facemipdata.GetLength( 1 ); level++ )
                    _Levels.Write( face, level, facemipdata[face, level], 0, facemipdata[face, level].Length );
            _DataSet = true;
        }
    }

    #endregion


    #region XNARenderTargetCube

    /// <summary>
    /// A cube render target in memory: clears fill the face set, GetData reads a face back.
    /// </summary>
    public class XNARenderTargetCube : RenderTargetCube, IXNATexture
    {
        private readonly int _Size;
        private readonly DepthFormat _DepthFormat;
        private readonly TextureLevels _Levels;

        public XNARenderTargetCube( int size, bool mipMap, SurfaceFormat format, DepthFormat depthFormat )
        {
            _Size = size;
            _DepthFormat = depthFormat;
            _Levels = new TextureLevels( format, size, size, 1, mipMap, 6 );
        }

        public TextureLevels Levels { get { return _Levels; } }
        public override int Size { get { return _Size; } }
        public override bool Dynamic { get { return false; } }
        public override SurfaceFormat Format { get { return _Levels.Format; } }
        public override int LevelCount { get { return _Levels.LevelCount; } }
        public override bool GammaCorrect { get { return false; } }
        public override DepthFormat DepthStencilFormat { get { return _DepthFormat; } }
        public override int MultiSampleCount { get { return 0; } }

        /// <summary>
        /// Reads a face's mip level.
        /// </summary>
        public void GetData<T>( CubeMapFace face, int level, T[] data ) where T : struct
        {
            _Levels.Read( ( int )face, level, data, 0, data.Length );
        }
    }

    #endregion


    #region XNATexture3D

    /// <summary>
    /// A volume texture in memory; a static one accepts its data once.
    /// </summary>
    public class XNATexture3D : Texture3D, IXNATexture
    {
        private readonly int _Width, _Height, _Depth;
        private readonly bool _GammaCorrect, _Dynamic;
        private readonly TextureLevels _Levels;
        private bool _DataSet;

        public XNATexture3D( int width, int height, int depth, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic )
        {
            _Width = width;
            _Height = height;
            _Depth = depth;
            _GammaCorrect = gammaCorrect;
            _Dynamic = dynamic;
            _Levels = new TextureLevels( format, width, height, depth, mipMap, 1 );
        }

        public TextureLevels Levels { get { return _Levels; } }
        public override int Width { get { return _Width; } }
        public override int Height { get { return _Height; } }
        public override int Depth { get { return _Depth; } }
        public override bool Dynamic { get { return _Dynamic; } }
        public override SurfaceFormat Format { get { return _Levels.Format; } }
        public override int LevelCount { get { return _Levels.LevelCount; } }
        public override bool GammaCorrect { get { return _GammaCorrect; } }

        public override void RemoveGammaCorrection()
        {
            _Levels.RemoveGammaCorrection();
        }

        /// <summary>
        /// Reads a mip level.
        /// </summary>
        public void GetData<T>( int level, T[] data ) where T : struct
        {
            _Levels.Read( 0, level, data, 0, data.Length );
        }

        public override void SetData<T>( T[] data )
        {
            SetData( new T[][] { data } );
        }

        public override void SetData<T>( T[][] mipdata )
        {
            TextureExceptionHelper.VerifyCanSetDataWithMip( _Dynamic, 1, 0, !_DataSet );
            for ( int level = 0; level < mipdata.Length; level++ )
                _Levels.Write( 0, level, mipdata[level], 0, mipdata[level].Length );
            _DataSet = true;
        }
    }

    #endregion
}

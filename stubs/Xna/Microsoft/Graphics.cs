// Stand-in for Microsoft XNA Game Studio 4.0 (Xbox 360), not served by any registry: the graphics device
// (the framework's XNA driver holds one) and Texture2D as far as reading a gamer picture:
// FromStream reads uncompressed 24- and 32-bit BMP images.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Graphics
{
    #region GraphicsDevice

    /// <summary>
    /// The console's graphics device, as the platform driver exposes it.
    /// </summary>
    public class GraphicsDevice
    {
    }

    #endregion

    #region Texture2D

    /// <summary>
    /// A texture of colors kept in memory.
    /// </summary>
    public class Texture2D
    {
        private Color[] _Pixels;

        public Texture2D( GraphicsDevice graphicsDevice, int width, int height )
        {
            Width = width;
            Height = height;
            _Pixels = new Color[width * height];
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Copies the pixels, row by row from the top, into data (an array of Color).
        /// </summary>
        public void GetData<T>( T[] data ) where T : struct
        {
            Array.Copy( _Pixels, data, Math.Min( _Pixels.Length, data.Length ) );
        }

        /// <summary>
        /// Reads an uncompressed 24- or 32-bit BMP image.
        /// </summary>
        public static Texture2D FromStream( GraphicsDevice graphicsDevice, Stream stream )
        {
            BinaryReader reader = new BinaryReader( stream );
            byte[] header = reader.ReadBytes( 54 );
            if( header.Length < 54 || header[0] != 'B' || header[1] != 'M' )
                throw new InvalidOperationException( "The stream holds no BMP image." );
            int offset = BitConverter.ToInt32( header, 10 );
            int width = BitConverter.ToInt32( header, 18 );
            int height = BitConverter.ToInt32( header, 22 );
            int bytesPerPixel = BitConverter.ToInt16( header, 28 ) / 8;
            if( BitConverter.ToInt32( header, 30 ) != 0 || ( bytesPerPixel != 3 && bytesPerPixel != 4 ) )
                throw new NotSupportedException( "Only uncompressed 24- and 32-bit BMP images are read." );

            reader.ReadBytes( offset - 54 );
            bool bottomUp = height > 0;
            height = Math.Abs( height );
            int stride = ( width * bytesPerPixel + 3 ) & ~3;
            Texture2D texture = new Texture2D( graphicsDevice, width, height );
            for( int row = 0; row < height; row++ )
            {
                byte[] line = reader.ReadBytes( stride );
                int y = bottomUp ? height - 1 - row : row;
                for( int x = 0; x < width; x++ )
                {
                    int i = x * bytesPerPixel;
                    texture._Pixels[y * width + x] = new Color( line[i + 2], line[i + 1], line[i], 255 );
                }
            }
            return texture;
        }
    }

    #endregion
}

using System;

namespace BraveTo.SunBurn.Framework.Primitives
{
    #region Color struct

    /// <summary>
    /// 32 bit colour: R, G, B, A bytes packed with R in the lowest byte.
    /// </summary>
    public struct Color
    {
        private uint _PackedValue;

        #region Constructors

        /// <summary>Opaque colour from 0..255 channel values (clamped).</summary>
        public Color( int r, int g, int b )
            : this( r, g, b, 255 )
        {
        }

        private Color( int r, int g, int b, int a )
        {
            _PackedValue = ToByte( r ) | ( uint )ToByte( g ) << 8 | ( uint )ToByte( b ) << 16 | ( uint )ToByte( a ) << 24;
        }

        /// <summary>Colour from 0..1 channel values (clamped).</summary>
        public Color( float r, float g, float b, float a )
            : this( ToInt( r ), ToInt( g ), ToInt( b ), ToInt( a ) )
        {
        }

        /// <summary>Opaque colour from a 0..1 (r,g,b) vector.</summary>
        public Color( Vector3 rgb )
            : this( rgb.X, rgb.Y, rgb.Z, 1f )
        {
        }

        /// <summary>Colour from a 0..1 (r,g,b,a) vector.</summary>
        public Color( Vector4 rgba )
            : this( rgba.X, rgba.Y, rgba.Z, rgba.W )
        {
        }

        /// <summary>The colour's R, G, B with a new 0..255 alpha.</summary>
        public Color( Color rgb, int a )
            : this( rgb.R, rgb.G, rgb.B, a )
        {
        }

        private static byte ToByte( int value )
        {
            return ( byte )Math.Min( Math.Max( value, 0 ), 255 );
        }

        private static int ToInt( float value )
        {
            return ( int )Math.Round( Math.Min( Math.Max( value, 0f ), 1f ) * 255f );
        }

        #endregion

        #region Channels

        public byte R
        {
            get { return ( byte )_PackedValue; }
            set { _PackedValue = ( _PackedValue & 0xFFFFFF00 ) | value; }
        }

        public byte G
        {
            get { return ( byte )( _PackedValue >> 8 ); }
            set { _PackedValue = ( _PackedValue & 0xFFFF00FF ) | ( uint )value << 8; }
        }

        public byte B
        {
            get { return ( byte )( _PackedValue >> 16 ); }
            set { _PackedValue = ( _PackedValue & 0xFF00FFFF ) | ( uint )value << 16; }
        }

        public byte A
        {
            get { return ( byte )( _PackedValue >> 24 ); }
            set { _PackedValue = ( _PackedValue & 0x00FFFFFF ) | ( uint )value << 24; }
        }

        /// <summary>All four channels, R in the lowest byte, A in the highest.</summary>
        public uint PackedValue
        {
            get { return _PackedValue; }
            set { _PackedValue = value; }
        }

        #endregion

        /// <summary>(255,255,255,255)</summary>
        public static Color White
        {
            get { return new Color( 255, 255, 255 ); }
        }

        /// <summary>R, G, B as 0..1 values.</summary>
        public Vector3 ToVector3()
        {
            return new Vector3( R / 255f, G / 255f, B / 255f );
        }

        /// <summary>R, G, B, A as 0..1 values.</summary>
        public Vector4 ToVector4()
        {
            return new Vector4( R / 255f, G / 255f, B / 255f, A / 255f );
        }

        /// <summary>Blends each channel from value1 (amount 0) to value2 (amount 1).</summary>
        public static Color Lerp( Color value1, Color value2, float amount )
        {
            return new Color(
                value1.R + ( int )Math.Round( ( value2.R - value1.R ) * amount ),
                value1.G + ( int )Math.Round( ( value2.G - value1.G ) * amount ),
                value1.B + ( int )Math.Round( ( value2.B - value1.B ) * amount ),
                value1.A + ( int )Math.Round( ( value2.A - value1.A ) * amount ) );
        }
    }

    #endregion
}

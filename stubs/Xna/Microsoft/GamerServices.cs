// Stand-in for Microsoft XNA Game Studio 4.0 (Xbox 360), not served by any registry: the guide and the
// signed-in gamers. One gamer, "Player1", is signed in on PlayerIndex.One; profiles carry a blank
// 64x64 gamer picture (an uncompressed 32-bit BMP, which Texture2D.FromStream reads).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    #region Guide

    public static class Guide
    {
        /// <summary>
        /// Whether the system guide covers the game; the stand-in never shows it.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }
    }

    #endregion

    #region Gamer

    /// <summary>
    /// A gamer, known by gamertag.
    /// </summary>
    public abstract class Gamer
    {
        private static SignedInGamerCollection _SignedInGamers = new SignedInGamerCollection(
            new List<SignedInGamer> { new SignedInGamer( "Player1", PlayerIndex.One ) } );

        protected Gamer( string gamertag )
        {
            Gamertag = gamertag;
        }

        /// <summary>The gamers signed in on this console.</summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return _SignedInGamers; }
        }

        public string Gamertag { get; private set; }

        public IAsyncResult BeginGetProfile( AsyncCallback callback, object asyncState )
        {
            return CompletedAsyncResult.Complete( callback, asyncState, new GamerProfile() );
        }

        public GamerProfile EndGetProfile( IAsyncResult result )
        {
            return ( GamerProfile )( ( CompletedAsyncResult )result ).Result;
        }

        public override string ToString()
        {
            return Gamertag;
        }
    }

    /// <summary>
    /// A gamer signed in on one of the pads.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        public SignedInGamer( string gamertag, PlayerIndex playerIndex ) : base( gamertag )
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        public SignedInGamerCollection( IList<SignedInGamer> gamers ) : base( gamers )
        {
        }

        /// <summary>The gamer signed in on the pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach( SignedInGamer gamer in this )
                    if( gamer.PlayerIndex == index )
                        return gamer;
                return null;
            }
        }
    }

    #endregion

    #region GamerProfile

    public class GamerProfile
    {
        private const int PictureSize = 64;

        /// <summary>
        /// The gamer picture: a blank (grey) 64x64 image as a 32-bit uncompressed BMP.
        /// </summary>
        public Stream GetGamerPicture()
        {
            int dataSize = PictureSize * PictureSize * 4;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter( stream );
            writer.Write( ( byte )'B' );
            writer.Write( ( byte )'M' );
            writer.Write( 54 + dataSize );      // file size
            writer.Write( 0 );                  // reserved
            writer.Write( 54 );                 // offset of the pixels
            writer.Write( 40 );                 // info header size
            writer.Write( PictureSize );        // width
            writer.Write( PictureSize );        // height (bottom-up)
            writer.Write( ( short )1 );         // planes
            writer.Write( ( short )32 );        // bits per pixel
            writer.Write( 0 );                  // no compression
            writer.Write( dataSize );
            writer.Write( 2835 );               // 72 dpi
            writer.Write( 2835 );
            writer.Write( 0 );                  // colors used
            writer.Write( 0 );                  // important colors
            for( int i = 0; i < PictureSize * PictureSize; i++ )
                writer.Write( new byte[] { 128, 128, 128, 255 } );
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }

    #endregion
}

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ContentBuilding
{
    /// <summary>
    /// Writes one XNB asset (platform 'w', version 5, uncompressed) whose readers use XNA pipeline type names.
    /// </summary>
    public class XnbWriter
    {
        private readonly List<string> _Readers = new List<string>();
        private readonly MemoryStream _Body = new MemoryStream();

        /// <summary>Writer of the asset's object data.</summary>
        public BinaryWriter Data { get; private set; }

        /// <summary>Number of shared resources written after the primary object.</summary>
        public int SharedResourceCount { get; set; }

        public XnbWriter()
        {
            Data = new BinaryWriter( _Body, Encoding.UTF8 );
        }

        /// <summary>Writes an object header (1-based reader index; null reader writes 0).</summary>
        public void WriteObjectHeader( string readerTypeName )
        {
            if ( readerTypeName == null )
            {
                Write7BitEncodedInt( Data, 0 );
                return;
            }
            // The index is shifted by one because 0 is reserved for a null object.
            Write7BitEncodedInt( Data, AddReader( readerTypeName ) + 1 );
        }

        /// <summary>Lists a reader (as the pipeline lists the readers a reader uses); returns its 0-based index.</summary>
        public int AddReader( string readerTypeName )
        {
            // A repeated reader name reuses its first index, so the list holds no duplicates.
            int index = _Readers.IndexOf( readerTypeName );
            if ( index < 0 )
            {
                _Readers.Add( readerTypeName );
                index = _Readers.Count - 1;
            }
            return index;
        }

        /// <summary>Writes an object: its header, then its body.</summary>
        public void WriteObject( string readerTypeName, Action<BinaryWriter> body )
        {
            WriteObjectHeader( readerTypeName );
            body( Data );
        }

        public static void Write7BitEncodedInt( BinaryWriter writer, int value )
        {
            // Working unsigned makes a negative value end after five bytes instead of sign-filling
            // as it shifts. For example, 300 is written as 0xAC 0x02.
            uint v = (uint)value;
            while ( v >= 0x80 )
            {
                writer.Write( (byte)( v | 0x80 ) );
                v >>= 7;
            }
            writer.Write( (byte)v );
        }

        /// <summary>The whole XNB file.</summary>
        public byte[] ToArray( char platform = 'w', byte version = 5, string magic = "XNB", byte flags = 0 )
        {
            // This flush pushes buffered object data into _Body before it is copied.
            Data.Flush();
            MemoryStream content = new MemoryStream();
            BinaryWriter writer = new BinaryWriter( content, Encoding.UTF8 );
            Write7BitEncodedInt( writer, _Readers.Count );
            foreach ( string reader in _Readers )
            {
                writer.Write( reader );
                // This writes each reader's version, always 0.
                writer.Write( 0 );
            }
            Write7BitEncodedInt( writer, SharedResourceCount );
            writer.Write( _Body.ToArray() );
            writer.Flush();

            MemoryStream file = new MemoryStream();
            BinaryWriter header = new BinaryWriter( file );
            header.Write( Encoding.ASCII.GetBytes( magic ) );
            header.Write( (byte)platform );
            header.Write( version );
            header.Write( flags );
            // The 10 covers a 3-byte magic, the platform, version and flags bytes, and this 4-byte
            // size. For example, 20 content bytes give 30.
            header.Write( (uint)( 10 + content.Length ) );
            if ( ( flags & 0x80 ) != 0 )
                header.Write( (uint)content.Length );  // the size it would have uncompressed
            header.Write( content.ToArray() );
            header.Flush();
            return file.ToArray();
        }
    }

    /// <summary>
    /// Writes a content database (.xdb): format byte, count, then (name, offset, size, hash) entries;
    /// at an entry's offset a deflate stream holds an int size and the XNB asset.
    /// </summary>
    public static class XdbWriter
    {
        public static void Write( string path, IDictionary<string, byte[]> assets )
        {
            var blobs = new List<KeyValuePair<string, byte[]>>();
            foreach ( KeyValuePair<string, byte[]> asset in assets )
            {
                MemoryStream packed = new MemoryStream();
                // The packed stream is left open so it can be read after the deflate stream is
                // disposed. Disposing it here also flushes the compressed tail.
                using ( DeflateStream deflate = new DeflateStream( packed, CompressionLevel.Optimal, true ) )
                using ( BinaryWriter writer = new BinaryWriter( deflate ) )
                {
                    writer.Write( asset.Value.Length );
                    writer.Write( asset.Value );
                }
                // Names are lowercased with backslash separators. Two keys that normalize alike
                // produce two entries with the same name.
                string name = asset.Key.ToLowerInvariant().Replace( '/', '\\' );
                blobs.Add( new KeyValuePair<string, byte[]>( name, packed.ToArray() ) );
            }

            MemoryStream index = new MemoryStream();
            BinaryWriter indexWriter = new BinaryWriter( index, Encoding.UTF8 );
            foreach ( var blob in blobs )
            {
                indexWriter.Write( blob.Key );
                indexWriter.Write( 0 );
                indexWriter.Write( 0 );
                indexWriter.Write( 0 );
            }
            // The index was first written with zero placeholders so its length could be measured.
            // Strings and fixed 4-byte ints keep the same size, so data starts here. For example,
            // one entry "a" takes 2 + 12 bytes, giving offset 19.
            int offset = 1 + 4 + (int)index.Length;

            using ( BinaryWriter file = new BinaryWriter( File.Create( path ), Encoding.UTF8 ) )
            {
                file.Write( (byte)1 );
                file.Write( blobs.Count );
                foreach ( var blob in blobs )
                {
                    file.Write( blob.Key );
                    file.Write( offset );
                    file.Write( blob.Value.Length );
                    file.Write( Hash( blob.Value ) );
                    offset += blob.Value.Length;
                }
                foreach ( var blob in blobs )
                    file.Write( blob.Value );
            }
        }

        /// <summary>FNV-1a hash of an entry's stored bytes.</summary>
        public static int Hash( byte[] data )
        {
            uint hash = 2166136261;
            foreach ( byte b in data )
                hash = ( hash ^ b ) * 16777619;
            // The cast keeps the bits, so the result may be negative.
            return (int)hash;
        }
    }
}

// Stand-in for Microsoft XNA Game Studio 4.0 (Xbox 360), not served by any registry: the storage device
// and its containers. A container is a folder on disk: <root>/<container name>, the root being the
// XNA_STORAGE environment variable, else "Storage" in the current folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    #region StorageDevice

    /// <summary>
    /// The device the player picks to save on; the selector picks the one disk at once.
    /// </summary>
    public class StorageDevice
    {
        private StorageDevice()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }

        public static IAsyncResult BeginShowSelector( AsyncCallback callback, object state )
        {
            return CompletedAsyncResult.Complete( callback, state, new StorageDevice() );
        }

        public static StorageDevice EndShowSelector( IAsyncResult result )
        {
            return ( StorageDevice )( ( CompletedAsyncResult )result ).Result;
        }

        public IAsyncResult BeginOpenContainer( string displayName, AsyncCallback callback, object state )
        {
            string root = Environment.GetEnvironmentVariable( "XNA_STORAGE" );
            if( string.IsNullOrEmpty( root ) )
                root = Path.Combine( Directory.GetCurrentDirectory(), "Storage" );
            return CompletedAsyncResult.Complete( callback, state, new StorageContainer( Path.Combine( root, displayName ) ) );
        }

        public StorageContainer EndOpenContainer( IAsyncResult result )
        {
            return ( StorageContainer )( ( CompletedAsyncResult )result ).Result;
        }
    }

    #endregion

    #region StorageContainer

    /// <summary>
    /// A named container of files, kept in a folder.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        private string _Folder;

        public StorageContainer( string folder )
        {
            _Folder = folder;
            Directory.CreateDirectory( folder );
        }

        public bool FileExists( string file )
        {
            return File.Exists( Path.Combine( _Folder, file ) );
        }

        public void DeleteFile( string file )
        {
            File.Delete( Path.Combine( _Folder, file ) );
        }

        public Stream CreateFile( string file )
        {
            return File.Create( Path.Combine( _Folder, file ) );
        }

        public Stream OpenFile( string file, FileMode fileMode )
        {
            return File.Open( Path.Combine( _Folder, file ), fileMode );
        }

        public void Dispose()
        {
        }
    }

    #endregion
}

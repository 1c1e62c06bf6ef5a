using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraveTo.SunBurn.Framework.Core;

namespace BraveTo.SunBurn.Framework.Content
{
    /// <summary>
    /// Basic content database for loading game-related content from an XDB database file stored in the title device.
    /// Caches loaded resources, owns disposable resources until unloaded, and releases changed resources on refresh.
    /// </summary>
    public class ContentDatabase : Core.IUnloadable
    {
        /// <summary>
        /// Where an asset's compressed data starts in the .xdb file, its size, and a hash that
        /// Refresh compares to detect changed data.
        /// </summary>
        protected struct AssetDatabaseEntry
        {
            public int Offset;
            public int Size;
            public int Hash;

            public AssetDatabaseEntry(int offset, int size, int hash)
            {
                this.Offset = offset;
                this.Size = size;
                this.Hash = hash;
            }
        }

        protected Dictionary<string, AssetDatabaseEntry> AssetDatabaseEntries { get; private set; }
    
        private string databaseFileName;
        private Dictionary<string, object> cachedResources = new Dictionary<string, object>();
        private List<IDisposable> ownedResources = new List<IDisposable>();
    
        public ContentDatabase(string databaseFile)
        {
            // The extension is appended here, so callers pass the name without ".xdb".
            this.databaseFileName = databaseFile + ".xdb";
            this.AssetDatabaseEntries = new Dictionary<string, AssetDatabaseEntry>();
            this.ReadAssetDatabaseEntries();
        }

        /// <summary>
        /// Immediately releases (IDisposable.Dispose) resources held in the resource cache.
        /// </summary>
        public virtual void Unload()
        {
            // Only owned resources are disposed. Non-disposable cached objects are just dropped,
            // and the next Load reads them again.
            foreach (var resource in this.ownedResources)
            {
                if (resource != null)
                    resource.Dispose();
            }
            this.cachedResources.Clear();
            this.ownedResources.Clear();
        }

        public virtual void AssignOwnership(IDisposable resource)
        {
            // Each resource is kept once, so Unload disposes it once even when both ReadObject and
            // Load assign it.
            if (!this.ownedResources.Contains(resource))
                this.ownedResources.Add(resource);
        }

        /// <summary>
        /// Rereads the asset database and removes cached resources whose data has changed.
        /// </summary>
        public virtual void Refresh()
        {
            // keep the old dictionary around for reference...
            Dictionary<string, AssetDatabaseEntry> currententries = this.AssetDatabaseEntries;

            // start from scratch when refreshing...
            this.AssetDatabaseEntries = new Dictionary<string, AssetDatabaseEntry>();
            // This clears and fills the new dictionary, leaving currententries untouched for
            // comparison.
            this.ReadAssetDatabaseEntries();

            // only release cached resources that have actually changed...
            foreach (KeyValuePair<string, AssetDatabaseEntry> kvp in currententries)
            {
                AssetDatabaseEntry newentry;
                // Only assets present in both versions with differing hashes are evicted. Assets
                // removed from the database stay cached.
                if (this.AssetDatabaseEntries.TryGetValue(kvp.Key, out newentry))
                {
                    int oldhash = kvp.Value.Hash;
                    int newhash = newentry.Hash;
                    // if the hash has changed we should refresh it...
                    if (oldhash != newhash)
                    {
                        // only if it's actually being held...
                        object objecttoremove;
                        if (this.cachedResources.TryGetValue(kvp.Key, out objecttoremove))
                        {
                            // if a single file contains multiple entries, make sure all entries related to the
                            // hash code are marked as 'out of date'...
                            var ownerkeys = this.cachedResources.Where(cached => cached.Value == objecttoremove).ToList();
                            // ToList snapshots the matches so the dictionary is not modified while
                            // being enumerated. Evicted objects are not disposed here; they stay
                            // owned until Unload.
                            foreach (var key in ownerkeys)
                                this.cachedResources.Remove(key.Key);
                        }
                    }
                }
            }
            // the next time the resource is loaded, Load will do the actual refresh...
        }

        private string GetAssetPath(string assetName)
        {
            // Lower-casing and replacing '/' with '\' make, for example, "Models/Ship" and
            // "models\ship" produce the same key. Database entry names must be stored in this
            // form.
            return Platform.Instance.SystemDevice.Path.GetAbsolutePath(assetName).ToLower().Replace('/', '\\');
        }

        /// <summary>
        /// Loads a read-only managed resource. Due to caching and lifetime, the resource must not be modified or disposed.
        /// </summary>
        /// <typeparam name="T">Type of the resource to load.</typeparam>
        /// <param name="assetName">Name of the resource to load.</param>
        /// <returns></returns>
        public virtual T Load<T>(string assetName)
        {
            // resource is already cached...
            object loadedobject;
            // The name as given is tried first, so repeated loads skip the path work.
            if (this.cachedResources.TryGetValue(assetName, out loadedobject))
                return (T)loadedobject;

            // resource is not cached, but it's asset path already is..
            string lowercaseassetname = this.GetAssetPath(assetName);
            // Another spelling of an already-loaded asset reuses the same object.
            if (this.cachedResources.TryGetValue(lowercaseassetname, out loadedobject))
            {
                // add the cache entry under the specified asset name...
                this.cachedResources[assetName] = loadedobject;
                return (T)loadedobject;
            }

            // asset is not cached, load it from the input stream...
            T assetobject;
            // OpenStream returns an in-memory copy, so the database file is already closed when
            // ReadAsset runs.
            using (Stream inputstream = this.OpenStream(lowercaseassetname))
            {
                assetobject = this.ReadAsset<T>(inputstream, lowercaseassetname);
            }

            // cache with specified name and with the file system's name...
            this.cachedResources[assetName] = assetobject;
            // Both keys hold the same object. Refresh removes every key holding it.
            this.cachedResources[lowercaseassetname] = this.cachedResources[assetName];

            // manage as disposable resource if supported...
            IDisposable disposable = assetobject as IDisposable;
            if (disposable != null)
                this.AssignOwnership(disposable);

            return assetobject;
        }

        protected virtual void ReadAssetDatabaseEntries()
        {
            this.AssetDatabaseEntries.Clear();

            // Layout: a format version byte, an Int32 asset count, then for each asset a
            // length-prefixed name and Int32 offset, size and hash.
            using (Stream databasestream = Platform.Instance.TitleDevice.OpenFile(this.databaseFileName))
            {
                // no entries in the database file..
                if (databasestream.Length <= 0)
                    return;

                using (BinaryReader reader = new BinaryReader(databasestream))
                {
                    // Read only to advance past it.
                    reader.ReadByte(); // format version...
                    int assetcount = reader.ReadInt32(); // asset count...
                    for (int i = 0; i < assetcount; i++)
                    {
                        string assetname = reader.ReadString();
                        int assetoffset = reader.ReadInt32();
                        int assetsize = reader.ReadInt32();
                        int assethash = reader.ReadInt32();

                        // A repeated name keeps its last entry instead of throwing.
                        this.AssetDatabaseEntries[assetname] = new AssetDatabaseEntry(assetoffset, assetsize, assethash);
                    }
                }
            }
        }

        protected virtual Stream OpenStream(string assetName)
        {
            AssetDatabaseEntry assetentry;
            // Load passes the normalised path, so entry names must match that form exactly.
            if (!this.AssetDatabaseEntries.TryGetValue(assetName, out assetentry))
                throw new Exception(String.Format("Content database does not contain an asset named '{0}'.", assetName));

            // open a stream to the actual game data file...
            using (Stream internalstream = Platform.Instance.TitleDevice.OpenFile(this.databaseFileName))
            {
                // set the position of the stream to the beginning of the requested data...
                internalstream.Position = assetentry.Offset;

                using (Stream subdatainputstream = Platform.Instance.SystemDevice.CreateCompressionStream(internalstream, false, true, false))
                {
                    using (BinaryReader reader = new BinaryReader(subdatainputstream))
                    {
                        // The decompressed data starts with an Int32 length followed by that many
                        // bytes. ReadBytes returns fewer if the stream ends early.
                        int datasize = reader.ReadInt32();
                        byte[] contentdata = reader.ReadBytes(datasize);
                        // Copying the data into memory lets the file and decompression streams be
                        // closed before returning.
                        return new MemoryStream(contentdata, false);
                    }
                }
            }
        }

        protected virtual T ReadAsset<T>(Stream stream, string assetName)
        {
            using (XnbFormatReader reader = new XnbFormatReader(stream, this, assetName))
            {
                return reader.ReadAsset<T>();
            }
        }
    }
}

/*
 * Base binary reader that content type readers decode assets from. It carries the owning
 * ContentDatabase, the main asset's name and directory, and a list of shared-resource fixups
 * collected during the read. ReadObject runs a ContentTypeReader either directly or through the
 * platform's MainThreadWorkDispatcher, then passes any IDisposable result to the database, whose
 * Unload disposes it. ReadExternalReference turns a stored relative name into a database Load.
 * ReadSharedResource only records an index and a callback, and nothing in this class invokes them.
 * The remaining helpers read fixed-layout primitives field by field in initializer order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content
{
    public abstract class ContentBinaryReader : BinaryReader
    {
        /// <summary>
        /// Pairs a shared-resource index read from the stream with the callback that should receive
        /// the resolved object; the callback takes object so records for different T fit in one
        /// list.
        /// </summary>
        public struct SharedResourceFixupCallbackRecord
        {
            public Action<object> FixupCallback;

            public int SharedResourceIndex;
        }

        /// <summary>
        /// May be null; ReadObject then leaves disposal to the caller, and ReadExternalReference
        /// throws for any non-empty name.
        /// </summary>
        public ContentDatabase ParentContentDatabase { get; private set; }
        /// <summary>
        /// Directory part of the main asset name, computed once here and used as the base that
        /// relative external-reference names are combined with.
        /// </summary>
        public string MainAssetPath { get; private set; }
        public string MainAssetName { get; private set; }
        /// <summary>
        /// Filled in stream order by ReadSharedResource and not consumed anywhere in this class.
        /// </summary>
        public List<SharedResourceFixupCallbackRecord> SharedResourceFixupCallbacks { get; private set; }
    
        public ContentBinaryReader(Stream stream, ContentDatabase parentcontentdatabase, string mainassetname)
            : base(stream)
        {
            this.ParentContentDatabase = parentcontentdatabase;
            this.MainAssetPath = Platform.Instance.SystemDevice.Path.GetDirectoryName(mainassetname);
            this.MainAssetName = mainassetname;
            this.SharedResourceFixupCallbacks = new List<SharedResourceFixupCallbackRecord>();
        }

        public T ReadObject<T>(ContentTypeReader typeReader)
        {
            T result = default(T);
            // Background-capable readers run on the calling thread; others run through the
            // main-thread dispatcher and assign result from the closure, so result stays
            // default(T) unless that delegate has run by the time Invoke returns.
            if (typeReader.SupportsBackgroundLoading)
            {
                result = (T)typeReader.Read(this);
            }
            else
            {
                Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(new TaskMethodDelegate(() =>
                {
                    result = (T)typeReader.Read(this);
                }));
            }

            // Ownership is recorded only for IDisposable results; AssignOwnership ignores a
            // resource already in its list, so the same object read twice is disposed once.
            if (this.ParentContentDatabase != null)
            {
                IDisposable disposable = result as IDisposable;
                if (disposable != null)
                {
                    this.ParentContentDatabase.AssignOwnership(disposable);
                }
            }

            return result;
        }

        public T ReadExternalReference<T>()
        {
            // The name is a length-prefixed string; an empty name means no reference and yields
            // default(T) even when there is no parent database.
            string assetname = this.ReadString();
            if (string.IsNullOrEmpty(assetname))
            {
                return default(T);
            }
            if (this.ParentContentDatabase == null)
            {
                throw new Exception("Cannot read external asset references unless a parent content database is provided.");
            }
            // Stored names are relative to the main asset's directory; Load caches by name, so
            // repeated references to the same combined name reuse the cached object.
            assetname = Platform.Instance.SystemDevice.Path.Combine(this.MainAssetPath, assetname);
            return this.ParentContentDatabase.Load<T>(assetname);
        }

        public void ReadSharedResource<T>(Action<T> fixupcallback)
        {
            SharedResourceFixupCallbackRecord sharedResourceFixupCallbackRecord;
            // The index is 7-bit encoded; nothing is resolved here, and the callback fires only if
            // something later processes the list.
            sharedResourceFixupCallbackRecord.SharedResourceIndex = this.Read7BitEncodedInt();
            // The wrapper casts the resolved object to T, so an object of another type throws
            // InvalidCastException at fixup time, not now.
            sharedResourceFixupCallbackRecord.FixupCallback = ((object v) => fixupcallback((T)v));
            this.SharedResourceFixupCallbacks.Add(sharedResourceFixupCallbackRecord);
        }

        /// <summary>
        /// Exposes BinaryReader's variable-length integer decoding: 7 bits per byte, low bits
        /// first, high bit set on every byte but the last, so 300 is stored as 0xAC 0x02.
        /// </summary>
        public int Read7BitEncodedInt()
        {
            return base.Read7BitEncodedInt();
        }

        /// <summary>
        /// Fields are read in initializer order, X then Y, each a 4-byte little-endian float, 8
        /// bytes in all.
        /// </summary>
        public Vector2 ReadVector2()
        {
            return new Vector2
            {
                X = base.ReadSingle(),
                Y = base.ReadSingle()
            };
        }

        public Vector3 ReadVector3()
        {
            return new Vector3
            {
                X = base.ReadSingle(),
                Y = base.ReadSingle(),
                Z = base.ReadSingle()
            };
        }

        /// <summary>
        /// 16 bytes in X, Y, Z, W order; ReadQuaternion uses the same layout.
        /// </summary>
        public Vector4 ReadVector4()
        {
            return new Vector4
            {
                X = base.ReadSingle(),
                Y = base.ReadSingle(),
                Z = base.ReadSingle(),
                W = base.ReadSingle()
            };
        }

        /// <summary>
        /// Four single bytes in R, G, B, A order.
        /// </summary>
        public Color ReadColor()
        {
            return new Color
            {
                R = base.ReadByte(),
                G = base.ReadByte(),
                B = base.ReadByte(),
                A = base.ReadByte()
            };
        }

        /// <summary>
        /// 16 bytes: the normal's X, Y and Z, then D.
        /// </summary>
        public Plane ReadPlane()
        {
            return new Plane
            {
                Normal = this.ReadVector3(),
                D = base.ReadSingle()
            };
        }

        /// <summary>
        /// 16 bytes: the center's X, Y and Z, then the radius.
        /// </summary>
        public BoundingSphere ReadBoundingSphere()
        {
            return new BoundingSphere
            {
                Center = this.ReadVector3(),
                Radius = base.ReadSingle()
            };
        }

        /// <summary>
        /// 24 bytes: the Min corner, then the Max corner.
        /// </summary>
        public BoundingBox ReadBoundingBox()
        {
            return new BoundingBox
            {
                Min = this.ReadVector3(),
                Max = this.ReadVector3()
            };
        }

        public Quaternion ReadQuaternion()
        {
            return new Quaternion
            {
                X = base.ReadSingle(),
                Y = base.ReadSingle(),
                Z = base.ReadSingle(),
                W = base.ReadSingle()
            };
        }

        /// <summary>
        /// 64 bytes read row by row, M11 through M44, matching the initializer order.
        /// </summary>
        public Matrix ReadMatrix()
        {
            return new Matrix
            {
                M11 = base.ReadSingle(),
                M12 = base.ReadSingle(),
                M13 = base.ReadSingle(),
                M14 = base.ReadSingle(),
                M21 = base.ReadSingle(),
                M22 = base.ReadSingle(),
                M23 = base.ReadSingle(),
                M24 = base.ReadSingle(),
                M31 = base.ReadSingle(),
                M32 = base.ReadSingle(),
                M33 = base.ReadSingle(),
                M34 = base.ReadSingle(),
                M41 = base.ReadSingle(),
                M42 = base.ReadSingle(),
                M43 = base.ReadSingle(),
                M44 = base.ReadSingle()
            };
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;

namespace BraveTo.SunBurn.Framework.Content
{
    /// <summary>
    /// Provides a means of interpreting xna game studio 4.0 xnb data.
    /// </summary>
    public partial class XnbFormatReader : ContentBinaryReader
    {
        /// <summary>
        /// These are filled by ReadAsset in header order. Stored reader indexes refer to them
        /// starting at one.
        /// </summary>
        ContentTypeReader[] readers;

        public XnbFormatReader(Stream stream, ContentDatabase parentcontentdatabase, string mainassetname)
            : base(stream, parentcontentdatabase, mainassetname)
        {

        }


        /// <summary>
        /// Skips the reader-index prefix that comes before a typed object without resolving a
        /// reader.
        /// </summary>
        public void AdvancePastReadObjectHeader()
        {
            Read7BitEncodedInt();
        }


        /// <summary>
        /// An index of 0 marks a null object, and default(T) is returned. Any other value n selects
        /// readers[n - 1].
        /// </summary>
        public T ReadObject<T>()
        {
            int readerindex = Read7BitEncodedInt();
            if (readerindex <= 0)
                return default(T);

            if (readers == null)
                throw new Exception("Can only call ReadObject() after calling ReadAsset()."); //use readasset

            return ReadObject<T>(readers[readerindex - 1]);
        }


        public T ReadRawObject<T>()
        {
            return ReadRawObject<T>(typeof(T));
        }


        /// <summary>
        /// Used for objects stored with no index prefix. It takes the first reader whose ReturnType
        /// matches exactly, and it requires ReadAsset to have filled readers.
        /// </summary>
        public T ReadRawObject<T>(Type type)
        {
            //find the reader for the specified type
            foreach (ContentTypeReader reader in readers)
            {
                if (reader.ReturnType == type)
                {
                    return ReadObject<T>(reader);
                }
            }

            throw new Exception(String.Format("Cannot find a content reader for type '{0}'.",
                type.Name));
        }


        /// <summary>
        /// The header is three magic bytes, a platform byte, a version byte, a flags byte, then a
        /// uint32 file size. A second uint32 follows only when the compressed flag is set. The
        /// whole header is consumed before any validation.
        /// </summary>
        public T ReadAsset<T>()
        {
            //use the binary reader directly because we need the magic
            XnbFormatReader binaryreader = this;

            //read 'xnb'
            char magicx = (char)binaryreader.ReadByte();
            char magicn = (char)binaryreader.ReadByte();
            char magicb = (char)binaryreader.ReadByte();

            //platform (w, m, i, x, [ps3 unsupported])
            char platform = (char)binaryreader.ReadByte();

            //version support
            byte readerversion = binaryreader.ReadByte();

            //flags
            byte flags = binaryreader.ReadByte();
            bool isCompressed = (flags & 0x80) != 0;

            //size
            int filesize = (int) binaryreader.ReadUInt32();
            if (isCompressed)
            {
                //compressed size
                int compressedSize = (int) binaryreader.ReadUInt32();
            }

            // Only uncompressed Windows xnb files at version 5 are accepted. Each check throws
            // instead of returning a partial asset.
            if (magicx != 'X' || magicn != 'N' || magicb != 'B')
                throw new Exception("Asset is not a valid xnb file.");

            if (platform != 'w')
                throw new Exception("Asset is not compiled for the Windows platform.");

            if (readerversion != 5)
                throw new Exception("Asset is the wrong version.");

            if (isCompressed)
                throw new Exception("Asset is compressed; only uncompressed xnb files are supported.");

            //read through the readers
            int readerscount = Read7BitEncodedInt();
            readers = new ContentTypeReader[readerscount];
            for (int i = 0; i < readerscount; i++)
            {
                string type = ReadString();
                // The stored reader names are rewritten into type names that Type.GetType can
                // resolve here.
                string userreadertypename = ConvertFromDeclaredToUserDefinedTypeName(type);

                Type usertype = Type.GetType(userreadertypename);

                if (usertype == null)
                {
                    //failsafe check for lazy types because resharper needs the declaration for compiling
                    if (userreadertypename.Contains("EnumReader"))
                    {
                        usertype = Type.GetType("BraveTo.SunBurn.Framework.Content.Readers.Int32Reader");
                    }

                    //failsafe for reflective type names
                    if (userreadertypename.Contains("ReflectiveReader"))
                    {
                        throw new Exception("Reading content types via reflection is not supported. Please ensure " +
                            "all types written by the content pipeline use a ContentTypeWriter class.");
                    }

                    //still null?
                    if (usertype == null)
                    {
                        throw new Exception(
                            String.Format("Unable to find content type reader '{0}'.", userreadertypename));
                    }
                }

                // Each reader type needs a public parameterless constructor.
                readers[i] = (ContentTypeReader)Activator.CreateInstance(usertype);

                // Each reader entry is followed by an int32 version. It is consumed so the next
                // entry starts in the right place.
                int versionnumber = ReadInt32();
            }

            //shared resources
            int sharedResourceCount = Read7BitEncodedInt();

            object[] sharedResources = new object[sharedResourceCount];

            // The primary asset comes before the shared resources in the stream, so it is read
            // first.
            object primaryAssetObject = ReadObject<object>();

            for (int i = 0; i < sharedResourceCount; i++)
            {
                sharedResources[i] = ReadObject<object>();
            }

            //fixups
            foreach (SharedResourceFixupCallbackRecord fixupRecord in SharedResourceFixupCallbacks)
            {
                if (fixupRecord.SharedResourceIndex > 0)
                {
                    fixupRecord.FixupCallback(sharedResources[fixupRecord.SharedResourceIndex - 1]);
                }
                else
                {
                    //call back with null object
                    fixupRecord.FixupCallback(null);
                }
            }

            return (T)primaryAssetObject;
        }


        string ConvertFromDeclaredToUserDefinedTypeName(string typename)
        {
            // Parses the generic structure, shifts each name, and rebuilds the bracketed form.
            Typereference root = new Typereference();
            root.ExtractTypes(typename);

            return root.ReassembleTypeName();
        }


        /// <summary>
        /// part of the pipeline api, meant to extract readers even though reflection isn't allowed,
        /// but still missing/incomplete on a number of important preconstructed readers, which
        /// we do by shifting names around.
        /// </summary>
        class Typereference
        {
            public string Name = string.Empty;
            public List<Typereference> Subtypes = new List<Typereference>();

            public void ExtractTypes(string typename)
            {
                //extract any subtype typing that was there
                int typeStart = typename.IndexOf("[[");
                int typeEnd = typename.LastIndexOf("]]");

                if (typeStart < 0 || typeEnd < 0)
                {
                    //leaf node, no types
                    Name = ShiftPipelineNameToUserReflectiveSpace(typename);
                }
                else
                {
                    //found subtype, store it and strip it from the type name
                    string reassembledTypename = typename.Substring(0, typeStart) + "{0}" +
                        typename.Substring(typeEnd + 2, typename.Length - typeEnd - 2);

                    Name = ShiftPipelineNameToUserReflectiveSpace(reassembledTypename);

                    //split off the ','s and test for additional children
                    string types = typename.Substring(typeStart + 1, typeEnd - typeStart);

                    List<string> subtypenames = new List<string>();
                    ExtractNextTypename(types, subtypenames); //gets the names with the dimension commas

                    foreach (string type in subtypenames) //process all subtypes
                    {
                        Typereference newtype = new Typereference();
                        newtype.ExtractTypes(type);

                        Subtypes.Add(newtype);
                    }
                }
            }

            /// <summary>
            /// Arguments are joined as "[[x],[y]]" and passed into Name. For example, Name "L`2{0}"
            /// with arguments x and y gives "L`2[[x],[y]]". A leaf returns Name unchanged.
            /// </summary>
            public string ReassembleTypeName() //uses the reflective namespace names
            {
                string subtypelist = string.Empty;
                foreach (Typereference subtype in Subtypes)
                {
                    if (string.IsNullOrEmpty(subtypelist))
                        subtypelist = string.Format("[{0}", subtype.ReassembleTypeName());
                    else
                        subtypelist = string.Format("{0}],[{1}", subtypelist, subtype.ReassembleTypeName());
                }

                if (!string.IsNullOrEmpty(subtypelist))
                    subtypelist = string.Format("[{0}]]", subtypelist);

                return string.Format(Name, subtypelist);
            }
        }
    }
}

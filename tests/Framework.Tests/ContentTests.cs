using System;
using System.Collections.Generic;
using System.IO;
using BraveTo.SunBurn.Framework.Audio;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using ContentBuilding;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Reads two shared resources (indices 2 then 1) and one null reference (index 0) into an array.
    /// </summary>
    public class SharedTripleReader : ContentTypeReader<string[]>
    {
        public override bool SupportsBackgroundLoading { get { return true; } }

        public override object Read( ContentBinaryReader input )
        {
            // Starts each slot at "unset" so that a fixup which never fires shows up in the
            // result.
            string[] result = { "unset", "unset", "unset" };
            for ( int i = 0; i < 3; i++ )
            {
                // Copies the loop variable because the fixups run later, after the loop has moved
                // on. Capturing i directly would leave it at 3 and write past the array.
                int slot = i;
                // Index 0 is a null reference. Its fixup is still called, with null, so the third
                // slot must end up null rather than "unset".
                input.ReadSharedResource<string>( v => result[slot] = v );
            }
            return result;
        }
    }

    public class ContentTests
    {
        #region Asset writing

        /// <summary>
        /// Reader names are written as XNA type names. The framework has to map them to its own
        /// readers.
        /// </summary>
        public const string Reader = "Microsoft.Xna.Framework.Content.";
        public const string XnaAssembly = ", Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
        public const string Mscorlib = ", mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

        /// <summary>An XNB asset: one object of the reader, plus readers listed for raw items.</summary>
        public static byte[] Xnb( string reader, Action<BinaryWriter> body, params string[] listedReaders )
        {
            // Only the top-level object gets a reader header here. Raw items inside the body
            // (array elements, list items) still need their reader in the table, which is why
            // callers list them.
            XnbWriter xnb = new XnbWriter();
            xnb.WriteObject( reader, body );
            foreach ( string listed in listedReaders )
                xnb.AddReader( listed );
            return xnb.ToArray();
        }

        /// <summary>Writes a database into the title device's Content folder and opens it.</summary>
        public static ContentDatabase Database( string name, Dictionary<string, byte[]> assets )
        {
            // The database is opened by name only, so the file must sit in the Content folder next
            // to the test binaries.
            string folder = Path.Combine( AppContext.BaseDirectory, "Content" );
            Directory.CreateDirectory( folder );
            // Writing the same name again overwrites the file on disk. The refresh test relies on
            // this to change assets under an open database.
            XdbWriter.Write( Path.Combine( folder, name + ".xdb" ), assets );
            return new ContentDatabase( name );
        }

        static void WriteTexture( BinaryWriter w, params byte[][] levels )
        {
            // Color format, width 2, height 1, then the level count. Each level is
            // length-prefixed. At 4 bytes per pixel, level 0 of 2x1 is 8 bytes and level 1 of 1x1
            // is 4 bytes.
            w.Write( (int)SurfaceFormat.Color );
            w.Write( 2 );
            w.Write( 1 );
            w.Write( levels.Length );
            foreach ( byte[] level in levels )
            {
                w.Write( level.Length );
                w.Write( level );
            }
        }

        static void WriteRectangles( XnbWriter xnb, params Rectangle[] rectangles )
        {
            // The list is written as a nested object with its own reader index. Its rectangles are
            // raw, so RectangleReader must also be listed.
            xnb.WriteObject( Reader + "ListReader`1[[Microsoft.Xna.Framework.Rectangle" + XnaAssembly + "]]", w =>
            {
                w.Write( rectangles.Length );
                foreach ( Rectangle r in rectangles )
                {
                    w.Write( r.X ); w.Write( r.Y ); w.Write( r.Width ); w.Write( r.Height );
                }
            } );
        }

        #endregion


        #region Job 1: loading, caching, unknown names

        public static IEnumerable<object[]> Values()
        {
            // Each entry is the reader name suffix, the body writer and the value the load must
            // equal.
            yield return new object[] { "Int32Reader", (Action<BinaryWriter>)( w => w.Write( -7 ) ), -7 };
            yield return new object[] { "SingleReader", (Action<BinaryWriter>)( w => w.Write( 2.5f ) ), 2.5f };
            yield return new object[] { "BooleanReader", (Action<BinaryWriter>)( w => w.Write( true ) ), true };
            yield return new object[] { "CharReader", (Action<BinaryWriter>)( w => w.Write( 'q' ) ), 'q' };
            yield return new object[] { "StringReader", (Action<BinaryWriter>)( w => w.Write( "hello" ) ), "hello" };
            yield return new object[] { "Vector2Reader", (Action<BinaryWriter>)( w => { w.Write( 1f ); w.Write( 2f ); } ), new Vector2( 1, 2 ) };
            yield return new object[] { "Vector3Reader", (Action<BinaryWriter>)( w => { w.Write( 1f ); w.Write( 2f ); w.Write( 3f ); } ), new Vector3( 1, 2, 3 ) };
            yield return new object[] { "Vector4Reader", (Action<BinaryWriter>)( w => { w.Write( 1f ); w.Write( 2f ); w.Write( 3f ); w.Write( 4f ); } ), new Vector4( 1, 2, 3, 4 ) };
            yield return new object[] { "QuaternionReader", (Action<BinaryWriter>)( w => { w.Write( 1f ); w.Write( 2f ); w.Write( 3f ); w.Write( 4f ); } ), new Quaternion( 1, 2, 3, 4 ) };
            yield return new object[] { "PlaneReader", (Action<BinaryWriter>)( w => { w.Write( 0f ); w.Write( 1f ); w.Write( 0f ); w.Write( -5f ); } ), new Plane( 0, 1, 0, -5 ) };
            // Color bytes are read in R, G, B, A order.
            yield return new object[] { "ColorReader", (Action<BinaryWriter>)( w => w.Write( new byte[] { 10, 20, 30, 40 } ) ), new Color { R = 10, G = 20, B = 30, A = 40 } };
            yield return new object[] { "RectangleReader", (Action<BinaryWriter>)( w => { w.Write( 1 ); w.Write( 2 ); w.Write( 3 ); w.Write( 4 ); } ), new Rectangle( 1, 2, 3, 4 ) };
            yield return new object[] { "BoundingSphereReader", (Action<BinaryWriter>)( w => { w.Write( 1f ); w.Write( 2f ); w.Write( 3f ); w.Write( 9f ); } ), new BoundingSphere { Center = new Vector3( 1, 2, 3 ), Radius = 9 } };
            yield return new object[] { "BoundingBoxReader", (Action<BinaryWriter>)( w => { for ( int i = 0; i < 6; i++ ) w.Write( (float)i ); } ), new BoundingBox { Min = new Vector3( 0, 1, 2 ), Max = new Vector3( 3, 4, 5 ) } };
            yield return new object[] { "MatrixReader", (Action<BinaryWriter>)( w => { for ( int i = 1; i <= 16; i++ ) w.Write( (float)i ); } ), new Matrix( 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 ) };
            yield return new object[] { "TimeSpanReader", (Action<BinaryWriter>)( w => w.Write( 12345L ) ), new TimeSpan( 12345L ) };
            // The ticks sit in the low bits and the kind in the top two. Setting bit 62 must come
            // back as a UTC DateTime with the same ticks.
            yield return new object[] { "DateTimeReader", (Action<BinaryWriter>)( w => w.Write( (ulong)630000000000000000L | ( 1UL << 62 ) ) ), new DateTime( 630000000000000000L, DateTimeKind.Utc ) };
            // A uint element count followed by raw ints. Raw elements are why Int32Reader is
            // listed for every asset.
            yield return new object[] { "ArrayReader`1[[System.Int32" + Mscorlib + "]]", (Action<BinaryWriter>)( w => { w.Write( 2u ); w.Write( 5 ); w.Write( 6 ); } ), new[] { 5, 6 } };
        }

        [Fact]
        public void LoadsEveryKindOfValueAndCachesItUnderBothNames()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                var assets = new Dictionary<string, byte[]>();
                int n = 0;
                foreach ( object[] value in Values() )
                    assets["Values/V" + n++] = Xnb( Reader + value[0], (Action<BinaryWriter>)value[1], Reader + "Int32Reader" );
                ContentDatabase db = Database( "Job1Values", assets );

                n = 0;
                foreach ( object[] value in Values() )
                {
                    object loaded = db.Load<object>( "Values/V" + n );
                    Assert.Equal( value[2], loaded );
                    // A second load returns the cached instance, not a fresh read.
                    Assert.Same( loaded, db.Load<object>( "Values/V" + n ) );
                    // Names are normalized before lookup. The case is lowered, separators are
                    // unified and ".." is resolved, so "values\other\..\v0" finds the same entry
                    // as "Values/V0".
                    Assert.Same( loaded, db.Load<object>( "values\\other\\..\\v" + n++ ) );
                }

                // Assert.Throws requires the exact Exception type, not a subclass.
                Exception error = Assert.Throws<Exception>( () => db.Load<object>( "Values/Missing" ) );
                // The message shows the normalized name, not the one passed in.
                Assert.Equal( "Content database does not contain an asset named 'values\\missing'.", error.Message );
            }
        }

        #endregion


        #region Job 2: headers and reader names

        /// <summary>
        /// Arguments are the magic, the platform character, the version byte and, optionally, the
        /// flags. Each row breaks exactly one header field or names a refused reader.
        /// </summary>
        [Theory]
        [InlineData( "XNC", 'w', 5, "Int32Reader", "Asset is not a valid xnb file." )]
        [InlineData( "XNB", 'x', 5, "Int32Reader", "Asset is not compiled for the Windows platform." )]
        [InlineData( "XNB", 'w', 4, "Int32Reader", "Asset is the wrong version." )]
        [InlineData( "XNB", 'w', 5, "Int32Reader", "Asset is compressed; only uncompressed xnb files are supported.", 0x80 )]
        [InlineData( "XNB", 'w', 5, "ReflectiveReader`1[[Game.Thing, Game]]", "Reading content types via reflection is not supported. Please ensure all types written by the content pipeline use a ContentTypeWriter class." )]
        [InlineData( "XNB", 'w', 5, "EffectReader", "Xna 4.0 effects not supported. Instead set the fx file importer and processor to 'FX Shader - XNA Framework'." )]
        [InlineData( "XNB", 'w', 5, "TextureReader", "Unable to read pure Texture objects from content database, ensure content writer saves as type Texture2D or similar." )]
        public void RefusedAssetsFailWithTheCodesMessage( string magic, char platform, byte version, string reader, string message, byte flags = 0 )
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                XnbWriter xnb = new XnbWriter();
                // The body is never reached. The header or the reader name must be refused first.
                xnb.WriteObject( Reader + reader, w => w.Write( 1 ) );
                ContentDatabase db = Database( "Job2Refused", new Dictionary<string, byte[]> { { "Bad", xnb.ToArray( platform, version, magic, flags ) } } );

                Exception error = Assert.Throws<Exception>( () => db.Load<object>( "Bad" ) );
                Assert.Equal( message, error.Message );
            }
        }

        [Fact]
        public void ListDictionaryAndEnumResolveTheirReadersFromXnaNames()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                XnbWriter list = new XnbWriter();
                WriteRectangles( list, new Rectangle( 1, 2, 3, 4 ), new Rectangle( 5, 6, 7, 8 ) );
                list.AddReader( Reader + "RectangleReader" );

                byte[] dictionary = Xnb( Reader + "DictionaryReader`2[[System.String" + Mscorlib + "],[System.Int32" + Mscorlib + "]]", w =>
                {
                    // The entry count comes first. Then each key is a typed reference, and each
                    // value is a raw int.
                    w.Write( 2 );
                    // Reader index 2 is StringReader, the first listed reader after the
                    // dictionary's own at index 1. An index of 0 would be a null key.
                    XnbWriter.Write7BitEncodedInt( w, 2 );
                    w.Write( "one" );
                    w.Write( 1 );
                    XnbWriter.Write7BitEncodedInt( w, 2 );
                    w.Write( "two" );
                    w.Write( 2 );
                }, Reader + "StringReader", Reader + "Int32Reader" );

                // The XNA enum type name must resolve to the framework's SurfaceFormat, with the
                // value stored as an int.
                byte[] enumeration = Xnb( Reader + "EnumReader`1[[Microsoft.Xna.Framework.Graphics.SurfaceFormat, Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553]]",
                    w => w.Write( (int)SurfaceFormat.Dxt1 ), Reader + "Int32Reader" );

                ContentDatabase db = Database( "Job2Names", new Dictionary<string, byte[]>
                {
                    { "List", list.ToArray() }, { "Dictionary", dictionary }, { "Enum", enumeration },
                } );

                Assert.Equal( new List<Rectangle> { new Rectangle( 1, 2, 3, 4 ), new Rectangle( 5, 6, 7, 8 ) }, db.Load<List<Rectangle>>( "List" ) );
                Assert.Equal( new Dictionary<string, int> { { "one", 1 }, { "two", 2 } }, db.Load<Dictionary<string, int>>( "Dictionary" ) );
                Assert.Equal( SurfaceFormat.Dxt1, db.Load<SurfaceFormat>( "Enum" ) );
            }
        }

        #endregion


        #region Job 3: shared resources and external references

        [Fact]
        public void SharedResourcesReachTheirFixups()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                XnbWriter xnb = new XnbWriter();
                xnb.WriteObject( "Framework.Tests.SharedTripleReader, Framework.Tests", w =>
                {
                    // Shared resource ids start at 1, and 0 means null. Ids 2, 1, 0 therefore give
                    // "second", "first", null.
                    XnbWriter.Write7BitEncodedInt( w, 2 );
                    XnbWriter.Write7BitEncodedInt( w, 1 );
                    XnbWriter.Write7BitEncodedInt( w, 0 );
                } );
                // The shared resources follow the primary object in the order of their ids.
                xnb.SharedResourceCount = 2;
                xnb.WriteObject( Reader + "StringReader", w => w.Write( "first" ) );
                xnb.WriteObject( Reader + "StringReader", w => w.Write( "second" ) );
                ContentDatabase db = Database( "Job3Shared", new Dictionary<string, byte[]> { { "Shared", xnb.ToArray() } } );

                Assert.Equal( new[] { "second", "first", null }, db.Load<string[]>( "Shared" ) );
            }
        }

        [Fact]
        public void ExternalReferenceLoadsTheOtherAssetThroughTheDatabase()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                ContentDatabase db = Database( "Job3External", new Dictionary<string, byte[]>
                {
                    { "Models/Ship", Xnb( Reader + "BasicEffectReader", w =>
                        {
                            // The external reference is relative to the asset's folder. From
                            // "Models", "../Textures/Hull" resolves to "Textures/Hull".
                            w.Write( "../Textures/Hull" );
                            // The first three floats are the diffuse colour, the next three the
                            // emissive colour and the last the alpha. The asserts below check
                            // these.
                            foreach ( float f in new float[] { 1, 0.5f, 0.25f, 0, 0, 1, 1, 1, 1, 16, 0.5f } )
                                w.Write( f );
                            w.Write( false );
                        } ) },
                    { "Textures/Hull", Xnb( Reader + "Texture2DReader", w => WriteTexture( w, new byte[8] ) ) },
                } );

                DefaultEffect ship = Assert.IsType<DefaultEffect>( db.Load<Effect>( "Models/Ship" ) );
                // The referenced texture comes through the database cache, so it is the same
                // instance a direct load returns.
                Assert.Same( db.Load<Texture2D>( "Textures/Hull" ), ship.Texture );
                Assert.Equal( new Vector3( 1, 0.5f, 0.25f ), ship.DiffuseColor );
                Assert.Equal( new Vector3( 0, 0, 1 ), ship.EmissiveColor );
                Assert.Equal( 0.5f, ship.Alpha );
            }
        }

        #endregion


        #region Job 4: refresh and unload

        [Fact]
        public void RefreshReloadsOnlyChangedAssetsAndUnloadDisposesOwnedOnes()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                byte[] texture = Xnb( Reader + "Texture2DReader", w => WriteTexture( w, new byte[8] ) );
                ContentDatabase db = Database( "Job4", new Dictionary<string, byte[]>
                {
                    { "A", Xnb( Reader + "StringReader", w => w.Write( "old" ) ) },
                    { "B", Xnb( Reader + "StringReader", w => w.Write( "kept" ) ) },
                    { "Texture", texture },
                    { "Val/V", Xnb( Reader + "Vector3Reader", w => { w.Write( 1f ); w.Write( 2f ); w.Write( 3f ); } ) },
                } );
                Assert.Equal( "old", db.Load<string>( "A" ) );
                Assert.Equal( new Vector3( 1, 2, 3 ), db.Load<Vector3>( "Val/V" ) );
                string b = db.Load<string>( "B" );
                Texture2D first = db.Load<Texture2D>( "Texture" );

                // Same database name, new file. A and Val/V change, while B and Texture keep
                // identical bytes.
                Database( "Job4", new Dictionary<string, byte[]>
                {
                    { "A", Xnb( Reader + "StringReader", w => w.Write( "new" ) ) },
                    { "B", Xnb( Reader + "StringReader", w => w.Write( "kept" ) ) },
                    { "Texture", texture },
                    { "Val/V", Xnb( Reader + "Vector3Reader", w => { w.Write( 4f ); w.Write( 5f ); w.Write( 6f ); } ) },
                } );
                // Refresh reloads only the assets whose bytes changed. Unchanged ones keep their
                // loaded instance.
                db.Refresh();
                Assert.Equal( "new", db.Load<string>( "A" ) );
                Assert.Equal( new Vector3( 4, 5, 6 ), db.Load<Vector3>( "Val/V" ) );   // a value-type asset is boxed once for both names
                Assert.Same( b, db.Load<string>( "B" ) );
                // An unchanged texture is not recreated on the device.
                Assert.Same( first, db.Load<Texture2D>( "Texture" ) );

                // Unload disposes the device resources the database created and empties its cache.
                db.Unload();
                Assert.True( first.IsDisposed );
                // After Unload, the next load has to build a new texture.
                Assert.NotSame( first, db.Load<Texture2D>( "Texture" ) );
            }
        }

        #endregion


        #region Job 5: device resources, sounds, fonts

        [Fact]
        public void TexturesAndBuffersArriveOnTheDeviceWithTheirData()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                byte[] level0 = { 1, 2, 3, 4, 5, 6, 7, 8 }, level1 = { 9, 10, 11, 12 };
                float[] vertices = { 1, 2, 3, 4, 5, 6 };
                ContentDatabase db = Database( "Job5Device", new Dictionary<string, byte[]>
                {
                    { "Texture", Xnb( Reader + "Texture2DReader", w => WriteTexture( w, level0, level1 ) ) },
                    { "Vertices", Xnb( Reader + "VertexBufferReader", w =>
                        {
                            // Stride 12, then one element: offset 0, Vector3, Position, usage
                            // index 0. The inline declaration is why VertexDeclarationReader is
                            // listed.
                            w.Write( 12 );
                            w.Write( 1 );
                            w.Write( 0 ); w.Write( (int)VertexElementFormat.Vector3 ); w.Write( (int)VertexElementUsage.Position ); w.Write( 0 );
                            // Two vertices of 12 bytes each, so 6 floats follow.
                            w.Write( 2u );
                            foreach ( float f in vertices )
                                w.Write( f );
                        }, Reader + "VertexDeclarationReader" ) },
                    { "Cube", Xnb( Reader + "TextureCubeReader", w =>
                        {
                            // Color format, size 1, one level. Each face holds 4 bytes of its own
                            // index, so face 5, NegativeZ, must read back as 5s.
                            w.Write( (int)SurfaceFormat.Color ); w.Write( 1 ); w.Write( 1 );
                            for ( byte face = 0; face < 6; face++ )
                            {
                                w.Write( 4 );
                                w.Write( new[] { face, face, face, face } );
                            }
                        } ) },
                    { "Volume", Xnb( Reader + "Texture3DReader", w =>
                        {
                            // Color format, 1x1, depth 2, one level. That gives 1 x 1 x 2 pixels x
                            // 4 bytes = 8 bytes.
                            w.Write( (int)SurfaceFormat.Color ); w.Write( 1 ); w.Write( 1 ); w.Write( 2 ); w.Write( 1 );
                            w.Write( 8 );
                            w.Write( level0 );
                        } ) },
                    { "Indices", Xnb( Reader + "IndexBufferReader", w =>
                        {
                            // true must come back as 16-bit indices. The 6 bytes that follow are
                            // three shorts.
                            w.Write( true );
                            w.Write( 6 );
                            foreach ( short i in new short[] { 0, 1, 2 } )
                                w.Write( i );
                        } ) },
                } );

                Texture2D texture = db.Load<Texture2D>( "Texture" );
                Assert.Equal( new[] { 2, 1, 2 }, new[] { texture.Width, texture.Height, texture.LevelCount } );
                byte[] read = new byte[8];
                texture.GetData( 0, read, 0, 8 );
                Assert.Equal( level0, read );
                read = new byte[4];
                texture.GetData( 1, read, 0, 4 );
                Assert.Equal( level1, read );

                byte[] face = new byte[4];
                Assert.IsType<XNATextureCube>( db.Load<TextureCube>( "Cube" ) ).GetData( CubeMapFace.NegativeZ, 0, face );
                Assert.Equal( new byte[] { 5, 5, 5, 5 }, face );
                XNATexture3D volume = Assert.IsType<XNATexture3D>( db.Load<Texture3D>( "Volume" ) );
                Assert.Equal( 2, volume.Depth );
                read = new byte[8];
                volume.GetData( 0, read );
                Assert.Equal( level0, read );

                XNAVertexBuffer vertexBuffer = Assert.IsType<XNAVertexBuffer>( db.Load<VertexBuffer>( "Vertices" ) );
                Assert.Equal( 2, vertexBuffer.VertexCount );
                Assert.Equal( 12, vertexBuffer.VertexDeclaration.VertexStride );
                Assert.Equal( VertexElementUsage.Position, vertexBuffer.VertexDeclaration.VertexElements[0].VertexElementUsage );
                float[] readVertices = new float[6];
                vertexBuffer.GetData( readVertices );
                Assert.Equal( vertices, readVertices );

                XNAIndexBuffer indexBuffer = Assert.IsType<XNAIndexBuffer>( db.Load<IndexBuffer>( "Indices" ) );
                Assert.False( indexBuffer.IndexElement32Bit );
                Assert.Equal( 3, indexBuffer.IndexCount );
                short[] indices = new short[3];
                indexBuffer.GetData( indices );
                Assert.Equal( new short[] { 0, 1, 2 }, indices );
            }
        }

        [Fact]
        public void SoundEffectHasItsDuration()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                ContentDatabase db = Database( "Job5Sound", new Dictionary<string, byte[]>
                {
                    { "Sound", Xnb( Reader + "SoundEffectReader", w =>
                        {
                            // WAVEFORMATEX: PCM, mono, 22050 Hz, 44100 bytes/s, block 2, 16 bits
                            w.Write( 18 );
                            // 8820 bytes of data at 44100 bytes/s is 200 ms. This agrees with the
                            // last trailing int, 200.
                            w.Write( (short)1 ); w.Write( (short)1 ); w.Write( 22050 ); w.Write( 44100 ); w.Write( (short)2 ); w.Write( (short)16 ); w.Write( (short)0 );
                            w.Write( 8820 );
                            w.Write( new byte[8820] );
                            w.Write( 0 ); w.Write( 4410 ); w.Write( 200 );
                        } ) },
                } );

                SoundEffect sound = db.Load<SoundEffect>( "Sound" );
                Assert.Equal( TimeSpan.FromMilliseconds( 200 ), sound.Duration );
            }
        }

        [Fact]
        public void SpriteFontMeasuresAndWritesText()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                XnbWriter xnb = new XnbWriter();
                xnb.WriteObject( Reader + "SpriteFontReader", w =>
                {
                    // The font's parts are nested objects in order: texture, glyph rectangles,
                    // cropping rectangles, characters, then the line spacing and spacing, the
                    // kerning, and the default character.
                    xnb.WriteObject( Reader + "Texture2DReader", t => WriteTexture( t, new byte[8] ) );
                    WriteRectangles( xnb, new Rectangle( 0, 0, 8, 10 ), new Rectangle( 8, 0, 6, 10 ) );
                    WriteRectangles( xnb, new Rectangle( 0, 0, 8, 10 ), new Rectangle( 0, 0, 6, 10 ) );
                    xnb.WriteObject( Reader + "ListReader`1[[System.Char" + Mscorlib + "]]", l => { l.Write( 2 ); l.Write( 'a' ); l.Write( 'b' ); } );
                    w.Write( 12 );
                    w.Write( 1f );
                    xnb.WriteObject( Reader + "ListReader`1[[Microsoft.Xna.Framework.Vector3" + XnaAssembly + "]]", l =>
                    {
                        l.Write( 2 );
                        l.Write( 0f ); l.Write( 8f ); l.Write( 0f );
                        l.Write( 1f ); l.Write( 6f ); l.Write( 2f );
                    } );
                    w.Write( true );
                    // The default character is 'a'. Any character missing from the font is drawn
                    // with it.
                    w.Write( 'a' );
                } );
                // The rectangles, chars and vectors inside the lists are raw, so their readers
                // must be listed.
                xnb.AddReader( Reader + "RectangleReader" );
                xnb.AddReader( Reader + "CharReader" );
                xnb.AddReader( Reader + "Vector3Reader" );
                ContentDatabase db = Database( "Job5Font", new Dictionary<string, byte[]> { { "Font", xnb.ToArray() } } );

                Font font = db.Load<Font>( "Font" );
                // 'a' at 0 (8 wide), then 8 + spacing 1 + 'b' left 1 = 10, 6 wide
                Assert.Equal( new Vector2( 16, 10 ), font.CalculateSize( "ab", Vector2.One ) );
                SpritePooledCollection sprites = new SpritePooledCollection();
                font.WriteText( sprites, null, "abz", Vector2.Zero, Color.White, Vector2.One, 0 );
                // 'z' is not in the font and falls back to 'a', so "abz" still gives three
                // sprites.
                Assert.Equal( 3, sprites.Count );
            }
        }

        #endregion
    }
}

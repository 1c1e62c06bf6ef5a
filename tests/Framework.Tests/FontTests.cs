/*
 * Exercises Font text layout against a hand-built four-glyph font on a 64x64 atlas. It checks the
 * sprite positions, sizes, atlas UVs and depth that WriteText produces, the size it reports and
 * its agreement with CalculateSize. Each test creates an XNAPlatform for the device that makes the
 * atlas, builds the font with MakeFont and writes into a fresh SpritePooledCollection. Other tests
 * cover a missing character, with and without a default character, and a carriage return.
 */
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using Xunit;

namespace Framework.Tests
{
    public class FontTests
    {
        // 'a': glyph cropped 2px down, kerning (left 1, width 6, right 2); 'b': cropped 1px right, (0, 8, 1);
        // ' ': (0, 4, 0); '?': (0, 6, 0). Spacing 1, line spacing 12, atlas 64x64.
        private static Font MakeFont( Texture2D texture, char? defaultChar )
        {
            return new Font( texture,
                new List<char> { 'a', 'b', ' ', '?' },
                new List<Rectangle> { new Rectangle( 0, 0, 8, 10 ), new Rectangle( 8, 0, 8, 10 ), new Rectangle( 16, 0, 4, 10 ), new Rectangle( 20, 0, 6, 10 ) },
                new List<Rectangle> { new Rectangle( 0, 2, 8, 8 ), new Rectangle( 1, 0, 7, 10 ), new Rectangle( 0, 0, 4, 10 ), new Rectangle( 0, 0, 6, 10 ) },
                12, 1f,
                new List<Vector3> { new Vector3( 1, 6, 2 ), new Vector3( 0, 8, 1 ), new Vector3( 0, 4, 0 ), new Vector3( 0, 6, 0 ) },
                defaultChar );
        }

        private static Texture2D MakeAtlas( XNAPlatform platform )
        {
            // The atlas pixels are never filled; only its 64x64 size matters, as the divisor for
            // UVs.
            return platform.GraphicsDevice.CreateTexture2D( 64, 64, false, false, SurfaceFormat.Color, false );
        }

        [Fact]
        public void WriteTextLaysOutGlyphsWithSpacingKerningAndNewLines()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                Font font = MakeFont( MakeAtlas( platform ), '?' );
                SpritePooledCollection sprites = new SpritePooledCollection();
                Vector2 size = new Vector2();

                // Each glyph moves the pen by left + width + right kerning, plus spacing 1 before
                // the next glyph. 'a' moves it 1+6+2+1 = 10 units, so 'b' starts at 10 plus its
                // cropping x of 1, which is 11, doubled to 22, giving x 122. The measured extent
                // comes back through size.
                font.WriteText( sprites, null, "ab\nb", new Vector2( 100, 50 ), Color.White, new Vector2( 2, 2 ), 0.5f, ref size );

                Assert.Equal( 3, sprites.Count );
                // a: left spacing 1 plus cropping (0,2), doubled
                Assert.Equal( new Vector2( 102, 54 ), sprites[ 0 ].Position );
                // Sprite size is the glyph's atlas rectangle of 8x10 scaled by 2, not its cropping
                // rectangle.
                Assert.Equal( new Vector2( 16, 20 ), sprites[ 0 ].Size );
                // b: past a's width 6, right spacing 2 and spacing 1, plus b's cropping x 1
                Assert.Equal( new Vector2( 122, 50 ), sprites[ 1 ].Position );
                Assert.Equal( new Vector2( 8 / 64f, 0 ), sprites[ 1 ].UVPosition );
                Assert.Equal( new Vector2( 8 / 64f, 10 / 64f ), sprites[ 1 ].UVSize );
                Assert.Equal( 0.5f, sprites[ 1 ].LayerDepth );
                // b on the next line: x back to the start, y down by the line spacing
                Assert.Equal( new Vector2( 102, 74 ), sprites[ 2 ].Position );
                // Width 38 is the first line's 19 units doubled: 10 for 'a' with spacing, then
                // 0+8+1 = 9 for 'b' with no spacing after the last glyph. Height 44 is 22 units
                // doubled, consistent with 12 for the line break plus the 10-unit-tall 'b' on the
                // last line.
                Assert.Equal( new Vector2( 38, 44 ), size );
                Assert.Equal( size, font.CalculateSize( "ab\nb", new Vector2( 2, 2 ) ) );
                // a space widens the text but adds no height
                Assert.Equal( new Vector2( 4, 0 ), font.CalculateSize( " ", Vector2.One ) );
            }
        }

        [Theory]
        [InlineData( true, 3, 17f )]
        [InlineData( false, 2, 10f )]
        public void MissingCharacterUsesTheDefaultOrIsSkipped( bool withDefault, int spriteCount, float lastX )
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                Font font = MakeFont( MakeAtlas( platform ), withDefault ? '?' : (char?)null );
                SpritePooledCollection sprites = new SpritePooledCollection();

                font.WriteText( sprites, null, "azb", Vector2.Zero, Color.White, Vector2.One, 0 );

                // GetCharacterMap gives the default's map for an unmapped character, or null when
                // there is no default.
                Assert.Equal( withDefault ? '?' : (char?)null, font.GetCharacterMap( 'z' )?.Character );
                Assert.Equal( spriteCount, sprites.Count );
                Assert.Equal( lastX + 1, sprites[ spriteCount - 1 ].Position.X );
            }
        }

        [Fact]
        public void CarriageReturnIsNoOperation()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                Font font = MakeFont( MakeAtlas( platform ), null );
                SpritePooledCollection withReturn = new SpritePooledCollection();
                SpritePooledCollection without = new SpritePooledCollection();

                // Both runs start at the origin with scale 1, so matching positions mean \r
                // neither draws, moves the pen nor starts a new line.
                font.WriteText( withReturn, null, "a\rb", Vector2.Zero, Color.White, Vector2.One, 0 );
                font.WriteText( without, null, "ab", Vector2.Zero, Color.White, Vector2.One, 0 );

                Assert.Equal( without.Count, withReturn.Count );
                for ( int i = 0; i < without.Count; i++ )
                    Assert.Equal( without[ i ].Position, withReturn[ i ].Position );
            }
        }
    }
}

using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;


namespace BraveTo.SunBurn.Framework.Graphics.Sprites
{
    #region Font class

    /// <summary>
    /// Font class for text rendering of bitmapped fonts. This class is 
    /// constructed from an explicit set of parameters with the assumption 
    /// that these values are either precomputed or altogether unknown.
    /// </summary>
    public class Font
    {
        /// <summary>
        /// Class that supports character lookup and metrics for per-character cropping and offsets.
        /// </summary>
        public class FontCharacterMap
        {
            /// <summary>
            /// ASCII character for this character.
            /// </summary>
            public char Character
            {
                get; private set;
            }

            /// <summary>
            /// Characters potentially unaltered bounding box used as inner texture rectangle.
            /// </summary>
            public Rectangle Bounds
            {
                get; private set;
            }

            /// <summary>
            /// Rectangle that can be used that zips away blank pixels just about the character.
            /// </summary>
            public Rectangle Cropping
            {
                get; private set;
            }

            /// <summary>
            /// How much space is to the left of this character. (0,0,0) space
            /// is the upper left corner for this font system. This can also
            /// be negative if the character glyph reaches into the origin.
            /// </summary>
            public float LeftSpacing
            {
                get; private set;
            }

            /// <summary>
            /// How much space is to the right of this character. (0,0,0) space
            /// is the upper left corner for this font system.
            /// </summary>
            public float RightSpacing
            {
                get; private set;
            }

            /// <summary>
            /// Width of the character glyph, excluding any spaces.
            /// </summary>
            public float Width
            {
                get; private set;
            }

            public FontCharacterMap( Char character, Rectangle bounds, Rectangle cropping, float leftspacing,
                                     float rightspacing, float width )
            {
                Character = character;
                Bounds = bounds;
                Cropping = cropping;
                LeftSpacing = leftspacing;
                RightSpacing = rightspacing;
                Width = width;
            }
        }


        private Dictionary< Char, FontCharacterMap > characterMapLookup;


        /// <summary>
        /// Pixel spacing between consecutive characters, if applicable.
        /// This value is added to the pixel width of characters, unless
        /// pre-calculated per character specific spacing is used.
        /// </summary>
        public float Spacing
        {
            get; set;
        }


        /// <summary>
        /// Pixel spacing between newlines, if applicable.
        /// </summary>
        public int LineSpacing
        {
            get; set;
        }


        /// <summary>
        /// A default character to use for missing characters in the
        /// font. Can be a null key if no defaut character is provided
        /// </summary>
        public Char? DefaultCharacter
        {
            get; private set;
        }


        /// <summary>
        /// Default character lookup data for when missing characters are requested or
        /// when a required text construct applies where there is no known character
        /// mapping for the required glyph.
        /// </summary>
        public FontCharacterMap DefaultCharacterMap
        {
            get; private set;
        }


        /// <summary>
        /// Invoked by GraphicsDevice.CreateFont methods.
        /// </summary>
        /// <param name="texture">Texture atlas containing a regular grid of alphanumeric characters.</param>
        /// <param name="linespacing">Pixel line spacing for newline calculations.</param>
        /// <param name="spacing">Pixel spacing between characters.</param>
        /// <param name="kerning">List of kerning data associated with each character (x is leftSpacing, y is width, z is rightSpacing)</param>
        /// <param name="characters">Character key list that corresponds to the texture data.</param>
        /// <param name="charbounds">List of bounding data associated with each character.</param>
        /// <param name="charcropping">List of cropping rectangles assoctiated with each character (texture sizes can get a bit wasteful with small fonts otherwise).</param>
        /// <param name="defaultchar">Default character to use for missing characters.</param>
        public Font( Texture2D texture, List< char > characters, List< Rectangle > charbounds,
                     List< Rectangle > charcropping, int linespacing, float spacing, List< Vector3 > kerning, char? defaultchar )
        {
            Texture = texture;
            LineSpacing = linespacing;
            Spacing = spacing;
            DefaultCharacter = defaultchar;

            // populate lookup table
            characterMapLookup = new Dictionary< char, FontCharacterMap >( characters.Count );

            for ( int i = 0; i < characters.Count; i++ )
            {
                Vector3 charkerning = kerning[ i ];
                FontCharacterMap charmap = new FontCharacterMap( characters[ i ], charbounds[ i ], charcropping[ i ],
                                                                 charkerning.X, charkerning.Z, charkerning.Y );

                characterMapLookup.Add( charmap.Character, charmap );
            }

            if ( DefaultCharacter != null )
                DefaultCharacterMap = GetCharacterMap( DefaultCharacter.Value );
        }


        /// <summary>
        /// Performs character lookup.
        /// </summary>
        /// <param name="character">Character whose data is desired.</param>
        /// <returns>Character bounds data or default bounds if character is not found.</returns>
        public FontCharacterMap GetCharacterMap( Char character )
        {
            FontCharacterMap value;

            if ( characterMapLookup.TryGetValue( character, out value ) )
                return value;
            else
                return DefaultCharacterMap;
        }

        /// <summary>
        /// Calculates the legal size of a bitmap string at the specified scale.
        /// </summary>
        /// <returns>Size needed to display the string.</returns>
        public Vector2 CalculateSize( string text, Vector2 scale )
        {
            Vector2 textsize = new Vector2();
            WriteText( null, null, text, Vector2.Zero, Color.White, scale, 0, ref textsize );
            return textsize;
        }

        /// <summary>
        /// Draws one-line of text, single precision, with left, center and right alignment and full cropping support.
        /// </summary>
        /// <param name="sprites">Sprite collection to invoke the batched draw calls.</param>
        /// <param name="effect">Effect to draw with.</param>
        /// <param name="text">Text to be drawn in a single line.</param>
        /// <param name="position">Position to draw text at.</param>
        /// <param name="color">Color of text.</param>
        /// <param name="scale">Scale of text.</param>
        /// <param name="depth">Layer depth.</param>
        public void WriteText( SpritePooledCollection sprites, Graphics.Effects.Effect effect, string text,
                               Vector2 position, Color color, Vector2 scale, float depth )
        {
            Vector2 textsize = new Vector2();
            WriteText( sprites, effect, text, position, color, scale, depth, ref textsize );
        }


        /// <summary>
        /// Draws one-line of text, single precision, with left, center and right alignment and full cropping support.
        /// </summary>
        /// <param name="sprites">Sprite collection to invoke the batched draw calls.</param>
        /// <param name="effect">Effect to draw with.</param>
        /// <param name="text">Text to be drawn in a single line.</param>
        /// <param name="position">Position to draw text at.</param>
        /// <param name="color">Color of text.</param>
        /// <param name="scale">Scale of text.</param>
        /// <param name="depth">Layer depth.</param>
        /// <param name="textsize">Size of text that was just drawn including multiline spacing.</param>
        public void WriteText( SpritePooledCollection sprites, Graphics.Effects.Effect effect, string text,
                               Vector2 position, Color color, Vector2 scale, float depth, ref Vector2 textsize )
        {
            FontCharacterMap charmap = null;
            Vector2 offset = Vector2.Zero;

            for ( int i = 0; i < text.Length; i++ )
            {
                char character = text[ i ];
                if ( character == '\r' )
                {
                    // Carriage returns are explictily no-operations.
                }
                else if ( character == '\n' )
                {
                    // Do line feed on newline.
                    offset.X = 0;
                    offset.Y += LineSpacing;
                    charmap = null;
                }
                else
                {
                    // Advance past the width of the previous character plus
                    // any right hand padding, and spacing.
                    if ( charmap != null )
                        offset.X += Spacing + charmap.Width + charmap.RightSpacing;

                    // Look up the next character.
                    charmap = GetCharacterMap( character );

                    if ( charmap != null )
                    {
                        // Advance to the start of the next character glyph.
                        offset.X += charmap.LeftSpacing;

                        Vector2 scaledOffset;
                        scaledOffset.X = ( offset.X + charmap.Cropping.X ) * scale.X;
                        scaledOffset.Y = ( offset.Y + charmap.Cropping.Y ) * scale.Y;

                        Vector2 scaledSize;
                        scaledSize.X = charmap.Bounds.Width * scale.X;
                        scaledSize.Y = charmap.Bounds.Height * scale.Y;

                        textsize.X = Math.Max( textsize.X, scaledOffset.X + scaledSize.X );

                        if ( character != ' ' )
                            textsize.Y = Math.Max( textsize.Y, scaledOffset.Y + scaledSize.Y );

                        if ( sprites != null )
                        {
                            Sprite sprite = sprites.AddNew();
                            sprite.Set( effect, Texture, scaledOffset + position, Vector2.One, Vector2.Zero,
                                          color, false );
                            sprite.Size = scaledSize;
                            sprite.LayerDepth = depth;
                            sprite.SetUVsBasedOnTexture( Texture, charmap.Bounds.X, charmap.Bounds.Y,
                                                          charmap.Bounds.Right, charmap.Bounds.Bottom );
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Texture Atlas - a regular grid of alphanumeric characters.
        /// </summary>
        public Texture2D Texture
        {
            get; private set;
        }
    }

    #endregion
}

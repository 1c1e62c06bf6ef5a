using System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class TextureReader : ContentTypeReader<Graphics.Textures.Texture>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        /// <summary>
        /// Reads a Texture object from the content stream.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override object Read(ContentBinaryReader input)
        {
            throw new Exception("Unable to read pure Texture objects from content database, " + 
                "ensure content writer saves as type Texture2D or similar.");
        }
    }
}

namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    /// <summary>
    /// Represents static cube textures stored in video memory.
    /// </summary>
    public abstract class TextureCube : Texture
    {
        /// <summary>
        /// Gets the width and height of the cube map image.
        /// </summary>
        public abstract int Size
        {
            // Size applies to every face. facedata holds one array per face, and facemipdata is
            // indexed by both face and MIP level.
            get;
        }

        /// <summary>
        /// Sets cube face mip level zero.
        /// </summary>
        public abstract void SetData<T>(T[][] facedata) where T : struct;

        /// <summary>
        /// Sets cube face with mip levels.
        /// </summary>
        public abstract void SetData<T>(T[,][] facemipdata) where T : struct;
    }
}

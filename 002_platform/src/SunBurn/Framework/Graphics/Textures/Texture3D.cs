namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    /// <summary>
    /// Represents static volume textures stored in video memory.
    /// </summary>
    public abstract class Texture3D : Texture
    {
        /// <summary>
        /// Gets the width of the volume texture.
        /// </summary>
        public abstract int Width
        {
            // Width, Height and Depth describe MIP level 0, which is the only level the
            // single-array SetData writes.
            get;
        }

        /// <summary>
        /// Gets the height of the volume texture.
        /// </summary>
        public abstract int Height
        {
            get;
        }

        /// <summary>
        /// Gets the depth of the volume texture.
        /// </summary>
        public abstract int Depth
        {
            // Each array passed to SetData covers one MIP level. For example, a 4 by 4 by 2 volume
            // holds 32 texels at level 0.
            get;
        }

        /// <summary>
        /// Sets texels in a [permanent] texture resource's MIP level 0. 
        /// </summary>
        /// <param name="data">Data to write to the texture.</param>
        public abstract void SetData<T>(T[] data) where T : struct;

        /// <summary>
        /// Sets texels in a texture resource's MIP levels.
        /// </summary>
        /// <param name="data">Data to write to the texture.</param>
        public abstract void SetData<T>(T[][] mipdata) where T : struct;
    }
}

using System;

namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    /// <summary>
    /// Represents base logic for textures stored in video memory.
    /// </summary>
    public abstract class Texture : GraphicsResource
    {
        /// <summary>
        /// Flag indicating if the texture is dynamic.
        /// </summary>
        public abstract Boolean Dynamic
        {
            get;
        }

        /// <summary>
        /// Gets the surface format of the texture.
        /// </summary>
        public abstract SurfaceFormat Format
        {
            // Format governs how the struct data passed to SetData is read; nothing here checks
            // the element type T against it.
            get;
        }

        /// <summary>
        /// Gets the number of MIP levels in the texture.
        /// </summary>
        public abstract int LevelCount
        {
            get;
        }

        /// <summary>
        /// Flag indicating if the texture is gamma corrected.
        /// </summary>
        public abstract bool GammaCorrect
        {
            // Nothing here guards against repeated calls to RemoveGammaCorrection, so
            // implementations or callers must make sure it runs at most once per texture.
            get;
        }

        /// <summary>
        /// Reapplies gamma correction to the underlying texture data. Care should be taken to ensure this is only necessary once.
        /// </summary>
        public abstract void RemoveGammaCorrection();
    }
}

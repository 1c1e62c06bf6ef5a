using System;

namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    /// <summary>
    /// Represents render target cube maps stored in video memory.
    /// </summary>
    public abstract class RenderTargetCube : TextureCube
    {
        /// <summary>
        /// Gets the depthstencilformat of the render target.
        /// </summary>
        public abstract DepthFormat DepthStencilFormat
        {
            get;
        }

        /// <summary>
        /// Gets the count of multisamples used by the render target.
        /// </summary>
        public abstract int MultiSampleCount
        {
            get;
        }

        /// <summary>
        /// Does nothing for render targets, so calling it is harmless.
        /// </summary>
        public override void RemoveGammaCorrection(){}

        /// <summary>
        /// Prohibited function.
        /// </summary>
        public override void SetData<T>(T[][] facedata)
        {
            // Render target contents come from rendering, so both SetData overloads always throw
            // whatever data is given.
            throw new Exception("Cannot set data on render targets.");
        }

        /// <summary>
        /// Prohibited function.
        /// </summary>
        public override void SetData<T>(T[,][] mipdata)
        {
            throw new Exception("Cannot set data on render targets.");
        }
    }
}

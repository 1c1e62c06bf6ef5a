namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    /// <summary>
    /// A specialized data type used for setting multiple render targets and their faces simultaneously.
    /// </summary>
    public struct RenderTargetBinding
    {
        /// <summary>
        /// An empty render target binding.
        /// </summary>
        public static RenderTargetBinding Empty;

        /// <summary>
        /// The cube map face to use when indexing the specified render target.
        /// </summary>
        private CubeMapFace cubemapface;

        /// <summary>
        /// The render target to set.
        /// </summary>
        private Texture rendertarget;

        /// <summary>
        /// Gets the specific cube map face associated with the specified render target.
        /// </summary>
        public CubeMapFace CubeMapFace
        {
            get { return this.cubemapface; }
        }

        /// <summary>
        /// Gets the render target to be set to a particular render target index and
        /// cube map face.
        /// </summary>
        public Texture RenderTarget
        {
            // Null for Empty and for default(RenderTargetBinding).
            get { return this.rendertarget; }
        }

        /// <summary>
        /// Constructs a new RenderTargetBinding with a supplied Texture2D.
        /// The cube map face will always be set to positive x and may be ignored.
        /// </summary>
        /// <param name="renderTarget">The texture to set as a render target.</param>
        public RenderTargetBinding(RenderTarget2D renderTarget)
        {
            // PositiveX is only a filler for 2D targets. To tell a cube binding from a 2D one,
            // check the type of RenderTarget, not the face.
            this.cubemapface = CubeMapFace.PositiveX;
            this.rendertarget = renderTarget;
        }

        /// <summary>
        /// Constructs a new RenderTargetBinding with a supplied render target cube map and access face.
        /// </summary>
        /// <param name="renderTarget">The cube map render target to set.</param>
        /// <param name="face">The specific cube map face to access.</param>
        public RenderTargetBinding(RenderTargetCube renderTarget, CubeMapFace face)
        {
            // The face is stored as given without checks.
            this.cubemapface = face;
            this.rendertarget = renderTarget;
        }

        /// <summary>
        /// An implicit conversion from the standard Texture2D to an automatically constructed
        /// RenderTargetBinding. This conversion automatically uses the CubeMapFace position X.
        /// </summary>
        /// <param name="renderTarget">The Texture2D to create an attribution from.</param>
        /// <returns>The current texture 2D reference as a render target attribution.</returns>
        public static implicit operator RenderTargetBinding(RenderTarget2D renderTarget)
        {
            // Lets a RenderTarget2D be passed wherever a binding is expected. A null target
            // converts to a binding with a null RenderTarget without throwing.
            return new RenderTargetBinding(renderTarget);
        }
    }
}

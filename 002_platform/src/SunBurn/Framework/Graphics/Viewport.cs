namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// The rectangle of the render target that rendering is mapped into, in pixels.
    /// </summary>
    public struct Viewport
    {
        /// <summary>
        /// Width of the viewport.
        /// </summary>
        public int Width;

        /// <summary>
        /// Height of the viewport.
        /// </summary>
        public int Height;

        /// <summary>
        /// Creates a new Viewport of the given size.
        /// </summary>
        public Viewport( int width, int height )
        {
            Width = width;
            Height = height;
        }
    }
}

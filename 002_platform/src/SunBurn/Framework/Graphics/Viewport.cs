namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// The rectangle of the render target that rendering is mapped into, in pixels.
    /// </summary>
    public struct Viewport
    {
        /// <summary>
        /// Left edge of the viewport.
        /// </summary>
        public int X;

        /// <summary>
        /// Top edge of the viewport.
        /// </summary>
        public int Y;

        /// <summary>
        /// Width of the viewport.
        /// </summary>
        public int Width;

        /// <summary>
        /// Height of the viewport.
        /// </summary>
        public int Height;

        /// <summary>
        /// Creates a new Viewport from its position and size.
        /// </summary>
        public Viewport( int x, int y, int width, int height )
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}

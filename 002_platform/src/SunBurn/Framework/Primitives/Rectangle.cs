namespace BraveTo.SunBurn.Framework.Primitives
{
    #region Rectangle struct

    /// <summary>
    /// Integer rectangle from its top left corner and size.
    /// </summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle( int x, int y, int width, int height )
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>X + Width</summary>
        public int Right
        {
            get { return X + Width; }
        }

        /// <summary>Y + Height</summary>
        public int Bottom
        {
            get { return Y + Height; }
        }
    }

    #endregion
}

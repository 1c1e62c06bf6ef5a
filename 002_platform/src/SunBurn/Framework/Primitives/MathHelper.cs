namespace BraveTo.SunBurn.Framework.Primitives
{
    #region MathHelper class

    /// <summary>
    /// Common math helpers.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>True for 1, 2, 4, 8, ...</summary>
        public static bool IsPowerOfTwo( int value )
        {
            return value > 0 && ( value & ( value - 1 ) ) == 0;
        }
    }

    #endregion
}

/*
 * Holds a two component float vector as a mutable value type, with fresh Zero and One values and
 * component-wise sum and product operators.
 */
namespace BraveTo.SunBurn.Framework.Primitives
{
    #region Vector2 struct

    /// <summary>
    /// Two component vector.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        /// <summary>(0,0)</summary>
        public static Vector2 Zero
        {
            get { return new Vector2( 0, 0 ); }
        }

        /// <summary>(1,1)</summary>
        public static Vector2 One
        {
            get { return new Vector2( 1, 1 ); }
        }

        public Vector2( float x, float y )
        {
            X = x;
            Y = y;
        }

        public static Vector2 operator +( Vector2 a, Vector2 b )
        {
            return new Vector2( a.X + b.X, a.Y + b.Y );
        }

        /// <summary>Component-wise product.</summary>
        public static Vector2 operator *( Vector2 a, Vector2 b )
        {
            // This is not a dot product: (2,3) * (4,5) gives (8,15), and multiplying by One leaves
            // a vector as it is.
            return new Vector2( a.X * b.X, a.Y * b.Y );
        }
    }

    #endregion
}

/*
 * Holds a three component float vector as a mutable value type, with direction constants, length,
 * in-place normalization, cross product, quaternion rotation and matrix direction transform;
 * Transform builds its result from Cross and the +, * operators below, and Normalize rests on
 * Length.
 */
using System;

namespace BraveTo.SunBurn.Framework.Primitives
{
    #region Vector3 struct

    /// <summary>
    /// Three component vector (right-handed: Up is +Y, Forward is -Z).
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        /// <summary>(0,0,0)</summary>
        public static Vector3 Zero
        {
            get { return new Vector3( 0, 0, 0 ); }
        }

        /// <summary>(1,1,1)</summary>
        public static Vector3 One
        {
            get { return new Vector3( 1, 1, 1 ); }
        }

        /// <summary>(0,1,0)</summary>
        public static Vector3 Up
        {
            get { return new Vector3( 0, 1, 0 ); }
        }

        /// <summary>(0,0,-1)</summary>
        public static Vector3 Forward
        {
            get { return new Vector3( 0, 0, -1 ); }
        }

        public Vector3( float x, float y, float z )
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float Length()
        {
            // The sum of squares is computed in float, then widened to double for Math.Sqrt and
            // narrowed back; for example (3,4,0) gives 5.
            return ( float )Math.Sqrt( X * X + Y * Y + Z * Z );
        }

        /// <summary>Scales this vector to unit length (a zero vector stays as it is).</summary>
        public void Normalize()
        {
            float length = Length();
            // Skipping a zero length avoids dividing by zero, which would fill the vector with
            // NaN.
            if ( length > 0 )
            {
                X /= length;
                Y /= length;
                Z /= length;
            }
        }

        public static Vector3 Cross( Vector3 a, Vector3 b )
        {
            // Right-handed: Cross((1,0,0),(0,1,0)) gives (0,0,1).
            return new Vector3( a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X );
        }

        /// <summary>Rotates a vector by a quaternion.</summary>
        public static Vector3 Transform( Vector3 v, Quaternion q )
        {
            // v + 2w(q x v) + 2 q x (q x v)
            Vector3 u = new Vector3( q.X, q.Y, q.Z );
            // Folding the factor 2 into t lets the next line reuse t for both terms; the result is
            // a pure rotation only when q has unit length.
            Vector3 t = Cross( u, v ) * 2;
            return v + t * q.W + Cross( u, t );
        }

        /// <summary>Transforms a direction by a matrix, leaving out its translation.</summary>
        public static Vector3 TransformNormal( Vector3 v, Matrix m )
        {
            // Only the upper 3x3 of m is used, with v as a row vector, so M41 to M43 never enter;
            // v = (1,0,0) returns (M11,M12,M13).
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 );
        }

        public static Vector3 operator +( Vector3 a, Vector3 b )
        {
            return new Vector3( a.X + b.X, a.Y + b.Y, a.Z + b.Z );
        }

        public static Vector3 operator -( Vector3 a, Vector3 b )
        {
            return new Vector3( a.X - b.X, a.Y - b.Y, a.Z - b.Z );
        }

        public static Vector3 operator -( Vector3 v )
        {
            return new Vector3( -v.X, -v.Y, -v.Z );
        }

        public static Vector3 operator *( Vector3 v, float s )
        {
            return new Vector3( v.X * s, v.Y * s, v.Z * s );
        }

        public static Vector3 operator /( Vector3 v, float s )
        {
            // Dividing by zero follows float rules, giving infinities or NaN rather than throwing.
            return new Vector3( v.X / s, v.Y / s, v.Z / s );
        }
    }

    #endregion
}

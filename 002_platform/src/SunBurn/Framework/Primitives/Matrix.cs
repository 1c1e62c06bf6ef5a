/*
 * Row-vector 4x4 matrix math: builders for scale, translation, a look-at view and a perspective
 * projection, plus multiply, invert and a split back into scale, rotation and translation. The
 * struct holds no state beyond its sixteen floats. The Translation property and the private Dot
 * helper are shared: CreateTranslation and Decompose use Translation, while CreateLookAt and
 * Decompose use Dot. Because vectors are rows, composing with * applies the left matrix first.
 */
using System;

namespace BraveTo.SunBurn.Framework.Primitives
{
    #region Matrix struct

    /// <summary>
    /// 4x4 matrix for row vectors (v * M); rows 1-3 hold the axes, row 4 the translation.
    /// </summary>
    public struct Matrix
    {
        /// <summary>
        /// Field names are M{row}{column}; row 4 holds the translation, which is where
        /// CreateTranslation writes and Decompose reads.
        /// </summary>
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix( float m11, float m12, float m13, float m14,
                       float m21, float m22, float m23, float m24,
                       float m31, float m32, float m33, float m34,
                       float m41, float m42, float m43, float m44 )
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity
        {
            get { return new Matrix( 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 ); }
        }

        /// <summary>The translation row (M41, M42, M43).</summary>
        public Vector3 Translation
        {
            get { return new Vector3( M41, M42, M43 ); }
            set
            {
                M41 = value.X;
                M42 = value.Y;
                M43 = value.Z;
            }
        }

        #region Creation

        public static Matrix CreateScale( float x, float y, float z )
        {
            return new Matrix( x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1 );
        }

        public static Matrix CreateTranslation( Vector3 position )
        {
            Matrix m = Identity;
            // Only M41..M43 change, so the axis rows stay unit and M44 stays 1 from Identity.
            m.Translation = position;
            return m;
        }

        /// <summary>View matrix of a camera at cameraPosition looking at cameraTarget (right-handed).</summary>
        public static Matrix CreateLookAt( Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector )
        {
            // The camera's z axis points from the target back to the camera, so the view looks
            // down -z.
            Vector3 z = cameraPosition - cameraTarget;
            z.Normalize();
            // Up must not be parallel to the view direction, or this cross product is zero and
            // gives no axis.
            Vector3 x = Vector3.Cross( cameraUpVector, z );
            x.Normalize();
            // z and x are already unit and perpendicular, so y needs no normalizing.
            Vector3 y = Vector3.Cross( z, x );
            // The axes go in as columns, which is the inverse of the camera rotation; row 4 moves
            // the camera to the origin. Example: camera (0,0,5), target origin, up (0,1,0) gives
            // x=(1,0,0), y=(0,1,0), z=(0,0,1) and row 4 (0,0,-5,1).
            return new Matrix(
                x.X, y.X, z.X, 0,
                x.Y, y.Y, z.Y, 0,
                x.Z, y.Z, z.Z, 0,
                -Dot( x, cameraPosition ), -Dot( y, cameraPosition ), -Dot( z, cameraPosition ), 1 );
        }

        /// <summary>Right-handed perspective projection mapping view depth to 0 (near) .. 1 (far).</summary>
        public static Matrix CreatePerspectiveFieldOfView( float fieldOfView, float aspectRatio,
                                                           float nearPlaneDistance, float farPlaneDistance )
        {
            // This is the cotangent of half the field of view; a 90 degree field gives tan(45°)=1,
            // so yscale is 1.
            float yscale = 1f / ( float )Math.Tan( fieldOfView * 0.5f );
            // Example: near 1, far 101 gives depth -1.01. The -1 in the third row sets w to -z. A
            // view z of -1 then gives clip z 1.01-1.01=0 over w 1, and a view z of -101 gives
            // 102.01-1.01=101 over w 101, which is 1.
            float depth = farPlaneDistance / ( nearPlaneDistance - farPlaneDistance );
            return new Matrix(
                yscale / aspectRatio, 0, 0, 0,
                0, yscale, 0, 0,
                0, 0, depth, -1,
                0, 0, nearPlaneDistance * depth, 0 );
        }

        private static float Dot( Vector3 a, Vector3 b )
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        #endregion

        #region Operations

        /// <summary>
        /// Each result entry is row i of a dotted with column j of b, so v*(a*b) equals (v*a)*b.
        /// All sixteen sums are evaluated before result is written, so result may be the same
        /// variable as a or b.
        /// </summary>
        public static void Multiply( ref Matrix a, ref Matrix b, out Matrix result )
        {
            result = new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44 );
        }

        public static Matrix operator *( Matrix a, Matrix b )
        {
            Matrix result;
            Multiply( ref a, ref b, out result );
            return result;
        }

        public static Matrix Invert( Matrix matrix )
        {
            Matrix result;
            Invert( ref matrix, out result );
            return result;
        }

        /// <summary>Inverse by cofactors (the adjugate over the determinant).</summary>
        public static void Invert( ref Matrix m, out Matrix result )
        {
            // 2x2 minors of the lower two rows and of the upper two rows
            float s0 = m.M31 * m.M42 - m.M32 * m.M41, s1 = m.M31 * m.M43 - m.M33 * m.M41;
            // s0..s5 are the six 2x2 minors of rows 3 and 4, and c0..c5 those of rows 1 and 2.
            float s2 = m.M31 * m.M44 - m.M34 * m.M41, s3 = m.M32 * m.M43 - m.M33 * m.M42;
            float s4 = m.M32 * m.M44 - m.M34 * m.M42, s5 = m.M33 * m.M44 - m.M34 * m.M43;
            float c0 = m.M11 * m.M22 - m.M12 * m.M21, c1 = m.M11 * m.M23 - m.M13 * m.M21;
            float c2 = m.M11 * m.M24 - m.M14 * m.M21, c3 = m.M12 * m.M23 - m.M13 * m.M22;
            float c4 = m.M12 * m.M24 - m.M14 * m.M22, c5 = m.M13 * m.M24 - m.M14 * m.M23;

            // This is the determinant, expanded as a sum of products of the upper and lower
            // minors. A singular matrix makes it zero, and float division then yields infinities
            // or NaN rather than an exception.
            float inv = 1f / ( c0 * s5 - c1 * s4 + c2 * s3 + c3 * s2 - c4 * s1 + c5 * s0 );

            // Each entry is a transposed cofactor, built from one row's entries and the opposite
            // pair's minors, then scaled by the inverse determinant.
            result = new Matrix(
                ( m.M22 * s5 - m.M23 * s4 + m.M24 * s3 ) * inv,
                ( -m.M12 * s5 + m.M13 * s4 - m.M14 * s3 ) * inv,
                ( m.M42 * c5 - m.M43 * c4 + m.M44 * c3 ) * inv,
                ( -m.M32 * c5 + m.M33 * c4 - m.M34 * c3 ) * inv,
                ( -m.M21 * s5 + m.M23 * s2 - m.M24 * s1 ) * inv,
                ( m.M11 * s5 - m.M13 * s2 + m.M14 * s1 ) * inv,
                ( -m.M41 * c5 + m.M43 * c2 - m.M44 * c1 ) * inv,
                ( m.M31 * c5 - m.M33 * c2 + m.M34 * c1 ) * inv,
                ( m.M21 * s4 - m.M22 * s2 + m.M24 * s0 ) * inv,
                ( -m.M11 * s4 + m.M12 * s2 - m.M14 * s0 ) * inv,
                ( m.M41 * c4 - m.M42 * c2 + m.M44 * c0 ) * inv,
                ( -m.M31 * c4 + m.M32 * c2 - m.M34 * c0 ) * inv,
                ( -m.M21 * s3 + m.M22 * s1 - m.M23 * s0 ) * inv,
                ( m.M11 * s3 - m.M12 * s1 + m.M13 * s0 ) * inv,
                ( -m.M41 * c3 + m.M42 * c1 - m.M43 * c0 ) * inv,
                ( m.M31 * c3 - m.M32 * c1 + m.M33 * c0 ) * inv );
        }

        /// <summary>
        /// Splits a scale * rotation * translation matrix into its parts;
        /// false when a scale is zero and no rotation can be found.
        /// </summary>
        public bool Decompose( out Vector3 scale, out Quaternion rotation, out Vector3 translation )
        {
            translation = Translation;

            Vector3 x = new Vector3( M11, M12, M13 );
            Vector3 y = new Vector3( M21, M22, M23 );
            Vector3 z = new Vector3( M31, M32, M33 );
            // Each scale is the length of an axis row; CreateScale(2,3,4) gives (2,3,4).
            scale = new Vector3( x.Length(), y.Length(), z.Length() );

            // a mirrored basis shows as a negative scale
            if ( Dot( Vector3.Cross( x, y ), z ) < 0 )
                scale.X = -scale.X;

            // This check runs after the sign flip, and scale and translation are still returned on
            // failure.
            if ( scale.X == 0 || scale.Y == 0 || scale.Z == 0 )
            {
                // When a scale is zero, the rotation is the one with only its fourth component set
                // to 1.
                rotation = new Quaternion( 0, 0, 0, 1 );
                return false;
            }

            // Dividing by the signed scales leaves a pure rotation. A negative X scale also flips
            // the x row back to a right-handed basis.
            x = x / scale.X;
            y = y / scale.Y;
            z = z / scale.Z;

            // quaternion from the pure rotation rows
            float trace = x.X + y.Y + z.Z;
            float s;
            // A positive trace gives s = 4 times the fourth component. For the identity, the trace
            // is 3, s = 2*2 = 4, and the result is (0,0,0,1).
            if ( trace > 0 )
            {
                s = ( float )Math.Sqrt( trace + 1 ) * 2;
                rotation = new Quaternion( ( y.Z - z.Y ) / s, ( z.X - x.Z ) / s, ( x.Y - y.X ) / s, s / 4 );
            }
            else if ( x.X >= y.Y && x.X >= z.Z )
            {
                // Otherwise the largest diagonal entry picks the component to solve first, which
                // keeps s away from zero. Here s is 4 times the first component.
                s = ( float )Math.Sqrt( 1 + x.X - y.Y - z.Z ) * 2;
                rotation = new Quaternion( s / 4, ( x.Y + y.X ) / s, ( x.Z + z.X ) / s, ( y.Z - z.Y ) / s );
            }
            else if ( y.Y > z.Z )
            {
                // y.Y is the largest, so s is 4 times the second component.
                s = ( float )Math.Sqrt( 1 + y.Y - x.X - z.Z ) * 2;
                rotation = new Quaternion( ( y.X + x.Y ) / s, s / 4, ( z.Y + y.Z ) / s, ( z.X - x.Z ) / s );
            }
            else
            {
                // z.Z is the largest, so s is 4 times the third component.
                s = ( float )Math.Sqrt( 1 + z.Z - x.X - y.Y ) * 2;
                rotation = new Quaternion( ( z.X + x.Z ) / s, ( z.Y + y.Z ) / s, s / 4, ( x.Y - y.X ) / s );
            }
            return true;
        }

        #endregion
    }

    #endregion
}

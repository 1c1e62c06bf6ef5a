namespace BraveTo.SunBurn.Framework.Primitives
{
    #region BoundingFrustum class

    /// <summary>
    /// The six planes of a view x projection matrix's clip volume, normals pointing outwards:
    /// a point p is outside a plane when Dot( Normal, p ) + D > 0.
    /// </summary>
    public class BoundingFrustum
    {
        public BoundingFrustum( Matrix viewProjection )
        {
            Matrix m = viewProjection;

            // clip = p * m; inside is -w <= x <= w, -w <= y <= w, 0 <= z <= w
            Left = Outward( m.M14 + m.M11, m.M24 + m.M21, m.M34 + m.M31, m.M44 + m.M41 );
            Right = Outward( m.M14 - m.M11, m.M24 - m.M21, m.M34 - m.M31, m.M44 - m.M41 );
            Bottom = Outward( m.M14 + m.M12, m.M24 + m.M22, m.M34 + m.M32, m.M44 + m.M42 );
            Top = Outward( m.M14 - m.M12, m.M24 - m.M22, m.M34 - m.M32, m.M44 - m.M42 );
            Near = Outward( m.M13, m.M23, m.M33, m.M43 );
            Far = Outward( m.M14 - m.M13, m.M24 - m.M23, m.M34 - m.M33, m.M44 - m.M43 );
        }

        /// <summary>Plane from an inward (a,b,c,d) clip row: negated and scaled to a unit normal.</summary>
        private static Plane Outward( float a, float b, float c, float d )
        {
            float length = new Vector3( a, b, c ).Length();
            return new Plane( -a / length, -b / length, -c / length, -d / length );
        }

        public Plane Left { get; private set; }
        public Plane Right { get; private set; }
        public Plane Bottom { get; private set; }
        public Plane Top { get; private set; }
        public Plane Near { get; private set; }
        public Plane Far { get; private set; }
    }

    #endregion
}

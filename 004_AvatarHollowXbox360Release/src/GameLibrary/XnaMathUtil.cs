namespace GameLibrary
{
    /// <summary>
    /// Copies the framework's math types into XNA's.
    /// </summary>
    public static class XnaMathUtil
    {
        /// <summary>
        /// Copies a framework matrix into an XNA matrix (both row-vector, translation in row 4).
        /// </summary>
        public static void toXnaMatrix( BraveTo.SunBurn.Framework.Primitives.Matrix m, ref Microsoft.Xna.Framework.Matrix result )
        {
            result.M11 = m.M11; result.M12 = m.M12; result.M13 = m.M13; result.M14 = m.M14;
            result.M21 = m.M21; result.M22 = m.M22; result.M23 = m.M23; result.M24 = m.M24;
            result.M31 = m.M31; result.M32 = m.M32; result.M33 = m.M33; result.M34 = m.M34;
            result.M41 = m.M41; result.M42 = m.M42; result.M43 = m.M43; result.M44 = m.M44;
        }

        /// <summary>
        /// Copies a framework vector into an XNA vector.
        /// </summary>
        public static void toXnaVector3( BraveTo.SunBurn.Framework.Primitives.Vector3 v, ref Microsoft.Xna.Framework.Vector3 result )
        {
            result.X = v.X;
            result.Y = v.Y;
            result.Z = v.Z;
        }
    }
}

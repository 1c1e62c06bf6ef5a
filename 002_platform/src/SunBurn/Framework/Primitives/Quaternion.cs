namespace BraveTo.SunBurn.Framework.Primitives
{
    #region Quaternion struct

    /// <summary>
    /// Rotation quaternion (X,Y,Z vector part, W scalar part).
    /// </summary>
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion( float x, float y, float z, float w )
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    #endregion
}

namespace BraveTo.SunBurn.Framework.Primitives
{
    #region Plane struct

    /// <summary>
    /// Plane of the points p where Dot( Normal, p ) + D == 0.
    /// </summary>
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        public Plane( float a, float b, float c, float d )
        {
            Normal = new Vector3( a, b, c );
            D = d;
        }
    }

    #endregion
}

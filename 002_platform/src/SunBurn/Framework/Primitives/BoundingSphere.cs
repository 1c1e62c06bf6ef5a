namespace BraveTo.SunBurn.Framework.Primitives
{
    #region BoundingSphere struct

    /// <summary>
    /// Sphere around a center point.
    /// </summary>
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
    }

    #endregion
}

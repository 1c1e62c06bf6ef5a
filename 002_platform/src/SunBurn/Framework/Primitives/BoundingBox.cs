namespace BraveTo.SunBurn.Framework.Primitives
{
    #region BoundingBox struct

    /// <summary>
    /// Axis aligned box between two corners.
    /// </summary>
    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;
    }

    #endregion
}

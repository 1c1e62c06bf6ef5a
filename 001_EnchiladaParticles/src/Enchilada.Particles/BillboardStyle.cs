namespace Enchilada.Particles
{
    /// <summary>
    /// Rotation settings for Particles
    /// </summary>
    public enum BillboardStyle
    {
        /// <summary>
        /// No billboard rotation. As the zero value, it is the default for an unset field.
        /// </summary>
        None = 0,

        /// <summary>
        /// Rotate to always face the camera.  This does a proper three-axis rotation that should
        /// be used when the camera is likely to be pitched.  This mode also supports per particle
        /// z axis rotation.
        /// </summary>
        Spherical
    }
}

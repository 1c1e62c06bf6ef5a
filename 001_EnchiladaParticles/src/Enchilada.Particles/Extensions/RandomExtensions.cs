using System;
using BraveTo.SunBurn.Framework.Primitives;

namespace Enchilada.Particles.Extensions
{
    /// <summary>
    /// Random values between two bounds, each component drawn on its own.
    /// </summary>
    public static class RandomExtensions
    {
        /// <summary>
        /// A float between min and max.
        /// </summary>
        public static float NextFloat(this Random random, float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// A double between min and max.
        /// </summary>
        public static double NextDouble(this Random random, double min, double max)
        {
            return min + random.NextDouble() * (max - min);
        }

        /// <summary>
        /// A vector between min and max, per component.
        /// </summary>
        public static Vector2 NextVector2(this Random random, Vector2 min, Vector2 max)
        {
            return new Vector2(random.NextFloat(min.X, max.X), random.NextFloat(min.Y, max.Y));
        }

        /// <summary>
        /// A vector between min and max, per component.
        /// </summary>
        public static Vector3 NextVector3(this Random random, Vector3 min, Vector3 max)
        {
            return new Vector3(random.NextFloat(min.X, max.X), random.NextFloat(min.Y, max.Y), random.NextFloat(min.Z, max.Z));
        }

        /// <summary>
        /// A vector between min and max, per component.
        /// </summary>
        public static Vector4 NextVector4(this Random random, Vector4 min, Vector4 max)
        {
            return new Vector4(random.NextFloat(min.X, max.X), random.NextFloat(min.Y, max.Y), random.NextFloat(min.Z, max.Z), random.NextFloat(min.W, max.W));
        }
    }
}

/*
 * Describes a min/max pair from which particle settings draw random values. Range<T> stores the
 * bounds and round-trips them through the engine serializer under the keys "Min" and "Max". Each
 * typed subclass implements NextValue by passing the bounds to a Random extension method from
 * Enchilada.Particles.Extensions. ColorRange has the same shape without the generic base, keeping
 * its bounds as Vector4 and converting to and from Color in its properties.
 */
using System;
using Enchilada.Particles.Extensions;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;
namespace Enchilada.Particles
{
    public abstract class Range<T> : IFullSerializable
    {
        /// <summary>
        /// Static in a generic class, so each closed type has its own instance: all FloatRange
        /// objects share one generator, and all Vector3Range objects share another.
        /// </summary>
        protected static Random r = new Random();
        private T min;
        private T max;

        public abstract T NextValue();
        public T Min { get { return min; } set { min = value; } }
        public T Max { get { return max; } set { max = value; } }
        public Range() { }
        /// <summary>
        /// Sets both bounds to the same value, for a setting that should not vary.
        /// </summary>
        public Range(T value) { Min = value; Max = value; }
        public Range(T min, T max) { Min = min; Max = max; }

        /// <summary>
        /// The key names written here must match the ones read back in SetObjectData.
        /// </summary>
        public void GetObjectData(SerializationData info)
        {
            SerializationHelper.SerializeFieldOrEnum(ref this.min, info, "Min");
            SerializationHelper.SerializeFieldOrEnum(ref this.max, info, "Max");
        }

        public void SetObjectData(SerializationData info)
        {
            // The bounds are taken as stored; nothing checks that Min is not greater than Max.
            this.min = SerializationHelper.DeserializeField<T>(info, "Min");
            this.max = SerializationHelper.DeserializeField<T>(info, "Max");
        }

        public override string ToString()
        {
            return "[Range]";
        }
    }

    public class FloatRange : Range<Single>
    {
        public FloatRange(Single value) : base(value) { }
        public FloatRange(Single min, float max) : base(min, max) { }
        public FloatRange() { }
        public override Single NextValue()
        {
            // How values are spread between Min and Max is decided by the NextFloat extension.
            return r.NextFloat(this.Min, this.Max);
        }

        public override string ToString()
        {
            return "[Float Range]";
        }
    }

    public class DoubleRange : Range<Double>
    {
        public DoubleRange(Double value) : base(value) { }
        public DoubleRange(Double min, Double max) : base(min, max) { }
        public DoubleRange() { }
        public override Double NextValue()
        {
            return r.NextDouble(Min, Max);
        }

        public override string ToString()
        {
            return "[Double Range]";
        }
    }

    public class Vector3Range : Range<Vector3>
    {
        public Vector3Range(Vector3 value) : base(value) { }
        public Vector3Range(Vector3 min, Vector3 max) : base(min, max) { }
        public Vector3Range() { }
        public override Vector3 NextValue()
        {
            return r.NextVector3(this.Min, this.Max);
        }

        public override string ToString()
        {
            return "[Vector3 Range]";
        }
    }

    public class Vector2Range : Range<Vector2>
    {
        public Vector2Range(Vector2 value) : base(value) { }
        public Vector2Range(Vector2 min, Vector2 max) : base(min, max) { }
        public Vector2Range() { }
        public override Vector2 NextValue()
        {
            return r.NextVector2(this.Min, this.Max);
        }

        public override string ToString()
        {
            return "[Vector2 Range]";
        }
    }

    /// <summary>
    /// Not derived from Range&lt;Color&gt;: bounds are kept as Vector4 so the draw works per float
    /// component, and it uses its own static generator, separate from the Range&lt;T&gt; ones.
    /// </summary>
    public class ColorRange : IFullSerializable
    {
        private static Random r = new Random();
        private Vector4 vMin;
        private Vector4 vMax;

        public ColorRange() { }
        public ColorRange(Color value) { vMin = value.ToVector4(); vMax = value.ToVector4(); }
        public ColorRange(Color min, Color max) { vMin = min.ToVector4(); vMax = max.ToVector4(); }
        public Color Min { get { return new Color(vMin); } set { vMin = value.ToVector4(); } }
        public Color Max { get { return new Color(vMax); } set { vMax = value.ToVector4(); } }

        public Color NextValue()
        {
            // The extension is called as a plain static method on the private generator; X, Y, Z
            // and W of the result become red, green, blue and alpha.
            var v = Extensions.RandomExtensions.NextVector4(r, this.vMin, this.vMax);
            return new Color(v.X, v.Y, v.Z, v.W);
        }

        public void GetObjectData(SerializationData info)
        {
            // Saved as Vector4 under the same "Min" and "Max" keys that Range<T> uses.
            SerializationHelper.SerializeFieldOrEnum(ref this.vMin, info, "Min");
            SerializationHelper.SerializeFieldOrEnum(ref this.vMax, info, "Max");
        }

        public void SetObjectData(SerializationData info)
        {
            this.vMin = SerializationHelper.DeserializeField<Vector4>(info, "Min");
            this.vMax = SerializationHelper.DeserializeField<Vector4>(info, "Max");
        }

        public override string ToString()
        {
            return "[Color Range]";
        }
    }
}

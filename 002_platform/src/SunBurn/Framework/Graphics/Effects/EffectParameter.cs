/*
 * Defines what every effect parameter offers: read-only descriptors (name, semantic, annotation
 * binding, class, type, and row, column and array counts) plus one SetValue overload for each
 * value kind a caller can assign. Concrete subclasses decide how each value is stored.
 * EffectParameterCollection finds parameters by comparing Name.
 */
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    public abstract class EffectParameter
    {
        public abstract string Name { get; }
        public abstract string Semantic { get; }
        public abstract string AnnotationBinding { get; }
        public abstract EffectParameterClass ParameterClass { get; }
        public abstract EffectParameterType ParameterType { get; }
        public abstract int TypeColumnCount { get; }
        public abstract int TypeRowCount { get; }
        public abstract int ArrayElementCount { get; }
        public abstract void SetValue(int value);
        public abstract void SetValue(Matrix value);
        public abstract void SetValue(ref Matrix value);
        public abstract void SetValue(Quaternion value);
        public abstract void SetValue(float value);
        public abstract void SetValue(Texture value);
        public abstract void SetValue(Vector2 value);
        public abstract void SetValue(Vector3 value);
        public abstract void SetValue(Vector4 value);
        /// <summary>
        /// Array overloads cover int, float, Matrix, Quaternion and the three vector types; there
        /// is no texture array overload.
        /// </summary>
        public abstract void SetValue(int[] values);
        public abstract void SetValue(float[] values);
        public abstract void SetValue(Matrix[] values);
        public abstract void SetValue(Quaternion[] values);
        public abstract void SetValue(Vector2[] values);
        public abstract void SetValue(Vector3[] values);
        public abstract void SetValue(Vector4[] values);
    }
}

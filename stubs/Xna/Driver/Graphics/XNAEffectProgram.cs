// Stand-in for the XNA Game Studio 4.0 driver of the SunBurn framework (XNAPlatform and its devices):
// effect programs built from SGFXO byte code (IntermediateEffect): parameters and techniques by name,
// values kept in memory; applying binds the current technique's textures on the device. No shader runs.
using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Driver.Xna.Graphics
{
    #region XNAEffectProgram

    /// <summary>
    /// An effect program read from SGFXO byte code.
    /// </summary>
    public class XNAEffectProgram : EffectProgram
    {
        private readonly XNAGraphicsDevice _Device;

        /// <summary>
        /// Reads the program's parameters (constant buffer members, then each technique's textures) and techniques.
        /// </summary>
        public XNAEffectProgram( XNAGraphicsDevice device, byte[] byteCode )
        {
            _Device = device;
            IntermediateEffect.Effect effect = new IntermediateEffect.Effect();
            effect.Read( byteCode );

            List< EffectParameter > parameters = new List< EffectParameter >();
            HashSet< string > names = new HashSet< string >();
            foreach ( IntermediateEffect.ConstantBuffer buffer in effect.ConstantBuffers.Values )
                foreach ( IntermediateEffect.ConstantBufferMember member in buffer.Members.Values )
                    if ( names.Add( member.Name ) )
                        parameters.Add( new XNAEffectParameter( member.Name, member.Semantic, member.Annotations, member.ParameterClass,
                                                                member.ParameterType, member.TypeColumnCount, member.TypeRowCount,
                                                                member.ArrayElementCount ) );

            List< EffectTechnique > techniques = new List< EffectTechnique >();
            foreach ( IntermediateEffect.Technique technique in effect.Techniques.Values )
            {
                techniques.Add( new XNAEffectTechnique( technique ) );
                foreach ( KeyValuePair< string, IntermediateEffect.TextureMember > texture in technique.Textures )
                    if ( names.Add( texture.Key ) )
                        parameters.Add( new XNAEffectParameter( texture.Key, texture.Value.Semantic, texture.Value.Annotations,
                                                                EffectParameterClass.Object, EffectParameterType.Texture, 0, 0, 0 ) );
            }

            Parameters = new EffectParameterCollection( parameters );
            Techniques = new EffectTechniqueCollection( techniques );
            CurrentTechnique = techniques.Count > 0 ? techniques[0] : null;
        }

        private XNAEffectProgram( XNAEffectProgram source )
        {
            _Device = source._Device;
            List< EffectParameter > parameters = new List< EffectParameter >();
            foreach ( XNAEffectParameter parameter in source.Parameters )
                parameters.Add( parameter.Clone() );
            Parameters = new EffectParameterCollection( parameters );
            Techniques = source.Techniques;
            CurrentTechnique = source.CurrentTechnique;
        }

        /// <summary>
        /// The technique set last (the first one at start).
        /// </summary>
        public EffectTechnique CurrentTechnique { get; private set; }

        /// <summary>
        /// How often the program has been applied.
        /// </summary>
        public int ApplyCount { get; private set; }

        /// <summary>
        /// Makes this the device's current program and binds the current technique's textures to their slots
        /// (with the override sampler state, if given).
        /// </summary>
        public override void Apply( EffectApplyMode mode, SamplerState overrideSamplerState )
        {
            ApplyCount++;
            _Device.CurrentEffectProgram = this;

            XNAEffectTechnique technique = CurrentTechnique as XNAEffectTechnique;
            if ( technique == null )
                return;

            foreach ( KeyValuePair< string, IntermediateEffect.TextureMember > texture in technique.Definition.Textures )
            {
                XNAEffectParameter parameter = ( XNAEffectParameter )Parameters[texture.Key];
                _Device.Textures[texture.Value.Slot] = parameter.Value as Texture;
                if ( overrideSamplerState != null )
                    _Device.SetSamplerState( overrideSamplerState, texture.Value.Slot );
            }
        }

        public override EffectProgram Clone()
        {
            return new XNAEffectProgram( this );
        }

        public override void SetTechnique( EffectTechnique technique )
        {
            CurrentTechnique = technique;
        }
    }

    #endregion


    #region XNAEffectTechnique

    /// <summary>
    /// A technique of an effect program, with its definition from the byte code.
    /// </summary>
    public class XNAEffectTechnique : EffectTechnique
    {
        public XNAEffectTechnique( IntermediateEffect.Technique definition )
        {
            Definition = definition;
        }

        /// <summary>
        /// The technique as the byte code defines it (textures and their slots, sampler states, shaders).
        /// </summary>
        public IntermediateEffect.Technique Definition { get; private set; }

        public override string Name
        {
            get { return Definition.Name; }
        }
    }

    #endregion


    #region XNAEffectParameter

    /// <summary>
    /// An effect parameter whose value is kept as set (arrays copied).
    /// </summary>
    public class XNAEffectParameter : EffectParameter
    {
        private readonly string _Name, _Semantic, _AnnotationBinding;
        private readonly EffectParameterClass _ParameterClass;
        private readonly EffectParameterType _ParameterType;
        private readonly int _TypeColumnCount, _TypeRowCount, _ArrayElementCount;

        public XNAEffectParameter( string name, string semantic, Dictionary< string, string > annotations,
                                   EffectParameterClass parameterClass, EffectParameterType parameterType,
                                   int typeColumnCount, int typeRowCount, int arrayElementCount )
        {
            _Name = name;
            _Semantic = semantic;
            annotations.TryGetValue( "Binding", out _AnnotationBinding );
            _ParameterClass = parameterClass;
            _ParameterType = parameterType;
            _TypeColumnCount = typeColumnCount;
            _TypeRowCount = typeRowCount;
            _ArrayElementCount = arrayElementCount;
        }

        /// <summary>
        /// The value set last (null until set).
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// A copy of this parameter and its value.
        /// </summary>
        public XNAEffectParameter Clone()
        {
            return ( XNAEffectParameter )MemberwiseClone();
        }

        public override string Name { get { return _Name; } }
        public override string Semantic { get { return _Semantic; } }
        public override string AnnotationBinding { get { return _AnnotationBinding ?? string.Empty; } }
        public override EffectParameterClass ParameterClass { get { return _ParameterClass; } }
        public override EffectParameterType ParameterType { get { return _ParameterType; } }
        public override int TypeColumnCount { get { return _TypeColumnCount; } }
        public override int TypeRowCount { get { return _TypeRowCount; } }
        public override int ArrayElementCount { get { return _ArrayElementCount; } }

        public override void SetValue( int value ) { Value = value; }
        public override void SetValue( Matrix value ) { Value = value; }
        public override void SetValue( ref Matrix value ) { Value = value; }
        public override void SetValue( Quaternion value ) { Value = value; }
        public override void SetValue( float value ) { Value = value; }
        public override void SetValue( Texture value ) { Value = value; }
        public override void SetValue( Vector2 value ) { Value = value; }
        public override void SetValue( Vector3 value ) { Value = value; }
        public override void SetValue( Vector4 value ) { Value = value; }
        public override void SetValue( int[] values ) { Value = values.Clone(); }
        public override void SetValue( float[] values ) { Value = values.Clone(); }
        public override void SetValue( Matrix[] values ) { Value = values.Clone(); }
        public override void SetValue( Quaternion[] values ) { Value = values.Clone(); }
        public override void SetValue( Vector2[] values ) { Value = values.Clone(); }
        public override void SetValue( Vector3[] values ) { Value = values.Clone(); }
        public override void SetValue( Vector4[] values ) { Value = values.Clone(); }
    }

    #endregion
}

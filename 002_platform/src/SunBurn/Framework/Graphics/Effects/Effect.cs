namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    /// <summary>
    /// Represents a shader and related resources required in the rendering pipeline.
    /// </summary>
    public class Effect : GraphicsResource
    {
        private readonly EffectProgram _Program;

        public EffectProgram Program
        {
            get { return _Program; }
        }

        public EffectParameterCollection Parameters
        {
            get { return _Program.Parameters; }
        }

        public EffectTechniqueCollection Techniques
        {
            get { return _Program.Techniques; }
        }

        public Effect(EffectProgram program)
        {
            // Cloning gives each effect its own program instance, so parameters and techniques set
            // through this effect act on that copy rather than on the caller's program.
            _Program = program.Clone();
        }

        /// <summary>
        /// Clones the effect. Extended classes must override this virtual method to clone any resources created by subclasses.
        /// </summary>
        public virtual Effect Clone()
        {
            // The constructor clones again, so the new effect starts from this effect's current
            // program state without sharing its instance.
            return new Effect(_Program);
        }

        /// <summary>
        /// Applies the effect. For more advanced usage, please call the equivalent on <see cref="Program"/>. This must
        /// be done prior to any resource creation to prevent sharing of the program instance.
        /// </summary>
        public void Apply()
        {
            Apply(EffectApplyMode.Compatibility, null);
        }

        public void Apply(EffectApplyMode mode, SamplerState overrideSamplerState)
        {
            // OnApply runs first so overrides can set parameters before the program applies them.
            OnApply();
            _Program.Apply(mode, overrideSamplerState);
        }

        /// <summary>
        /// Called when this effect has been updated.
        /// </summary>
        public virtual void OnApply()
        {

        }

        public void SetTechnique(EffectTechnique technique)
        {
            _Program.SetTechnique(technique);
        }
    }
}

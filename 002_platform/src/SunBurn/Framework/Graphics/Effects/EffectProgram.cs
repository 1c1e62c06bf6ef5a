using System;
using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    /// <summary>
    /// Derived classes must assign Parameters and Techniques through the protected setters; until
    /// they do, both getters return null.
    /// </summary>
    public abstract class EffectProgram : GraphicsResource
    {
        #region Fields
        
        private EffectParameterCollection parameters;
        private EffectTechniqueCollection techniques;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the set of Parameter objects associated with the Shader.
        /// </summary>
        /// <value>The parameters.</value>
        public EffectParameterCollection Parameters
        {
            get { return parameters; }
            protected set { parameters = value; }
        }

        /// <summary>
        /// Gets the collection of techniques associated with this effect.
        /// </summary>
        /// <value>The techniques.</value>
        public EffectTechniqueCollection Techniques
        {
            get { return techniques; }
            protected set { techniques = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Applies the shader's constant buffers and states. Must be called immediately before draw calls.
        /// </summary>
        /// <param name="mode">The application mode.</param>
        /// <param name="overrideSamplerState">The override sampler state to use instead of the defaults.</param>
        public abstract void Apply(EffectApplyMode mode, SamplerState overrideSamplerState);

        /// <summary>
        /// Clones this Effect. The clone will have all the current settings for this Effect.
        /// All state/constant buffers will be unique per clone, but immutable resources will be
        /// shared between the original and the clone.
        /// </summary>
        /// <returns>EffectProgram.</returns>
        public abstract EffectProgram Clone();

        /// <summary>
        /// Sets the technique on the current effect.
        /// </summary>
        /// <param name="technique">The technique.</param>
        public abstract void SetTechnique(EffectTechnique technique);

        #endregion

        #region Nested Classes

    /// <summary>
    /// Used as a byte code container, for platforms which can
    /// target multiple output platforms.
    /// </summary>
    public class MultiPlatformByteCode
    {
        #region Fields

        private string effectfilename;
        private Dictionary<string, byte[]> platformbytecode;

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new multi-platform effect byte code container.
        /// </summary>
        /// <param name="effectfilename">The effectfilename.</param>
        /// <param name="platformbytecode">The platformbytecode.</param>
        public MultiPlatformByteCode(string effectfilename, Dictionary<string, byte[]> platformbytecode)
        {
            // Stores the caller's dictionary itself, so entries added or removed later are seen by
            // GetByteCode.
            this.effectfilename = effectfilename;
            this.platformbytecode = platformbytecode;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the byte code for the specified target format.
        /// </summary>
        /// <param name="targetformat">The target format.</param>
        /// <returns>System.Byte[][].</returns>
        public byte[] GetByteCode(string targetformat)
        {
            byte[] bytecode;
            // Key matching uses the dictionary's own comparer; a null targetformat throws from the
            // lookup before the message below is built.
            if (platformbytecode.TryGetValue(targetformat, out bytecode))
            {
                // Returns the stored array, not a copy, so writing into it changes the byte code
                // for every later caller.
                return bytecode;
            }

            // An unsupported target throws instead of returning null, and the message names both
            // the effect file and the target.
            throw new Exception(string.Format("Effect '{0}' does not support platform '{1}'.", effectfilename, targetformat));
        }

        #endregion
    }

        #endregion
    }
}

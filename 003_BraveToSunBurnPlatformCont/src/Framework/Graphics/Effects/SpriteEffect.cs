/*
 * Draws sprites with an embedded shader program, holding a projection matrix and a texture.
 * Setting Projection only stores the matrix and flags it, and OnApply uploads it to the shader's
 * WorldViewProjection parameter just before base.OnApply runs. Setting Texture writes the shader
 * parameter at once and flags the technique to be reselected on the next OnApply.
 */
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    public class SpriteEffect : Effect, ITexture2DEffect, ISpriteEffect
    {
        /// <summary>
        /// _dirty asks OnApply to reselect the technique; _dirtymatrices asks it to upload
        /// _projection.
        /// </summary>
        bool _dirty, _dirtymatrices;
        Matrix _projection;
        Texture2D _texture;
        EffectParameter _projectionParameter;
        EffectParameter _textureParameter;
        EffectTechnique _effectTechnique;

        public Matrix Projection
        {
            get { return _projection; }
            set
            {
                _projection = value;
                _dirtymatrices = true;
            }
        }


        public Texture2D Texture
        {
            get { return _texture; }
            set
            {
                _texture = value;
                _textureParameter.SetValue(value);
                _dirty = true;
            }
        }


        /// <summary>
        /// Default constructor
        /// </summary>
        public SpriteEffect()
            : base(Embedded.GetEmbeddedEffectProgram(
            "Shaders/DefaultEffect"))
        {
            _projectionParameter = Parameters["WorldViewProjection"];
            _textureParameter = Parameters["Texture1Texture"];
            _effectTechnique = Techniques["Sprite"]; //its constant for anything

            // Goes through the setter so the first OnApply uploads the identity matrix, and _dirty
            // makes that call select the technique too.
            this.Projection = Matrix.Identity;
            _dirty = true;
        }


        protected virtual void SetTechnique()
        {
            SetTechnique(_effectTechnique);
        }


        public override void OnApply()
        {
            if (_dirty)
            {
                SetTechnique();

                _dirty = false;
            }

            if (_dirtymatrices)
            {
                _projectionParameter.SetValue(_projection);
                _dirtymatrices = false;
            }

            base.OnApply();
        }
    }
}

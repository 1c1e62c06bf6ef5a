/*
 * Decodes a basic-effect record into a DefaultEffect, reading the texture and color fields in
 * stream order and building the effect through the main-thread dispatcher.
 */
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public abstract class BasicEffect : Effect
    {
        public BasicEffect()
            : base(null)
        {
        }
    }

    public class BasicEffectReader : ContentTypeReader<BasicEffect>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            // The cast yields null when the reference name is empty or the loaded texture is not a
            // Texture2D.
            Texture2D texture = input.ReadExternalReference<Texture>() as Texture2D;
            Vector3 diffusecolor = input.ReadVector3();
            Vector3 emissivecolor = input.ReadVector3();
            // This vector, the next float and the boolean are read only to advance past them;
            // their values are dropped.
            input.ReadVector3();
            input.ReadSingle();
            float alpha = input.ReadSingle();
            input.ReadBoolean();
            DefaultEffect effect = null;
            // The effect is assigned inside the delegate, so the returned value is null unless the
            // delegate has run by the time Invoke returns.
            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(
                delegate
                    {
                        effect = new DefaultEffect {Texture = texture, DiffuseColor = diffusecolor, EmissiveColor = emissivecolor, Alpha = alpha};
                    }
                );
            return effect;
        }
    }
}

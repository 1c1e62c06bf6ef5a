using System;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Primitives;

// ReSharper disable once CheckNamespace

namespace BraveTo.SunBurn.Framework.Graphics.Textures
{
    /// <summary>
    /// Method extensions for Texture2D.
    /// </summary>
    public static class TextureExtensionMethods
    {
        /// <summary>
        /// Retrieves the effect linked to the texture, creating and linking one if none exists.
        /// </summary>
        /// <param name="texture">The texture the effect renders.</param>
        /// <typeparam name="T">The type of effect to retrieve.</typeparam>
        /// <returns>Returns an effect tied to this texture.</returns>
        public static T GetEffect<T>(this Texture2D texture) where T : class,ITexture2DEffect,IDisposable,new()
        {
            T effect;

            // Only the first call per texture and effect type creates an effect; later calls reuse
            // the linked one.
            if (!texture.FindLinkedResource<T>(out effect))
            {
                effect = new T();
                // The texture is set before linking, so the stored effect already renders it.
                effect.Texture = texture;
                texture.SetLinkedResource(effect);
            }

            return effect;
        }
    }
}

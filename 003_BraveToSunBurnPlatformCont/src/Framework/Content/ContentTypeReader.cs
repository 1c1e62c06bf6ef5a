/*
 * Defines the per-type decoder contract: whether Read may run off the main thread, which type it
 * produces, and how it decodes one value; the generic form fixes ReturnType to TType.
 */
using System;

namespace BraveTo.SunBurn.Framework.Content
{
    public abstract class ContentTypeReader
    {
        public abstract bool SupportsBackgroundLoading { get; }
        public abstract Type ReturnType { get; }
        public abstract object Read(ContentBinaryReader input);
    }

    public abstract class ContentTypeReader<TType> : ContentTypeReader
    {
        public override Type ReturnType
        {
            get
            {
                return typeof(TType);
            }
        }
    }
}

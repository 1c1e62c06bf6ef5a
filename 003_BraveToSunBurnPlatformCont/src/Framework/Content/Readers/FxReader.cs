/*
 * Decodes an effect from named bytecode blobs and builds its effect program through the
 * main-thread dispatcher.
 */
using System.Collections.Generic;
using System.IO;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    public class FxReader : ContentTypeReader<Effect>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }

        public override object Read(ContentBinaryReader input)
        {
            // The main asset's name becomes the effect file name that is carried with the
            // bytecode.
            return ReadFromBinaryReader(input.MainAssetName, input);
        }

        public object ReadFromBinaryReader(string effectfilename, BinaryReader input)
        {
            // Layout: an Int32 section count, then for each section a string name, an Int32 size,
            // and that many bytes.
            int codesections = input.ReadInt32();
            var bytecode = new Dictionary<string, byte[]>();
            for (int i = 0; i < codesections; i++)
            {
                // blob name...
                string blobname = input.ReadString();

                // blob size...
                int blobsize = input.ReadInt32();

                // blob data...
                byte[] blobdata = input.ReadBytes(blobsize);
                // A repeated blob name overwrites the earlier entry, and ReadBytes returns fewer
                // bytes than blobsize if the stream ends early.
                bytecode[blobname] = blobdata;
            }

            EffectProgram.MultiPlatformByteCode effectbytecodes = new EffectProgram.MultiPlatformByteCode(effectfilename, bytecode);
            Effect effect = null;
            // Program and effect creation run inside the dispatched delegate; effect is null
            // unless the delegate has run by the time Invoke returns.
            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(
                delegate
                    {
                        effect = new Effect(Platform.Instance.GraphicsDevice.CreateEffectProgram(effectbytecodes));
                    }
                );
            return effect;
        }
    }
}

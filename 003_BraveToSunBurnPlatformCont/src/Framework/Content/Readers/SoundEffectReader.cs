using System;
using BraveTo.SunBurn.Framework.Audio;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Misc;
using BraveTo.SunBurn.Framework.System;

namespace BraveTo.SunBurn.Framework.Content.Readers
{
    /// <summary>
    /// Loads a sound effect from xnb data. The wave header is read in file byte order, and the
    /// sample data is byte-swapped only on big-endian hosts.
    /// </summary>
    public class SoundEffectReader : ContentTypeReader<SoundEffect>
    {
        public override bool SupportsBackgroundLoading
        {
            get { return true; }
        }


        public override object Read(ContentBinaryReader input)
        {
            // The field order is wave header, sample data, loop start, loop length, then duration.
            // Each block has an int32 byte count in front of it.
            int wavebytecount = input.ReadInt32();
            byte[] wavedata = input.ReadBytes(wavebytecount);

            int datacount = input.ReadInt32();
            byte[] data = input.ReadBytes(datacount);

            int loopstart = input.ReadInt32();
            int looplength = input.ReadInt32();

            // Duration must still be read so the stream stays positioned after this object.
            input.ReadInt32(); //read duration, ignore

            // These offsets follow the WAVEFORMATEX layout: channel count at 2, sample rate at 4,
            // bits per sample at 14.
            int channels = Swizzle16(wavedata, 2);
            int samplerate = (int)Swizzle32(wavedata, 4);
            int bitspersample = Swizzle16(wavedata, 14);

            //because the xnb is produced by the windows build content pipeline (which is something we
            //don't have), the xnb has windows intel little endian data, and we szzle it to the native
            //platform when loaded into memory.
            if (!BitConverter.IsLittleEndian)
            {
                //for reading the sample data appopriately into memory
                if (bitspersample == 16)
                {
                    ByteArraySwizzle data16Swizzle = new ByteArraySwizzle(2);
                    data16Swizzle.Set16BitDataType(0);
                    data16Swizzle.SwizzleData(data);
                }
                else if (bitspersample == 32)
                {
                    ByteArraySwizzle data32Swizzle = new ByteArraySwizzle(4);
                    data32Swizzle.Set32BitDataType(0);
                    data32Swizzle.SwizzleData(data);
                }
            }

            SoundEffect sound = null;

            // The device object is created on the main thread even when loading runs in the
            // background. sound is only assigned inside the delegate, so returning it relies on
            // Invoke having run the delegate.
            Platform.Instance.SystemDevice.MainThreadWorkDispatcher.Invoke(delegate
            {
                sound = Platform.Instance.AudioDevice.CreateSoundEffect(data, 0, datacount, samplerate,
                    bitspersample, (AudioChannels)channels, loopstart, looplength);
            });

            return sound;
        }


        /// <summary>
        /// Assembles a little-endian value from explicit byte shifts, so the result is the same on
        /// any host byte order.
        /// </summary>
        ushort Swizzle16(byte[] bytes, int offset)
        {
            return (ushort)(bytes[offset] | bytes[offset + 1] << 8);
        }


        uint Swizzle32(byte[] bytes, int offset)
        {
            return (uint)(bytes[offset] | bytes[offset + 1] << 8 | bytes[offset + 2] << 16 | bytes[offset + 3] << 24);
        }
    }
}

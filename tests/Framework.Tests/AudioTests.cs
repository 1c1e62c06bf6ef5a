using System;
using BraveTo.SunBurn.Framework.Audio;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Primitives;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Job 10: a sound effect from PCM through the audio device, its source's states, listener and emitter defaults.
    /// </summary>
    public class AudioTests
    {
        /// <summary>
        /// Turns a vector into an array so the defaults can be compared component by component.
        /// </summary>
        private static float[] Components( Vector3 v )
        {
            return new[] { v.X, v.Y, v.Z };
        }

        [Fact]
        public void SoundEffect_FromPcm_PlaysPausesAndStops_WithDefaultListenerAndEmitter()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                // one second of 16 bit stereo at 22050 Hz, after a 4 byte header, as the content reader passes it
                byte[] pcm = new byte[4 + 22050 * 4];
                SoundEffect sound = platform.AudioDevice.CreateSoundEffect( pcm, 4, 22050 * 4, 22050, 16, AudioChannels.Stereo, 0, 0 );
                // 88200 bytes over 4 bytes per stereo 16 bit frame is 22050 frames, which is
                // exactly one second at 22050 Hz. The 4 header bytes must not count toward the
                // length.
                Assert.Equal( TimeSpan.FromSeconds( 1 ), sound.Duration );

                SoundEffectSource source = sound.CreateSource( true );
                Assert.Equal( SoundState.Stopped, source.State );
                source.Play();
                Assert.Equal( SoundState.Playing, source.State );
                source.Pause();
                Assert.Equal( SoundState.Paused, source.State );
                // Play after Pause resumes the sound, so the state goes back to Playing.
                source.Play();
                Assert.Equal( SoundState.Playing, source.State );
                source.Stop();
                Assert.Equal( SoundState.Stopped, source.State );

                AudioListener listener = new AudioListener();
                AudioEmitter emitter = new AudioEmitter();
                Assert.Equal( new[] { 0f, 0f, -1f }, Components( listener.Forward ) );
                Assert.Equal( new[] { 0f, 1f, 0f }, Components( listener.Up ) );
                Assert.Equal( new float[3], Components( listener.Position ) );
                Assert.Equal( new float[3], Components( emitter.Velocity ) );
                Assert.Equal( new[] { 1f, 100f, 1f }, new[] { emitter.DopplerScale, emitter.Radius, emitter.Volume } );
                // Applying the default listener and emitter must succeed on a playing-capable
                // source.
                source.Apply( listener, emitter );
                source.Dispose();
                sound.Dispose();
            }
        }
    }
}

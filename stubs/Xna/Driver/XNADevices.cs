// Stand-in for the XNA Game Studio 4.0 driver of the SunBurn framework (XNAPlatform and its devices):
// the audio device (sound effects and their sources kept in memory, no sound output), the input device
// (the XNA game pads), the storage device (files in a folder), the title device (content files from the
// "Content" folder beside the program) and the system device.
using System;
using System.Collections.Generic;
using System.IO;
using BraveTo.SunBurn.Framework.Audio;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Input;
using BraveTo.SunBurn.Framework.Storage;
using BraveTo.SunBurn.Framework.System;
using XnaButtons = Microsoft.Xna.Framework.Input.Buttons;
using XnaGamePad = Microsoft.Xna.Framework.Input.GamePad;
using XnaGamePadState = Microsoft.Xna.Framework.Input.GamePadState;
using XnaPlayerIndex = Microsoft.Xna.Framework.PlayerIndex;
using Vector2 = BraveTo.SunBurn.Framework.Primitives.Vector2;

namespace BraveTo.SunBurn.Framework.Driver.Xna
{
    #region Audio

    /// <summary>
    /// The audio device: sound effects from PCM data, kept in memory; nothing is heard.
    /// </summary>
    public class XNAAudioDevice : AudioDevice
    {
        public XNAAudioDevice()
        {
            MasterVolume = 1.0f;
            MasterDopplerScale = 1.0f;
        }

        public override float MasterVolume { get; set; }
        public override float MasterDopplerScale { get; set; }

        public override SoundEffect CreateSoundEffect( byte[] buffer, int sampleRate, int bitsPerSample, AudioChannels channels )
        {
            return CreateSoundEffect( buffer, 0, buffer.Length, sampleRate, bitsPerSample, channels, 0, 0 );
        }

        public override SoundEffect CreateSoundEffect( byte[] buffer, int offset, int count, int sampleRate, int bitsPerSample,
                                                       AudioChannels channels, int loopStart, int loopLength )
        {
            byte[] data = new byte[count];
            Array.Copy( buffer, offset, data, 0, count );
            return new XNASoundEffect( data, sampleRate, bitsPerSample, channels );
        }

        public override void Dispose()
        {
        }

        public override void SetTargetWindow( object window )
        {
        }
    }


    /// <summary>
    /// A sound effect: its PCM data and format.
    /// </summary>
    public class XNASoundEffect : SoundEffect
    {
        public XNASoundEffect( byte[] data, int sampleRate, int bitsPerSample, AudioChannels channels )
        {
            Data = data;
            SampleRate = sampleRate;
            BitsPerSample = bitsPerSample;
            Channels = channels;
        }

        public byte[] Data { get; private set; }
        public int SampleRate { get; private set; }
        public int BitsPerSample { get; private set; }
        public AudioChannels Channels { get; private set; }

        /// <summary>
        /// Length of the sound: its samples over the sample rate.
        /// </summary>
        public override TimeSpan Duration
        {
            get
            {
                long samples = Data.Length / ( BitsPerSample / 8 * ( int )Channels );
                return TimeSpan.FromTicks( samples * TimeSpan.TicksPerSecond / SampleRate );
            }
        }

        public override SoundEffectSource CreateSource( bool is3dSource )
        {
            return new XNASoundEffectSource( this );
        }

        public override void Dispose()
        {
            Data = new byte[0];
        }
    }


    /// <summary>
    /// A playing instance of a sound effect: its state follows Play, Pause and Stop, and a sound that
    /// does not loop stops once its duration has passed while playing.
    /// </summary>
    public class XNASoundEffectSource : SoundEffectSource
    {
        private readonly global::System.Diagnostics.Stopwatch _Played = new global::System.Diagnostics.Stopwatch();
        private SoundState _State = SoundState.Stopped;

        public XNASoundEffectSource( XNASoundEffect soundEffect )
        {
            SoundEffect = soundEffect;
            Volume = 1.0f;
        }

        public XNASoundEffect SoundEffect { get; private set; }

        public override bool Looped { get; set; }
        public override float Volume { get; set; }

        public override SoundState State
        {
            get
            {
                if ( _State == SoundState.Playing && !Looped && _Played.Elapsed >= SoundEffect.Duration )
                    Stop( true );
                return _State;
            }
        }

        public override void Apply( AudioListener listener, AudioEmitter emitter )
        {
        }

        public override void Apply()
        {
        }

        public override void Dispose()
        {
            Stop( true );
        }

        public override void Pause()
        {
            if ( State != SoundState.Playing )
                return;
            _Played.Stop();
            _State = SoundState.Paused;
        }

        public override void Play()
        {
            if ( State == SoundState.Stopped )
                _Played.Reset();
            _Played.Start();
            _State = SoundState.Playing;
        }

        public override void Stop( bool immediate )
        {
            _Played.Reset();
            _State = SoundState.Stopped;
        }
    }

    #endregion


    #region Input

    /// <summary>
    /// The input device: the connected XNA game pads, as the framework's game pad states.
    /// </summary>
    public class XNAInputDevice : InputDevice
    {
        public override GamePadStateCollection GetGamePadStates()
        {
            List< GamePadState > pads = new List< GamePadState >();
            for ( int player = 0; player < 4; player++ )
            {
                XnaGamePadState state = XnaGamePad.GetState( ( XnaPlayerIndex )player );
                if ( state.IsConnected )
                    pads.Add( new XNAGamePadState( player, state ) );
            }
            return new GamePadStateCollection( pads );
        }

        public override void Dispose()
        {
        }

        public override void SetTargetWindow( object window )
        {
        }
    }


    /// <summary>
    /// One XNA pad's state: A, B, X, Y are the framework's A, B, C, D buttons; Back is Select.
    /// </summary>
    public class XNAGamePadState : GamePadState
    {
        private readonly int _PlayerNumber;
        private readonly XnaGamePadState _State;

        public XNAGamePadState( int playerNumber, XnaGamePadState state )
        {
            _PlayerNumber = playerNumber;
            _State = state;
        }

        public override int PlayerNumber { get { return _PlayerNumber; } }
        public override bool AButtonPressed { get { return _State.IsButtonDown( XnaButtons.A ); } }
        public override bool BButtonPressed { get { return _State.IsButtonDown( XnaButtons.B ); } }
        public override bool CButtonPressed { get { return _State.IsButtonDown( XnaButtons.X ); } }
        public override bool DButtonPressed { get { return _State.IsButtonDown( XnaButtons.Y ); } }
        public override bool LeftShoulderButtonPressed { get { return _State.IsButtonDown( XnaButtons.LeftShoulder ); } }
        public override bool RightShoulderButtonPressed { get { return _State.IsButtonDown( XnaButtons.RightShoulder ); } }
        public override bool LeftStickButtonPressed { get { return _State.IsButtonDown( XnaButtons.LeftStick ); } }
        public override bool RightStickButtonPressed { get { return _State.IsButtonDown( XnaButtons.RightStick ); } }
        public override float LeftTrigger { get { return _State.IsButtonDown( XnaButtons.LeftTrigger ) ? 1.0f : 0.0f; } }
        public override float RightTrigger { get { return _State.IsButtonDown( XnaButtons.RightTrigger ) ? 1.0f : 0.0f; } }
        public override bool StartButtonPressed { get { return _State.IsButtonDown( XnaButtons.Start ); } }
        public override bool SelectButtonPressed { get { return _State.IsButtonDown( XnaButtons.Back ); } }

        public override Vector2 LeftThumbStick
        {
            get { return new Vector2( _State.ThumbSticks.Left.X, _State.ThumbSticks.Left.Y ); }
        }

        public override Vector2 RightThumbStick
        {
            get { return new Vector2( _State.ThumbSticks.Right.X, _State.ThumbSticks.Right.Y ); }
        }

        /// <summary>
        /// The D-pad as a direction: right and up are positive.
        /// </summary>
        public override Vector2 DPad
        {
            get
            {
                return new Vector2( ( _State.IsButtonDown( XnaButtons.DPadRight ) ? 1 : 0 ) - ( _State.IsButtonDown( XnaButtons.DPadLeft ) ? 1 : 0 ),
                                    ( _State.IsButtonDown( XnaButtons.DPadUp ) ? 1 : 0 ) - ( _State.IsButtonDown( XnaButtons.DPadDown ) ? 1 : 0 ) );
            }
        }
    }

    #endregion


    #region Storage

    /// <summary>
    /// The storage device; the game's saves go through Microsoft.Xna.Framework.Storage.
    /// </summary>
    public class XNAStorageDevice : StorageDevice
    {
        public override void Dispose()
        {
        }

        public override void SetTargetWindow( object window )
        {
        }
    }

    #endregion


    #region Title

    /// <summary>
    /// The title device: opens the title's files from the "Content" folder beside the program.
    /// </summary>
    public class XNATitleDevice : TitleDevice
    {
        public XNATitleDevice()
        {
            ContentFolder = global::System.IO.Path.Combine( AppContext.BaseDirectory, "Content" );
        }

        /// <summary>
        /// The folder the title's files are read from.
        /// </summary>
        public string ContentFolder { get; set; }

        public override Stream OpenFile( string name )
        {
            return File.OpenRead( global::System.IO.Path.Combine( ContentFolder, name.Replace( '\\', '/' ) ) );
        }

        public override void Dispose()
        {
        }

        public override void SetTargetWindow( object window )
        {
        }
    }

    #endregion


    #region System

    /// <summary>
    /// The system device: its work dispatcher serves the thread that created the platform.
    /// </summary>
    public class XNASystemDevice : SystemDevice
    {
        public override void Dispose()
        {
        }

        public override void SetTargetWindow( object window )
        {
        }
    }

    #endregion
}

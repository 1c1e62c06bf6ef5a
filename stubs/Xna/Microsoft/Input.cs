// Stand-in for Microsoft XNA Game Studio 4.0 (Xbox 360), not served by any registry: the game pad.
// Player one's pad is read from standard input: each line names the buttons held for one frame
// (XNA's Buttons names, separated by spaces or commas); a frame with no new line presses nothing;
// end of input ends the game loop (the driver's loop calls GamePad.NextFrame and reads GamePad.InputEnded).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    #region Buttons

    /// <summary>
    /// The pad's buttons, thumbstick directions and triggers.
    /// </summary>
    [Flags]
    public enum Buttons
    {
        DPadUp = 1 << 0,
        DPadDown = 1 << 1,
        DPadLeft = 1 << 2,
        DPadRight = 1 << 3,
        Start = 1 << 4,
        Back = 1 << 5,
        LeftStick = 1 << 6,
        RightStick = 1 << 7,
        LeftShoulder = 1 << 8,
        RightShoulder = 1 << 9,
        BigButton = 1 << 10,
        A = 1 << 11,
        B = 1 << 12,
        X = 1 << 13,
        Y = 1 << 14,
        LeftTrigger = 1 << 15,
        RightTrigger = 1 << 16,
        LeftThumbstickUp = 1 << 17,
        LeftThumbstickDown = 1 << 18,
        LeftThumbstickLeft = 1 << 19,
        LeftThumbstickRight = 1 << 20,
        RightThumbstickUp = 1 << 21,
        RightThumbstickDown = 1 << 22,
        RightThumbstickLeft = 1 << 23,
        RightThumbstickRight = 1 << 24
    }

    public enum ButtonState
    {
        Released,
        Pressed
    }

    #endregion

    #region GamePadState

    /// <summary>
    /// The pressed buttons of one pad in one frame.
    /// </summary>
    public struct GamePadState
    {
        private Buttons _Buttons;
        private bool _IsConnected;

        public GamePadState( bool isConnected, Buttons buttons )
        {
            _IsConnected = isConnected;
            _Buttons = buttons;
        }

        public bool IsConnected
        {
            get { return _IsConnected; }
        }

        public GamePadButtons Buttons
        {
            get { return new GamePadButtons( _Buttons ); }
        }

        public GamePadDPad DPad
        {
            get { return new GamePadDPad( _Buttons ); }
        }

        /// <summary>Stick positions from the thumbstick directions held (unit vectors, Y up).</summary>
        public GamePadThumbSticks ThumbSticks
        {
            get
            {
                return new GamePadThumbSticks(
                    Direction( Input.Buttons.LeftThumbstickLeft, Input.Buttons.LeftThumbstickRight,
                               Input.Buttons.LeftThumbstickDown, Input.Buttons.LeftThumbstickUp ),
                    Direction( Input.Buttons.RightThumbstickLeft, Input.Buttons.RightThumbstickRight,
                               Input.Buttons.RightThumbstickDown, Input.Buttons.RightThumbstickUp ) );
            }
        }

        public bool IsButtonDown( Buttons button )
        {
            return ( _Buttons & button ) == button;
        }

        private Vector2 Direction( Buttons left, Buttons right, Buttons down, Buttons up )
        {
            float x = ( IsButtonDown( right ) ? 1f : 0f ) - ( IsButtonDown( left ) ? 1f : 0f );
            float y = ( IsButtonDown( up ) ? 1f : 0f ) - ( IsButtonDown( down ) ? 1f : 0f );
            float length = ( float )Math.Sqrt( x * x + y * y );
            return length > 0f ? new Vector2( x / length, y / length ) : new Vector2();
        }
    }

    public struct GamePadButtons
    {
        private Buttons _Buttons;

        public GamePadButtons( Buttons buttons )
        {
            _Buttons = buttons;
        }

        public ButtonState LeftShoulder { get { return Get( Buttons.LeftShoulder ); } }
        public ButtonState RightShoulder { get { return Get( Buttons.RightShoulder ); } }

        private ButtonState Get( Buttons button )
        {
            return ( _Buttons & button ) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadDPad
    {
        private Buttons _Buttons;

        public GamePadDPad( Buttons buttons )
        {
            _Buttons = buttons;
        }

        public ButtonState Up { get { return Get( Buttons.DPadUp ); } }

        private ButtonState Get( Buttons button )
        {
            return ( _Buttons & button ) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks( Vector2 left, Vector2 right )
        {
            Left = left;
            Right = right;
        }

        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    #endregion

    #region GamePad

    /// <summary>
    /// The pads: player one's is fed line by line from standard input (or a reader given to ReadFrom),
    /// the other three are not connected.
    /// </summary>
    public static class GamePad
    {
        #region InputSource

        /// <summary>Lines queued by a reader thread, and whether the reader hit its end.</summary>
        private class InputSource
        {
            public ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
            public volatile bool Ended;
        }

        #endregion

        private static readonly object _Lock = new object();
        private static GamePadState[] _States = { new GamePadState( true, 0 ), new GamePadState(), new GamePadState(), new GamePadState() };
        private static InputSource _Source;
        private static bool _InputEnded;

        public static GamePadState GetState( PlayerIndex playerIndex )
        {
            return _States[( int )playerIndex];
        }

        /// <summary>
        /// Sets a pad's pressed buttons until the next frame (for callers without standard input).
        /// </summary>
        public static void SetState( PlayerIndex playerIndex, params Buttons[] buttons )
        {
            Buttons held = 0;
            foreach( Buttons button in buttons )
                held |= button;
            _States[( int )playerIndex] = new GamePadState( true, held );
        }

        /// <summary>
        /// True once the input has ended and every line read has been played.
        /// </summary>
        public static bool InputEnded
        {
            get { return _InputEnded; }
        }

        /// <summary>
        /// Reads player one's input from the given reader from now on (standard input unless called).
        /// </summary>
        public static void ReadFrom( TextReader reader )
        {
            InputSource source = new InputSource();
            Thread thread = new Thread( () =>
            {
                string line;
                while( ( line = reader.ReadLine() ) != null )
                    source.Lines.Enqueue( line );
                source.Ended = true;
            } );
            thread.IsBackground = true;
            lock( _Lock )
            {
                _Source = source;
                _InputEnded = false;
            }
            thread.Start();
        }

        /// <summary>
        /// Starts a frame: player one holds the buttons of the next line read, or none if no line came.
        /// </summary>
        public static void NextFrame()
        {
            lock( _Lock )
            {
                if( _Source == null )
                    ReadFrom( Console.In );

                bool ended = _Source.Ended;
                string line;
                if( _Source.Lines.TryDequeue( out line ) )
                    _States[0] = new GamePadState( true, Parse( line ) );
                else
                {
                    _States[0] = new GamePadState( true, 0 );
                    _InputEnded = ended;
                }
            }
        }

        private static Buttons Parse( string line )
        {
            Buttons held = 0;
            foreach( string word in line.Split( new char[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                Buttons button;
                if( Enum.TryParse( word, true, out button ) && Enum.IsDefined( typeof( Buttons ), button ) )
                    held |= button;
                else
                    Console.Error.WriteLine( "GamePad: no button named '" + word + "'" );
            }
            return held;
        }
    }

    #endregion
}

/*
 * Shows a black title screen with a press-Start prompt once content has loaded, and each frame
 * checks all four pads for a fresh Start press from a signed-in gamer. On such a press it records
 * every signed-in gamer under their pad index and passes the pressing pad's index to the program.
 * From then on it ignores the pads and only advances the storage manager, resetting to the main
 * menu once it reports SavingComplete.
 */
using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;
using Microsoft.Xna.Framework.GamerServices;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Input;
using BraveTo.SunBurn.Framework.Primitives;

namespace GameLibrary
{
    /// <summary>
    /// The title screen: once the content is loaded, waits for Start on any pad with a signed-in gamer,
    /// then loads (or creates) that player's save and goes on to the main menu.
    /// </summary>
    public class StartScreen : GameScreen
    {
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Last frame's Start state for each pad index 0 to 3, so a held button counts once: held
        /// over frames n and n+1, it is a new press only at n.
        /// </summary>
        private bool[] startWasPressed = new bool[4];
        private bool loadingSave;

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch();
            BaseGameProgram program = BaseGameProgram.Instance;
            // Keeps a return to this screen from starting a second loading thread.
            if( !program.loadingThreadStarted )
            {
                program.StartLoadingThread();
            }
        }

        public override void UnloadContent()
        {
        }

        public override void Update( GameTime gameTime )
        {
            BaseGameProgram program = BaseGameProgram.Instance;

            // After a press is accepted, pad input is no longer read; only the storage request
            // advances.
            if( loadingSave )
            {
                program.storageManager.UpdateStorage();
                if( program.storageManager.savingState == SavingState.SavingComplete )
                {
                    program.ResetToMainMenu();
                }
                return;
            }

            for( PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++ )
            {
                GamePadState pad = program.GetGamePad( index );
                bool startPressed = pad != null && pad.StartButtonPressed;
                bool newPress = startPressed && !startWasPressed[( int )index];
                startWasPressed[( int )index] = startPressed;

                // A press before content has loaded is still stored in startWasPressed, so the
                // player must release and press again. The loadingSave check also blocks a later
                // pad in the same loop pass.
                if( newPress && program.contentLoaded && !loadingSave )
                {
                    SignedInGamer gamer = Gamer.SignedInGamers[index];
                    if( gamer != null )
                    {
                        // Clearing first drops gamers who are no longer signed in.
                        program.gamers.Clear();
                        foreach( SignedInGamer signedInGamer in Gamer.SignedInGamers )
                        {
                            program.gamers[signedInGamer.PlayerIndex] = signedInGamer;
                        }
                        loadingSave = true;
                        program.OnPlayerStartPressComplete( index );
                    }
                }
            }
        }

        public override void Draw( GameTime gameTime )
        {
            Platform.Instance.GraphicsDevice.Clear( new Color( 0, 0, 0 ) );
            // Until content has loaded, only the black clear is drawn.
            if( BaseGameProgram.Instance.contentLoaded )
            {
                spriteBatch.Begin( SpriteSortMode.Deferred );
                spriteBatch.DrawText( Fonts.Orion24, "Avatar Hollow - Press Start", new Vector2( 100, 100 ), Color.White );
                spriteBatch.End();
            }
        }
    }
}

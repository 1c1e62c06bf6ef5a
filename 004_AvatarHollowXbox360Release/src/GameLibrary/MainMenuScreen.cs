/*
 * Shows the main menu and starts the music. A fresh press of A asks the program to generate the
 * dungeon. After that, each update only waits for the dungeon screen's completion flag and
 * switches to that screen once the flag is set.
 */
using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Input;
using BraveTo.SunBurn.Framework.Primitives;

namespace GameLibrary
{
    /// <summary>
    /// The main menu: plays the menu music; A generates the dungeon and enters it once it is ready.
    /// </summary>
    public class MainMenuScreen : GameScreen
    {
        private SpriteBatch spriteBatch;
        /// <summary>
        /// This starts true, so an A still held from the previous screen must be released before it
        /// counts.
        /// </summary>
        private bool aWasPressed = true;
        private bool generating;

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch();
            BaseGameProgram.Instance.MusicManager.Play();
        }

        public override void UnloadContent()
        {
        }

        public override void Update( GameTime gameTime )
        {
            BaseGameProgram program = BaseGameProgram.Instance;

            if( generating )
            {
                if( program.mainGameScreen.dungeonGenerationComplete )
                {
                    generating = false;
                    Platform.Instance.SetGameScreen( program.mainGameScreen );
                }
                return;
            }

            // With no gamer, the first pad is read; a missing pad counts as A not pressed.
            GamePadState pad = program.GetGamePad( program.player.gamer != null ? program.player.gamer.PlayerIndex : PlayerIndex.One );
            bool aPressed = pad != null && pad.AButtonPressed;
            if( aPressed && !aWasPressed )
            {
                generating = true;
                // The flag is cleared before generation starts, so a generation that finishes
                // inside the call still leaves it set.
                program.mainGameScreen.dungeonGenerationComplete = false;
                program.GenerateDungeon();
            }
            aWasPressed = aPressed;
        }

        public override void Draw( GameTime gameTime )
        {
            Platform.Instance.GraphicsDevice.Clear( new Color( 0, 0, 0 ) );
            spriteBatch.Begin( SpriteSortMode.Deferred );
            spriteBatch.DrawText( Fonts.Orion24, generating ? "Generating the dungeon..." : "Press A to enter the dungeon", new Vector2( 100, 100 ), Color.White );
            spriteBatch.End();
        }
    }
}

using System;
using AvatarHollow_Xbox360Release;
using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;
using BraveTo.SunBurn.Engine.Lights;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Input;
using BraveTo.SunBurn.Framework.Primitives;

namespace GameLibrary
{
    /// <summary>
    /// The dungeon: the player walks and animates, every player is drawn with its items; Y shows or hides
    /// the held item's offset helper; Back saves and returns to the main menu.
    /// </summary>
    public class MainGameScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The dungeon being played.
        /// </summary>
        public Dungeon dungeon1;

        /// <summary>
        /// The dungeon's monsters.
        /// </summary>
        public MonsterManager monsterManager = new MonsterManager();

        /// <summary>
        /// Set by the dungeon generation once dungeon, monsters and items are ready.
        /// </summary>
        public volatile bool dungeonGenerationComplete;

        /// <summary>
        /// The held item's offset helper, and whether it is shown.
        /// </summary>
        public ItemWorldHelper itemWorldHelper = new ItemWorldHelper();
        public bool showItemWorldHelper;

        private bool yWasPressed;
        private bool backWasPressed;
        private bool saving;

        private Matrix view;
        private Matrix projection;

        #endregion

        /// <summary>
        /// Lights the scene: a dim ambient light and one directional light from above.
        /// </summary>
        public MainGameScreen()
        {
            LightManager lightManager = BaseGameProgram.Instance.SceneInterface.LightManager;

            AmbientLight ambient = new AmbientLight();
            ambient.DiffuseColor = new Vector3( 0.3f, 0.3f, 0.3f );
            lightManager.Submit( ambient );

            DirectionalLight sun = new DirectionalLight();
            sun.DiffuseColor = new Vector3( 0.8f, 0.8f, 0.7f );
            sun.Direction = new Vector3( -0.5f, -1f, -0.5f );
            lightManager.Submit( sun );
        }

        #region GameScreen

        /// <summary>
        /// Puts the player at the dungeon's start.
        /// </summary>
        public override void LoadContent()
        {
            Player player = BaseGameProgram.Instance.player;
            player.position = dungeon1.StartPosition;
            player.PlayAnimation( AnimationType.IDLE );
            saving = false;
            yWasPressed = true;
            backWasPressed = true;
        }

        public override void UnloadContent()
        {
        }

        public override void Update( GameTime gameTime )
        {
            BaseGameProgram program = BaseGameProgram.Instance;
            Player player = program.player;

            if( saving )
            {
                program.storageManager.UpdateStorage();
                if( program.storageManager.savingState == SavingState.SavingComplete )
                {
                    saving = false;
                    program.ResetToMainMenu();
                }
                return;
            }

            GamePadState pad = program.GetGamePad( player.gamer != null ? player.gamer.PlayerIndex : PlayerIndex.One );
            bool yPressed = pad != null && pad.DButtonPressed;
            bool backPressed = pad != null && pad.SelectButtonPressed;

            if( yPressed && !yWasPressed )
            {
                showItemWorldHelper = !showItemWorldHelper;
            }
            if( backPressed && !backWasPressed )
            {
                saving = true;
                program.storageManager.CreateStorageRequest( StorageOperation.Save );
            }
            yWasPressed = yPressed;
            backWasPressed = backPressed;

            player.Update( gameTime );
            foreach( Player other in program.players.Values )
            {
                if( other != player )
                {
                    other.UpdateRemote( gameTime );
                }
            }

            if( showItemWorldHelper )
            {
                itemWorldHelper.HandleInput( player.itemManager.heldItem );
            }

            program.SceneInterface.Update( gameTime );
        }

        public override void Draw( GameTime gameTime )
        {
            BaseGameProgram program = BaseGameProgram.Instance;
            GraphicsDevice device = Platform.Instance.GraphicsDevice;
            device.Clear( new Color( 0, 0, 0 ) );

            // A camera behind and above the player, looking at its chest.
            Vector3 target = program.player.position + new Vector3( 0, 1f, 0 );
            view = Matrix.CreateLookAt( target + new Vector3( 0, 2f, 5f ), target, Vector3.Up );
            Viewport viewport = device.Viewport;
            projection = Matrix.CreatePerspectiveFieldOfView( ( float )Math.PI / 4f, ( float )viewport.Width / viewport.Height, 0.1f, 100f );

            foreach( Player other in program.players.Values )
            {
                other.Draw( gameTime, view, projection );
            }
            foreach( Player other in program.players.Values )
            {
                other.DrawAfterRendering( gameTime, view, projection );
            }

            if( showItemWorldHelper )
            {
                itemWorldHelper.Draw();
            }
        }

        #endregion
    }
}

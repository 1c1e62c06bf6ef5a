using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Input;

namespace GameLibrary
{
    /// <summary>
    /// The game's program on the framework: owns the content, the scene interface, the music, the players
    /// and the storage, and leads from the start screen to the menu and into the dungeon.
    /// </summary>
    public abstract class BaseGameProgram : Program
    {
        #region Fields

        /// <summary>
        /// The running program.
        /// </summary>
        public static BaseGameProgram Instance;

        /// <summary>
        /// The game's content ("Content.xdb").
        /// </summary>
        public ContentDatabase ContentDatabase;

        /// <summary>
        /// The scene the game draws in.
        /// </summary>
        public SceneInterface SceneInterface;

        /// <summary>
        /// Plays the menu music.
        /// </summary>
        public MusicManager MusicManager = new MusicManager();

        /// <summary>
        /// The local player.
        /// </summary>
        public Player player;

        /// <summary>
        /// Every player in the game, local and remote, by gamertag.
        /// </summary>
        public Dictionary<string, Player> players = new Dictionary<string, Player>();

        /// <summary>
        /// The gamers signed in, by the pad they play on.
        /// </summary>
        public Dictionary<PlayerIndex, SignedInGamer> gamers = new Dictionary<PlayerIndex, SignedInGamer>();

        /// <summary>
        /// The dungeon screen.
        /// </summary>
        public MainGameScreen mainGameScreen;

        /// <summary>
        /// Saves and loads the player's data.
        /// </summary>
        public StorageManager storageManager;

        /// <summary>
        /// Whether the loading thread has been started, and whether it has loaded the content.
        /// </summary>
        public bool loadingThreadStarted;
        public volatile bool contentLoaded;

        #endregion

        protected BaseGameProgram()
        {
            Instance = this;
        }

        #region Platform

        /// <summary>
        /// The preferences the scene interface is set up with.
        /// </summary>
        public virtual SystemPreferences GetSystemPreferences()
        {
            return new SystemPreferences();
        }

        /// <summary>
        /// Called with the newly made scene interface.
        /// </summary>
        public virtual void OnInitializeSceneInterface( SceneInterface sceneInterface )
        {
            SceneInterface = sceneInterface;
        }

        public override void OnPreparePresentationParameters( PresentationParameters parameters )
        {
        }

        /// <summary>
        /// Opens the content, makes the scene interface and the dungeon screen, and shows the start screen.
        /// </summary>
        public override void OnPlatformInitializationComplete()
        {
            ContentDatabase = new ContentDatabase( "Content" );

            SceneInterface sceneInterface = new SceneInterface();
            sceneInterface.ApplyPreferences( GetSystemPreferences() );
            OnInitializeSceneInterface( sceneInterface );

            mainGameScreen = new MainGameScreen();
            ResetToStartScreen();
        }

        /// <summary>
        /// The pad of the player index, read through the framework's input device; null if none.
        /// </summary>
        public GamePadState GetGamePad( PlayerIndex playerIndex )
        {
            return Platform.Instance.InputDevice.GetGamePadStates().GetByPlayerNumber( ( int )playerIndex );
        }

        public override void Dispose()
        {
            if( ContentDatabase != null )
            {
                ContentDatabase.Unload();
            }
            if( SceneInterface != null )
            {
                SceneInterface.Unload();
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Starts loading the game's content; the start screen calls it once.
        /// </summary>
        public virtual void StartLoadingThread()
        {
            loadingThreadStarted = true;
        }

        /// <summary>
        /// Loads the game's content (on the loading thread).
        /// </summary>
        protected virtual void LoadContent()
        {
            Fonts.LoadContent( ContentDatabase );
            MusicManager.LoadContent( ContentDatabase );
            contentLoaded = true;
            LoadingThreadEnded();
        }

        /// <summary>
        /// Called on the loading thread once the content is loaded.
        /// </summary>
        public virtual void LoadingThreadEnded()
        {
        }

        #endregion

        #region Game flow

        /// <summary>
        /// Called when Start was pressed on a pad: loads or creates the player's save.
        /// </summary>
        public virtual void OnPlayerStartPressComplete( PlayerIndex playerIndex )
        {
            storageManager.CreateStorageRequest( StorageOperation.Load );
        }

        /// <summary>
        /// Makes a player of the game's kind.
        /// </summary>
        public abstract Player CreatePlayer();

        /// <summary>
        /// Generates the dungeon, setting mainGameScreen.dungeonGenerationComplete when done.
        /// </summary>
        public virtual void GenerateDungeon()
        {
        }

        /// <summary>
        /// Shows the main menu.
        /// </summary>
        public virtual void ResetToMainMenu()
        {
            Platform.Instance.SetGameScreen( new MainMenuScreen() );
        }

        /// <summary>
        /// Shows the start screen.
        /// </summary>
        public virtual void ResetToStartScreen()
        {
            Platform.Instance.SetGameScreen( new StartScreen() );
        }

        #endregion
    }
}

/*
 * Runs the Xbox 360 build of the game on top of BaseGameProgram. Main starts the game loop on an
 * XNAPlatform, and the overrides supply rendering preferences, a 1280x720 back buffer and
 * avatar-based players. Content loading and dungeon generation each start a new thread pinned to
 * hardware thread 3, so the calling thread returns at once. Dungeon completion is signalled only
 * through mainGameScreen.dungeonGenerationComplete, and any failure sends the game back to the
 * main menu. OnPlatformInitializationComplete creates the avatar player and storage manager, which
 * OnPlayerStartPressComplete then binds to the gamer who pressed Start.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using GameLibrary;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Graphics;
using AvatarHollow_Xbox360Release;
using BraveTo.SunBurn.Engine.Core;
using Microsoft.Xna.Framework;
using System.Threading;
namespace Xbox360
{
    public class Xbox360Program : BaseGameProgram
    {
        IServiceProvider Services = null;

        int[] cores = new int[] { 3, 5 };
        

        static void Main()
        {
            // The using block disposes the platform once Run returns, when the game loop exits.
            using (XNAPlatform platform = new XNAPlatform(GraphicsProfile.Any))
            {
                platform.RunAsGameLoop.Run<Xbox360Program>();
            }
        }

        public override SystemPreferences GetSystemPreferences()
        {
            SystemPreferences systemPreferences = new SystemPreferences();

            systemPreferences.EffectDetail = DetailPreference.Medium;

            systemPreferences.LightingDetail = DetailPreference.Low;

            //enable shadow mapping
            systemPreferences.ShadowDetail = DetailPreference.Low;

            //maximum shadow quality
            systemPreferences.ShadowQuality = 1.0f;

            systemPreferences.PostProcessingDetail = DetailPreference.Low;
            systemPreferences.TextureSampling = SamplingPreference.Anisotropic;
            systemPreferences.MaxAnisotropy = 4;

            return systemPreferences;
        }

        public override void OnInitializeSceneInterface(BraveTo.SunBurn.Engine.Core.SceneInterface sceneInterface)
        {
            SceneInterface = sceneInterface;
        }

        public override void LoadingThreadEnded()
        {
        }

        public override void StartLoadingThread()
        {
            // base.StartLoadingThread runs first on the calling thread; LoadContent then runs on
            // its own thread, and nothing here waits for it to finish.
            base.StartLoadingThread();
            
            
            Thread t = new Thread(new ThreadStart(this.LoadContent));
            t.Start();
        }

        protected override void LoadContent()
        {
            // SetProcessorAffinity exists only in XNA's Xbox 360 build; it pins this loading
            // thread to hardware thread 3.
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });
            base.LoadContent();
        }

        public override void GenerateDungeon()
        {
            Thread dungeonThread = new Thread(new ThreadStart(this.MakeDungeon));
            dungeonThread.Start();
        }
        
        private void MakeDungeon()
        {
            try
            {
                Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });

                // The steps run in a fixed order: build the dungeon, generate monster packs, stop
                // the music, initialise items. The completion flag is set last, so the main screen
                // only sees it once every earlier step has succeeded.
                this.mainGameScreen.dungeon1 = new Dungeon();
                BaseGameProgram.Instance.mainGameScreen.monsterManager.GeneratePacks();
                BaseGameProgram.Instance.MusicManager.Stop();
                BaseGameProgram.Instance.player.itemManager.Init();
                GameLibrary.BaseGameProgram.Instance.mainGameScreen.dungeonGenerationComplete = true;
            }
            catch (Exception e)
            {
                // If any step throws, the flag stays unset, the exception is written to the
                // console, and the game resets to the main menu.
                Console.Write(e);
                GameLibrary.BaseGameProgram.Instance.ResetToMainMenu();
            }
        }

        //Use this to change things before XNA's Platform is initialized
        public override void OnPreparePresentationParameters(BraveTo.SunBurn.Framework.Graphics.PresentationParameters parameters)
        {
            parameters.BackBufferWidth = 1280;
            parameters.BackBufferHeight = 720;
        }

        public override void OnPlatformInitializationComplete()
        {
            base.OnPlatformInitializationComplete();

            AvatarUtil.LoadContent();
            player = new AvatarPlayer();
            player.LoadContent();
            storageManager = new StorageManagerXBox();
        }

        public override void OnPlayerStartPressComplete(PlayerIndex playerIndex)
        {
            // Scans the signed-in gamers for the one at playerIndex. A match attaches that gamer
            // to the single existing AvatarPlayer and loads its avatar.
            foreach (SignedInGamer g in gamers.Values)
            {
                if (g.PlayerIndex == playerIndex)
                {
                    AvatarPlayer av = (AvatarPlayer)player;
                    av.gamer = g;
                    av.LoadAvatar(g);
                } 
            }

            // Registers the player under its gamertag; registering the same gamertag again
            // replaces the earlier entry.
            players[player.gamer.Gamertag] = player;

            base.OnPlayerStartPressComplete(playerIndex);
        }

        public override GameLibrary.Player CreatePlayer()
        {
 	         // Each call returns a new AvatarPlayer, separate from the one built in
 	         // OnPlatformInitializationComplete.
 	         return new AvatarPlayer();
        }
    }
}

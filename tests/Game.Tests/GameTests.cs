/*
 * Tests the game in two ways: by running its entry point with input scripted frame by frame
 * through XNAGameLoop.InputFrame, or by building the program's parts by hand on a new XNA
 * platform. xUnit makes a fresh instance per test, so the constructor points XNA_STORAGE at a
 * unique temporary folder and Dispose removes it; saves the tests read back land under it. Static
 * state such as BaseGameProgram.Instance, loaded animations, fonts and pad states outlives each
 * run. Play therefore resets some of it before invoking Main, and tests release the pads they
 * press.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AvatarAnimationCore;
using AvatarHollow_Xbox360Release;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using ContentBuilding;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xbox360;
using Xunit;
using Primitives = BraveTo.SunBurn.Framework.Primitives;

namespace Game.Tests
{
    /// <summary>
    /// The game's jobs, through Xbox360Program as Main runs it (scripted pads) or through its parts on the platform.
    /// </summary>
    public class GameTests : IDisposable
    {
        #region Setup

        /// <summary>
        /// Unique per test instance; the GUID in "N" form is 32 hex digits without dashes.
        /// </summary>
        private readonly string _Storage = Path.Combine( Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString( "N" ) );

        public GameTests()
        {
            Environment.SetEnvironmentVariable( "XNA_STORAGE", _Storage );
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable( "XNA_STORAGE", null );
            // Tests that never save leave no folder, hence the check; the delete is recursive.
            if ( Directory.Exists( _Storage ) )
                Directory.Delete( _Storage, true );
        }

        /// <summary>
        /// Shorthand for the running program; Play nulls it before each Main run.
        /// </summary>
        static BaseGameProgram P { get { return BaseGameProgram.Instance; } }

        static bool Menu() { return Platform.Instance.CurrentGameScreen is MainMenuScreen; }

        static bool Loaded() { return P.contentLoaded; }

        /// <summary>A step: once its condition has held for two frames running, the pad holds the buttons for one frame.</summary>
        static (Func<bool> Until, PlayerIndex Pad, Buttons[] Press) Step( Func<bool> until, params Buttons[] press )
        {
            // Every step built here uses pad One.
            return ( until, PlayerIndex.One, press );
        }

        /// <summary>
        /// Runs Main with the steps as pad input (each within 10 s of frames); the input ends after the last.
        /// </summary>
        static void Play( params (Func<bool> Until, PlayerIndex Pad, Buttons[] Press)[] steps )
        {
            // step indexes the current step, frames counts the frames spent waiting on it, and
            // held counts the consecutive frames its condition has been true.
            int step = 0, frames = 0, held = 0;
            XNAGameLoop.InputFrame = () =>
            {
                // Releases pad One every frame, so a press lasts exactly one frame; other pads
                // keep their state until a test resets them.
                GamePad.SetState( PlayerIndex.One );
                // Returning false once every step has fired ends the input and lets Main return.
                if ( step == steps.Length )
                    return false;
                // 600 frames is the waiting limit; past it, the test fails and names the step.
                Assert.True( ++frames < 600, "step " + step + " never came" );
                // Until runs once per frame, side effects included; a single false frame resets
                // held to 0.
                held = steps[step].Until() ? held + 1 : 0;
                if ( held > 1 )
                {
                    // On the second true frame in a row, the step's buttons are pressed and the
                    // next step starts with fresh counters.
                    GamePad.SetState( steps[step].Pad, steps[step].Press );
                    step++;
                    frames = held = 0;
                }
                return true;
            };
            // Clears what an earlier run left: the program instance, the animation table the first
            // test compares, and the font that test expects Main to load.
            BaseGameProgram.Instance = null;
            AvatarUtil.animationReferenceData.Clear();
            Fonts.Orion24 = null;
            // Invokes the entry point with no arguments; the call blocks until the game loop ends.
            typeof( Xbox360Program ).Assembly.EntryPoint.Invoke( null, null );
        }

        /// <summary>The program's parts on the platform, as the dungeon has them: content, lit scene, an avatar player with its avatar.</summary>
        static AvatarPlayer NewPlayer()
        {
            // Builds a program without running Main and attaches content, scene and main screen
            // before the avatar parts load. The avatar comes from pad One's signed-in gamer.
            Xbox360Program program = new Xbox360Program();
            program.ContentDatabase = new ContentDatabase( "Content" );
            program.SceneInterface = new SceneInterface();
            program.mainGameScreen = new MainGameScreen();
            AvatarUtil.LoadContent();
            AvatarPlayer player = new AvatarPlayer();
            program.player = player;
            player.LoadContent();
            player.LoadAvatar( Gamer.SignedInGamers[PlayerIndex.One] );
            return player;
        }

        /// <summary>A private field of the game's object (what it keeps for drawing).</summary>
        static object Field( object o, string name )
        {
            // Finds only private instance fields declared on the object's own runtime type; a name
            // not found makes GetField return null and the call throw NullReferenceException.
            return o.GetType().GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( o );
        }

        #endregion

        #region Jobs 1, 2, 4, 8: the program

        [Fact]
        public void MainStartsAt720pWithAnimationsPlayerStorageAndContentLoaded()
        {
            IPresentationParameters parameters = null;
            // The condition stores the presentation parameters on every frame, so the value kept
            // is from the frame on which content was loaded.
            Play( Step( () => { parameters = Platform.Instance.GraphicsDevice.PresentationParameters; return Loaded(); } ) );

            Assert.Equal( 1280, parameters.BackBufferWidth );
            Assert.Equal( 720, parameters.BackBufferHeight );
            Assert.Equal( GameContent.Animations, AvatarUtil.animationReferenceData.OrderBy( a => a.Key ).Select( a => a.Value.Name ) );
            Assert.IsType<AvatarPlayer>( P.player );
            Assert.IsType<StorageManagerXBox>( P.storageManager );
            Assert.NotNull( Fonts.Orion24 );
        }

        [Theory]
        [InlineData( PlayerIndex.One, true )]
        [InlineData( PlayerIndex.Two, false )]
        public void StartOnAPadMakesItsSignedInGamerThePlayers( PlayerIndex pad, bool signedIn )
        {
            // The first step presses Start on the given pad instead of pad One. Pad One is signed
            // in and pad Two is not, so for pad Two the second step holds at once and no menu is
            // awaited.
            Play( ( Loaded, pad, new[] { Buttons.Start } ), Step( () => signedIn ? Menu() : true ) );
            // Play releases only pad One, so the pad pressed here is released explicitly.
            GamePad.SetState( pad );

            AvatarPlayer player = ( AvatarPlayer )P.player;
            Assert.Equal( signedIn, player.gamer != null );
            if ( !signedIn )
            {
                Assert.Empty( P.players );
                return;
            }
            Assert.Equal( "Player1", player.gamer.Gamertag );
            Assert.Same( player, P.players["Player1"] );
            Assert.NotNull( player.avatarRenderer );
            Primitives.Color[] picture = new Primitives.Color[64 * 64];
            player.profileImage.GetData( picture );
            // Every pixel of the 64x64 profile picture must be the grey (128,128,128).
            Assert.All( picture, c => Assert.Equal( new Primitives.Color( 128, 128, 128 ), c ) );
        }

        [Theory]
        [InlineData( false )]
        [InlineData( true )]
        public void AInTheMenuGeneratesTheDungeonOrReturnsToTheMenuOnFailure( bool fail )
        {
            GameScreen menu = null;
            bool musicInMenu = false;
            Play( Step( Loaded, Buttons.Start ),
                  Step( () =>
                  {
                      // Captured on each menu frame, so once A is pressed these hold the menu
                      // screen and whether music played there. In the failing case, the player's
                      // item manager is removed while in the menu, which must make generation
                      // fail.
                      menu = Platform.Instance.CurrentGameScreen;
                      musicInMenu = P.MusicManager.IsPlaying;
                      if ( fail && Menu() )
                          P.player.itemManager = null;
                      return Menu();
                  }, Buttons.A ),
                  Step( () => ( fail ? Menu() : Platform.Instance.CurrentGameScreen == P.mainGameScreen )
                              && Platform.Instance.CurrentGameScreen != menu ) );

            Assert.True( musicInMenu );
            Assert.Equal( !fail, P.mainGameScreen.dungeonGenerationComplete );
            if ( fail )
                return;
            // A successful run builds Dungeon.RoomCount rooms and one monster pack fewer, stops
            // the music and leaves the basic sword held.
            Assert.Equal( Dungeon.RoomCount, P.mainGameScreen.dungeon1.rooms.Count );
            Assert.Equal( Dungeon.RoomCount - 1, P.mainGameScreen.monsterManager.packs.Count );
            Assert.False( P.MusicManager.IsPlaying );
            Assert.Equal( "BasicSword", P.player.itemManager.heldItem.name );
        }

        [Fact]
        public void BackInTheDungeonSavesAndReturnsToTheMenuAndTheInputsEndEndsTheProgram()
        {
            Play( Step( Loaded, Buttons.Start ),
                  Step( Menu, Buttons.A ),
                  Step( () => Platform.Instance.CurrentGameScreen == P.mainGameScreen, Buttons.LeftThumbstickUp ),
                  Step( () => { if ( P.player.skills.Count == 0 ) P.player.skills.Add( "Rage" ); return true; }, Buttons.Back ),
                  Step( Menu ) );

            Assert.True( P.player.position.Z < 0 );
            string save = File.ReadAllText( Path.Combine( _Storage, "AvatarHollow", "AvatarHollow.dat" ) );
            // The save file holds item and skill names as XML string elements.
            Assert.Contains( "<string>BasicSword</string>", save );
            Assert.Contains( "<string>Rage</string>", save );
        }

        #endregion

        #region Job 3: storage

        [Fact]
        public void StorageCreatesWithTheBasicSwordThenSavesAndLoadsItemsAndSkills()
        {
            Xbox360Program program = new Xbox360Program();
            StorageManagerXBox storage = new StorageManagerXBox();
            List<SavingState> states = new List<SavingState>();
            // Runs one request to completion, recording the state before the first update and
            // after each one; the loop never ends if SavingComplete is never reached.
            Action<StorageOperation> run = operation =>
            {
                states.Clear();
                storage.CreateStorageRequest( operation );
                for ( states.Add( storage.savingState ); storage.savingState != SavingState.SavingComplete; states.Add( storage.savingState ) )
                    storage.UpdateStorage();
            };

            program.player = new Player();
            run( StorageOperation.Load );
            // A first load passes through device selection and container opening; with no save
            // present, it gives the player the basic sword and writes the file.
            Assert.Equal( new[] { SavingState.ShowStorageDevice, SavingState.ShowingStorageDevice, SavingState.OpeningContainer,
                SavingState.OpeningContainerAsync, SavingState.StorageSelected, SavingState.SavingComplete }, states );
            Assert.Equal( new[] { "BasicSword" }, program.player.itemManager.items.Select( i => i.name ) );
            Assert.True( File.Exists( Path.Combine( _Storage, "AvatarHollow", "AvatarHollow.dat" ) ) );

            program.player.itemManager.AddItem( new Item( "Bow" ) );
            program.player.skills.Add( "Rage" );
            run( StorageOperation.Save );
            // A save starts at OpeningContainer, not at the device prompt the first load showed.
            Assert.Equal( SavingState.OpeningContainer, states[0] );

            // A fresh Player shows that the items and skills checked below come from the file.
            program.player = new Player();
            run( StorageOperation.Load );
            Assert.Equal( new[] { "BasicSword", "Bow" }, program.player.itemManager.items.Select( i => i.name ) );
            Assert.Equal( new[] { "Rage" }, program.player.skills );

            // a save that can't be read ends the load request, so the game goes on, and is not written over
            string file = Path.Combine( _Storage, "AvatarHollow", "AvatarHollow.dat" );
            File.WriteAllText( file, "not a save" );
            storage.CreateStorageRequest( StorageOperation.Load );
            // Three updates must be enough for the failed load to reach SavingComplete.
            for ( int i = 0; i < 3; i++ )
                storage.UpdateStorage();
            Assert.Equal( SavingState.SavingComplete, storage.savingState );
            Assert.Equal( "not a save", File.ReadAllText( file ) );
        }

        #endregion

        #region Jobs 5, 6, 7: animations, drawing, item offsets

        /// <summary>
        /// Rows give animation, elapsed time, expected position and expected hand X. A looping
        /// animation wraps and a holding one stops at its end, so the expected position can be
        /// below the elapsed time. The player stands at X=2, so the hand X includes that offset.
        /// </summary>
        [Theory]
        [InlineData( AvatarAnimations.Run, 1500, 500, 1.85f )]
        [InlineData( AvatarAnimations.Idle, 6000, 1000, 1.75f )]
        [InlineData( AvatarAnimations.SwingHammer, 1500, 1000, 1.95f )]
        public void AnimationsPlayLoopingOrHoldingAndPoseTheBonesInWorldSpace( AvatarAnimations animation, int elapsed, int position, float handX )
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                AvatarPlayer player = NewPlayer();
                player.position = new Primitives.Vector3( 2, 0, 0 );
                player.PlayAnimation( ( AnimationType )animation );
                player.UpdateRemote( new BraveTo.SunBurn.Framework.Core.GameTime { ElapsedGameTime = TimeSpan.FromMilliseconds( elapsed ) } );
                player.Draw( new BraveTo.SunBurn.Framework.Core.GameTime(), Primitives.Matrix.Identity, Primitives.Matrix.Identity );

                Assert.Equal( TimeSpan.FromMilliseconds( position ), player.getCurrentAnimation().CurrentPosition );
                // M41 and M42 hold the hand bone's world translation, checked after one update and
                // one draw.
                Assert.Equal( handX, player.bonesWorldSpace[Item.HandBone].M41, 4 );
                Assert.Equal( 1.3f, player.bonesWorldSpace[Item.HandBone].M42, 4 );
                // Playing the same animation again restarts it at zero.
                player.PlayAnimation( ( AnimationType )animation );
                Assert.Equal( TimeSpan.Zero, player.getCurrentAnimation().CurrentPosition );
            }
        }

        [Fact]
        public void KeyFrameAndBlendedAnimationReadersReadTheirAssets()
        {
            // Assembly-qualified reader type names, filled in with string.Format.
            const string reader = "AvatarHollow_Xbox360Release.{0}, AvatarHollow_Xbox360Release";
            XnbWriter frame = new XnbWriter();
            frame.WriteObject( string.Format( reader, "AvatarKeyFrameDataReader" ), w =>
            {
                // Key-frame payload: bone index 5, sixteen floats of a matrix whose translation
                // row is (1,2,3), and a time of 500 written as a double, which reads back as half
                // a second.
                w.Write( 5 );
                foreach ( float f in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 1, 2, 3, 1 } )
                    w.Write( f );
                w.Write( 500.0 );
            } );
            XnbWriter blend = new XnbWriter();
            // The blended-animation asset has an empty payload; the test only requires it to load
            // as non-null.
            blend.WriteObject( string.Format( reader, "AvatarBlendedAnimationDataReader" ), w => { } );
            string folder = Path.Combine( AppContext.BaseDirectory, "Content" );
            // Writes both assets into a database file in the output Content folder, which
            // ContentDatabase("GameTests") loads below.
            XdbWriter.Write( Path.Combine( folder, "GameTests.xdb" ), new Dictionary<string, byte[]> { { "Frame", frame.ToArray() }, { "Blend", blend.ToArray() } } );

            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                ContentDatabase content = new ContentDatabase( "GameTests" );
                AvatarKeyFrame keyFrame = content.Load<AvatarKeyFrame>( "Frame" );
                Assert.Equal( 5, keyFrame.Bone );
                Assert.Equal( new[] { 1f, 2f, 3f }, new[] { keyFrame.Transform.M41, keyFrame.Transform.M42, keyFrame.Transform.M43 } );
                Assert.Equal( TimeSpan.FromSeconds( 0.5 ), keyFrame.Time );
                Assert.NotNull( content.Load<AvatarBlendedAnimation>( "Blend" ) );
            }
        }

        [Fact]
        public void TheAvatarIsDrawnLitByTheSceneAndTheHeldItemAtItsBone()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                AvatarPlayer player = NewPlayer();
                // Gives and initialises the basic sword before drawing, so an item is drawn at the
                // hand bone.
                player.giveBasicSword();
                player.itemManager.Init();
                player.Draw( new BraveTo.SunBurn.Framework.Core.GameTime(), Primitives.Matrix.Identity, Primitives.Matrix.Identity );

                Assert.Equal( 1, player.avatarRenderer.DrawCount );
                Assert.Equal( new Vector3( 0.3f, 0.3f, 0.3f ), player.avatarRenderer.AmbientLightColor );
                Assert.Equal( new Vector3( 0.8f, 0.8f, 0.7f ), player.avatarRenderer.LightColor );
                Assert.Equal( 12, ( ( XNAGraphicsDevice )platform.GraphicsDevice ).PrimitivesDrawn );
                // Reads the private effect of the private item renderer to get the world matrix
                // the item was drawn with.
                Primitives.Matrix world = ( ( BraveTo.SunBurn.Framework.Graphics.Effects.DefaultEffect )Field( Field( player, "itemRenderer" ), "effect" ) ).World;
                Matrix hand = player.bonesWorldSpace[Item.HandBone];
                // The world translation must equal the hand bone's, and M33 must be 0.8.
                Assert.Equal( new[] { hand.M41, hand.M42, hand.M43, 0.8f }, new[] { world.M41, world.M42, world.M43, world.M33 } );
            }
        }

        [Fact]
        public void ItemOffsetHelperShoulderButtonsChangeTheSelectedOffsetDPadUpSelectsTheNextAndItDrawsThreeLines()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                Fonts.LoadContent( new ContentDatabase( "Content" ) );
                ItemWorldHelper helper = new ItemWorldHelper();
                Action<Buttons[]> press = buttons =>
                {
                    GamePad.SetState( PlayerIndex.One, buttons );
                    // HandleInput gets null; the helper reads pad One itself.
                    helper.HandleInput( null );
                };
                Buttons[] none = new Buttons[0];
                // Worked example: LeftShoulder adds 0.01 to Pos X. The first DPadUp selects the
                // next offset, but the second, still held, does not, so RightShoulder takes 0.01
                // from Y. Five release-and-press pairs move the selection five more, from index 1
                // round to 0, and the last LeftShoulder brings X to 0.02.
                press( new[] { Buttons.LeftShoulder } );
                press( new[] { Buttons.DPadUp } );
                press( new[] { Buttons.DPadUp } );
                press( new[] { Buttons.RightShoulder } );
                for ( int i = 0; i < 5; i++ )
                {
                    press( none );
                    press( new[] { Buttons.DPadUp } );
                }
                press( new[] { Buttons.LeftShoulder } );
                // Releases pad One so the last press does not carry over.
                GamePad.SetState( PlayerIndex.One );

                float[] offsets = ( float[] )Field( helper, "offsets" );
                // Rounding to 4 places absorbs float error from the 0.01 steps.
                Assert.Equal( new[] { 0.02f, -0.01f, 0, 0, 0, 0 }, offsets.Select( o => ( float )Math.Round( o, 4 ) ) );

                helper.Draw();
                // Two triangles per character of the three lines, spaces included; the strings are
                // joined only for counting.
                int glyphs = ( "Object Position X0.02 Y: -0.01 Z: 0" + "Rotation X: 0 Y: 0 Z: 0" + "Selected: Pos X" ).Length;
                Assert.Equal( 2 * glyphs, ( ( XNAGraphicsDevice )platform.GraphicsDevice ).PrimitivesDrawn );
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Input;
using BraveTo.SunBurn.Framework.Primitives;

namespace GameLibrary
{
    /// <summary>
    /// A player in the dungeon: its gamer, items, skills and save data, and its place in the world.
    /// The local player walks from its pad's left thumbstick or D-pad.
    /// </summary>
    public class Player
    {
        #region Fields

        /// <summary>
        /// Walking speed in metres per second.
        /// </summary>
        public const float WalkSpeed = 2.0f;

        /// <summary>
        /// Half the size of the player's collision box, centred above its feet.
        /// </summary>
        private static readonly Vector3 HalfSize = new Vector3( 0.3f, 0.9f, 0.3f );

        /// <summary>
        /// The gamer playing.
        /// </summary>
        public SignedInGamer gamer;

        /// <summary>
        /// The gamer's profile and its picture, once loaded.
        /// </summary>
        public GamerProfile profile;
        public Texture2D profileImage;

        /// <summary>
        /// The avatar's look and the renderer drawing it, once loaded.
        /// </summary>
        public AvatarDescription avatarDescription;
        public AvatarRenderer avatarRenderer;

        /// <summary>
        /// World transform of each avatar bone, from the last draw.
        /// </summary>
        public List<Microsoft.Xna.Framework.Matrix> bonesWorldSpace;

        /// <summary>
        /// What is saved of the player.
        /// </summary>
        public PlayerSaveData saveData = new PlayerSaveData();

        /// <summary>
        /// The player's items.
        /// </summary>
        public ItemManager itemManager = new ItemManager();

        /// <summary>
        /// Names of the skills learnt.
        /// </summary>
        public List<string> skills = new List<string>();

        /// <summary>
        /// Whether the eye position is worked out from the player's position (avatar players leave it to the avatar).
        /// </summary>
        public bool calculateEyePosition = true;

        /// <summary>
        /// Position of the player's feet.
        /// </summary>
        public Vector3 position;

        /// <summary>
        /// The player's world transform and collision box, following its position.
        /// </summary>
        public Matrix World = Matrix.Identity;
        public BoundingBox collisionBounds;

        /// <summary>
        /// The animation being played.
        /// </summary>
        public AnimationType currentAnimationType = AnimationType.IDLE;

        #endregion

        #region Content

        /// <summary>
        /// Loads what the player draws with.
        /// </summary>
        public virtual void LoadContent()
        {
            UpdateWorld();
        }

        /// <summary>
        /// Gives the player the sword every new player starts with.
        /// </summary>
        public void giveBasicSword()
        {
            itemManager.AddItem( new Item( "BasicSword" ) );
            saveData.SetItemData();
        }

        /// <summary>
        /// Receives the gamer's profile.
        /// </summary>
        public virtual void EndGetProfile( IAsyncResult result )
        {
            profile = ( result.AsyncState as Gamer ).EndGetProfile( result );
        }

        #endregion

        #region Update and draw

        /// <summary>
        /// Walks the local player from its pad, playing WALK while moving and IDLE otherwise.
        /// </summary>
        public virtual void Update( GameTime gameTime )
        {
            Vector2 move = Vector2.Zero;
            GamePadState pad = BaseGameProgram.Instance.GetGamePad( gamer != null ? gamer.PlayerIndex : Microsoft.Xna.Framework.PlayerIndex.One );
            if( pad != null )
            {
                move = pad.LeftThumbStick + pad.DPad;
            }

            if( move.X != 0 || move.Y != 0 )
            {
                float step = WalkSpeed * ( float )gameTime.ElapsedGameTime.TotalSeconds;
                Vector3 direction = new Vector3( move.X, 0, -move.Y );
                direction.Normalize();
                position = position + direction * step;

                if( currentAnimationType != AnimationType.WALK )
                {
                    PlayAnimation( AnimationType.WALK );
                }
            }
            else if( currentAnimationType != AnimationType.IDLE )
            {
                PlayAnimation( AnimationType.IDLE );
            }

            UpdateWorld();
        }

        /// <summary>
        /// Updates a player playing on another console; its position comes from there.
        /// </summary>
        public virtual void UpdateRemote( GameTime gameTime )
        {
            UpdateWorld();
        }

        /// <summary>
        /// Draws the player.
        /// </summary>
        public virtual void Draw( GameTime gameTime, Matrix view, Matrix projection )
        {
        }

        /// <summary>
        /// Draws what goes over the rendered scene.
        /// </summary>
        public virtual void DrawAfterRendering( GameTime gameTime, Matrix view, Matrix projection )
        {
        }

        /// <summary>
        /// Starts an animation.
        /// </summary>
        public virtual void PlayAnimation( AnimationType animation )
        {
            currentAnimationType = animation;
        }

        /// <summary>
        /// Moves the world transform and the collision box to the position.
        /// </summary>
        protected void UpdateWorld()
        {
            World = Matrix.CreateTranslation( position );
            Vector3 centre = position + new Vector3( 0, HalfSize.Y, 0 );
            collisionBounds.Min = centre - HalfSize;
            collisionBounds.Max = centre + HalfSize;
        }

        #endregion
    }
}

/*
 * Drives an avatar-based player. Loading sets up animation data and bone storage, and each local
 * or remote update advances the current animation. Each draw converts engine matrices and
 * composite scene lighting into XNA types for the avatar renderer, recomputes world-space bone
 * matrices, then draws attached items. The avatar renderer is created asynchronously once the
 * gamer's avatar description arrives, so avatar drawing and bone updates are skipped until then. A
 * separate profile callback copies the gamer picture into an engine texture, and any failure there
 * resets the program to its start screen.
 */
using System;
using System.Collections.Generic;
using AvatarCommon;
using GameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using BraveTo.SunBurn.Engine;
using BraveTo.SunBurn.Engine.Lights;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Driver.Xna.Graphics;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using GameTime = BraveTo.SunBurn.Framework.Core.GameTime;
using SurfaceFormat = BraveTo.SunBurn.Framework.Graphics.Textures.SurfaceFormat;

namespace AvatarHollow_Xbox360Release
{
    public class AvatarPlayer : GameLibrary.Player
    {
        //Matrix inside of xna
        private Matrix worldXNA;
        private Matrix viewXNA;
        private Matrix projectionXNA;

        //List of all of the animtions
        private Dictionary<int, IAvatarAnimation> animations;

        //Renderer Items
        ItemRenderer itemRenderer = new ItemRenderer();

        //Lighting
        Vector3 xnaAmbientColor = new Vector3();
        Vector3 xnaDiffuseColor = new Vector3();
        Vector3 xnaLightDirection = new Vector3();

        private static Vector3 UP = new Vector3( 0, 1f, 0 );

        public AvatarPlayer() : base()
        {
            base.calculateEyePosition = false;
        }


        public override void LoadContent() 
        {
            base.LoadContent();

            itemRenderer.LoadContent();

            // The list is filled with identity matrices because a capacity alone leaves Count at
            // zero, and BonesToWorldSpace assigns by index, which would throw on an empty list.
            bonesWorldSpace = new List<Matrix>(AvatarRenderer.BoneCount); 
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                bonesWorldSpace.Add(Matrix.Identity);


            worldXNA = Matrix.Identity;

            // Animations are keyed by the int value of AnimationType. Update and Draw index this
            // field directly, so LoadContent must run first; getAnimations creates it lazily
            // instead.
            animations = AvatarUtil.CreateAnimationData();

            

        }


        public override void UpdateRemote(GameTime gameTime)
        { 
            base.UpdateRemote(gameTime);
            // Only IDLE, TPOSE and WALK loop; every other animation plays once. A type with no
            // entry in the dictionary throws KeyNotFoundException here.
            bool isLooping = currentAnimationType == AnimationType.IDLE || currentAnimationType == AnimationType.TPOSE  || currentAnimationType == AnimationType.WALK;
            animations[(int)currentAnimationType].Update(gameTime.ElapsedGameTime, isLooping);
        }

        public override void Update(GameTime gameTime)
        {


            base.Update(gameTime);


            bool isLooping = currentAnimationType == AnimationType.IDLE || currentAnimationType == AnimationType.TPOSE  || currentAnimationType == AnimationType.WALK;
            animations[(int)currentAnimationType].Update(gameTime.ElapsedGameTime, isLooping);
         
        }

        public override void DrawAfterRendering(GameTime gameTime, BraveTo.SunBurn.Framework.Primitives.Matrix view, BraveTo.SunBurn.Framework.Primitives.Matrix projection)
        {

        }

		public override void Draw( GameTime gameTime, BraveTo.SunBurn.Framework.Primitives.Matrix cameraView, BraveTo.SunBurn.Framework.Primitives.Matrix cameraProjection )
		{
            base.Draw( gameTime, cameraView, cameraProjection );
            

            // The ref conversions write into reused fields rather than creating new matrices on
            // every frame.
            XnaMathUtil.toXnaMatrix(cameraView, ref viewXNA);
            XnaMathUtil.toXnaMatrix(cameraProjection, ref projectionXNA);
			XnaMathUtil.toXnaMatrix( World, ref worldXNA);

			// Lighting is sampled once at the collision bounds and shared by the avatar and the
			// attached items below.
			var lighting = BaseGameProgram.Instance.SceneInterface.LightManager.GetCompositeLighting( collisionBounds, 0, LightingType.Geometry );

			// Draw the avatar.
			if( avatarRenderer != null )
			{
				XnaMathUtil.toXnaVector3( lighting.AmbientColor, ref xnaAmbientColor );
				XnaMathUtil.toXnaVector3( lighting.DiffuseColor, ref xnaDiffuseColor );
				XnaMathUtil.toXnaVector3( lighting.Direction, ref xnaLightDirection );

				avatarRenderer.World = worldXNA;
				avatarRenderer.Projection = projectionXNA;
				avatarRenderer.View = viewXNA;
				avatarRenderer.AmbientLightColor = xnaAmbientColor;
				avatarRenderer.LightColor = xnaDiffuseColor;
				avatarRenderer.LightDirection = xnaLightDirection;
				// Draws the pose of the current animation as advanced by the latest Update or
				// UpdateRemote.
				avatarRenderer.Draw( animations[( int )currentAnimationType] );


                // Bone matrices are refreshed after drawing, from the same animation state, so
                // attached items follow this frame's pose.
                BonesToWorldSpace();
            }
		
			// Render the attached items.
			itemRenderer.Draw( gameTime, lighting, this, cameraView, cameraProjection );

		}
        public override void PlayAnimation(AnimationType animation)
        { 
            // The requested animation is rewound before it becomes current, so it always starts
            // from its beginning. Going through getAnimations keeps this working even before
            // LoadContent.
            getAnimations ()[ ( int )(animation)].CurrentPosition = TimeSpan.Zero;
            currentAnimationType = animation;
        }



        public Dictionary<int, IAvatarAnimation> getAnimations()
        {
            if (animations == null)
            {
                animations = AvatarUtil.CreateAnimationData();
            }
            return animations;
        }

        public IAvatarAnimation getCurrentAnimation()
        {
            return getAnimations()[(int)currentAnimationType];
            
        }

		// Update the World-space transformation of each bone hierarchy.
		public void BonesToWorldSpace()
		{
			if (avatarRenderer != null)
			{

				if( avatarRenderer.State == AvatarRendererState.Ready )
				{
					
					// Bones are computed only when the renderer is Ready, since its bind pose and
					// parent data are needed.
					BonesToWorldSpace(avatarRenderer, getCurrentAnimation(), bonesWorldSpace );
					
				}
			}
		}


        // Update the World-space transformation of each bone hierarchy.
        void BonesToWorldSpace( AvatarRenderer renderer, IAvatarAnimation animation, List<Matrix> boneToUpdate)
        { 
            IList<Matrix> bindPose = renderer.BindPose;
 
            IList<Matrix> transforms = animation.BoneTransforms;

            IList<int> parentBones = renderer.ParentBones;
 
 
            for (int bone = 0; bone < AvatarRenderer.BoneCount; bone++) 
            { 
                // A parent index of -1 marks a root bone, which hangs from the renderer's world
                // matrix. Reading boneToUpdate[parent] relies on each parent having a lower index
                // than its child; otherwise the previous frame's parent matrix would be used.
                Matrix parentTransform = (parentBones[bone] == -1) ? renderer.World : boneToUpdate[parentBones[bone]]; 
 
                // XNA's row-vector order applies the animation transform, then the bind pose, then
                // the parent. For example, a root bone with identity transform and bind pose ends
                // up equal to renderer.World.
                boneToUpdate[bone] = Matrix.Multiply( Matrix.Multiply(transforms[bone], bindPose[bone]), parentTransform); 
            } 
        } 

        void LoadAvatarDescription(IAsyncResult result) 
        { 
            // If the description is not valid, avatarRenderer stays null and Draw skips the
            // avatar.
            avatarDescription = AvatarDescription.EndGetFromGamer(result); 
 
            if (avatarDescription.IsValid) 
            { 
                avatarRenderer = new AvatarRenderer(avatarDescription);
                // Only the projection is set here; world, view and lighting are set on every Draw.
                avatarRenderer.Projection = projectionXNA;
            }  
        } 

        /// <summary>
        /// Uses AvatarDescription to load the avatar for a given gamer asynchronously.
        /// </summary>
        public void LoadAvatar(Gamer gamer)
        {
            // Both requests run independently. The gamer is passed as async state so EndGetProfile
            // can recover it from AsyncState.
            AvatarDescription.BeginGetFromGamer(gamer, LoadAvatarDescription, null); 
            gamer.BeginGetProfile(this.EndGetProfile, gamer);
        }


        public override void EndGetProfile(IAsyncResult result)
        {
            try
            {
                // The native XNA device is needed because Texture2D.FromStream takes an XNA
                // GraphicsDevice.
                Microsoft.Xna.Framework.Graphics.GraphicsDevice xnaDevice = (Platform.Instance.GraphicsDevice as XNAGraphicsDevice).NativeObject;

                profile = (result.AsyncState as Gamer).EndGetProfile(result);


                Microsoft.Xna.Framework.Graphics.Texture2D picture;
                using (System.IO.Stream gamerPicture = profile.GetGamerPicture())
                {
                    picture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(xnaDevice, gamerPicture);
                }

                this.profileImage = Platform.Instance.GraphicsDevice.CreateTexture2D(picture.Width, picture.Height, false, false, SurfaceFormat.Color, true);


                // One color is read per pixel, so a 64 by 64 picture gives 4096 entries.
                int count = picture.Width * picture.Height;


                Microsoft.Xna.Framework.Color[] pic = new Microsoft.Xna.Framework.Color[count];
                picture.GetData<Microsoft.Xna.Framework.Color>(pic);

                BraveTo.SunBurn.Framework.Primitives.Color[] newPic = new BraveTo.SunBurn.Framework.Primitives.Color[count];

                for (int i = 0; i < pic.Length; i++)
                {
                    // Each pixel is rebuilt from R, G and B only, so the source alpha is not
                    // copied.
                    newPic[i] = new BraveTo.SunBurn.Framework.Primitives.Color(pic[i].R, pic[i].G, pic[i].B);
                }
                this.profileImage.SetData<BraveTo.SunBurn.Framework.Primitives.Color>(newPic);
            }
            catch (Exception ex)
            {
                // Any failure in the device cast, profile retrieval or texture copy is logged, and
                // the program returns to the start screen.
                System.Console.WriteLine(ex);
                BaseGameProgram.Instance.ResetToStartScreen();
           }
        }
    }
}

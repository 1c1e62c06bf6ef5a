/*
 * Draws the item a player holds as a lit box. LoadContent must run first; it builds the effect and
 * one unit cube mesh that every Draw reuses. Draw stretches the cube to the item's size and places
 * it at the item's bone, using the player's last bone transforms. It then copies the scene's
 * lights into the effect and issues one indexed draw.
 */
using GameLibrary;
using BraveTo.SunBurn.Engine.Lights;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers.Formats;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Primitives;

namespace AvatarCommon
{
    /// <summary>
    /// Draws the item a player holds at its avatar bone: a box of the item's size, lit by the
    /// composite lighting, through the framework's default effect.
    /// </summary>
    public class ItemRenderer
    {
        private DefaultEffect effect;
        private VertexPositionNormalTexture[] vertices;
        private short[] indices;

        /// <summary>
        /// Makes the effect and a unit box mesh (centred on the origin, one unit wide).
        /// </summary>
        public void LoadContent()
        {
            effect = new DefaultEffect();
            effect.DirectionalLightEnabled = true;

            vertices = new VertexPositionNormalTexture[24];
            indices = new short[36];
            // Each face has one outward normal, four vertices (face*4 onwards) and six indices
            // (face*6 onwards), which fills the 24 and 36 slots exactly.
            Vector3[] normals = { Vector3.Up, -Vector3.Up, Vector3.Forward, -Vector3.Forward, new Vector3( 1, 0, 0 ), new Vector3( -1, 0, 0 ) };
            for( int face = 0; face < normals.Length; face++ )
            {
                Vector3 normal = normals[face];
                // Rotating the normal's components gives an axis at right angles to it, and the
                // cross product gives a third, so every coordinate of a corner is ±0.5. For Up,
                // side1 is (1,0,0), side2 is (0,0,-1), and corner 0 is (-0.5,0.5,0.5).
                Vector3 side1 = new Vector3( normal.Y, normal.Z, normal.X );
                Vector3 side2 = Vector3.Cross( normal, side1 );
                vertices[face * 4 + 0] = new VertexPositionNormalTexture( ( normal - side1 - side2 ) * 0.5f, normal, new Vector2( 0, 0 ) );
                vertices[face * 4 + 1] = new VertexPositionNormalTexture( ( normal - side1 + side2 ) * 0.5f, normal, new Vector2( 0, 1 ) );
                vertices[face * 4 + 2] = new VertexPositionNormalTexture( ( normal + side1 + side2 ) * 0.5f, normal, new Vector2( 1, 1 ) );
                vertices[face * 4 + 3] = new VertexPositionNormalTexture( ( normal + side1 - side2 ) * 0.5f, normal, new Vector2( 1, 0 ) );
                // Each quad is two triangles that share corners 0 and 2. Adding face*4 turns these
                // into indices into the whole array; the highest is 23, which fits in a short.
                int[] corners = { 0, 1, 2, 0, 2, 3 };
                for( int i = 0; i < corners.Length; i++ )
                {
                    indices[face * 6 + i] = ( short )( face * 4 + corners[i] );
                }
            }
        }

        /// <summary>
        /// Draws the player's held item at its bone (the bones as last placed in world space).
        /// </summary>
        public void Draw( GameTime gameTime, CompositeLighting lighting, Player player, Matrix view, Matrix projection )
        {
            Item item = player.itemManager.heldItem;
            // Nothing is drawn when no item is held, when the bones have not been placed yet, or
            // when the item's bone index is past the last bone.
            if( item == null || player.bonesWorldSpace == null || item.bone >= player.bonesWorldSpace.Count )
            {
                return;
            }

            Microsoft.Xna.Framework.Matrix bone = player.bonesWorldSpace[item.bone];
            // The sixteen elements of the XNA bone matrix are copied into the framework's matrix
            // type.
            Matrix boneWorld = new Matrix( bone.M11, bone.M12, bone.M13, bone.M14,
                                           bone.M21, bone.M22, bone.M23, bone.M24,
                                           bone.M31, bone.M32, bone.M33, bone.M34,
                                           bone.M41, bone.M42, bone.M43, bone.M44 );

            // In row-vector order, the cube is first stretched to item.size (by default a 0.8-long
            // bar, 0.05 thick), then placed by offset, then carried into the world by the bone.
            effect.World = Matrix.CreateScale( item.size.X, item.size.Y, item.size.Z ) * item.offset * boneWorld;
            effect.View = view;
            effect.Projection = projection;
            effect.AmbientLightColor = lighting.AmbientColor;
            effect.DirectionalLightColor = lighting.DiffuseColor;
            effect.DirectionalLightDirection = lighting.Direction;
            effect.Apply();

            // The count is in triangles: 36 / 3 = 12.
            Platform.Instance.GraphicsDevice.DrawUserIndexedPrimitives( PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3 );
        }
    }
}

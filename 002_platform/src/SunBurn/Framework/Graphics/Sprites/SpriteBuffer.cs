using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Sprites
{
    /// <summary>
    /// Contains a compiled vertex stream of sprites and associated rendering attributes for drawing.
    /// </summary>
    /// <typeparam name="T">The vertex format of the xna SpriteBatch object associated with this.</typeparam>
    public class SpriteBuffer<T>
        where T : struct, ISpriteConvertible, IVertexFormat
    {
        /// <summary>
        /// Data structure for associating rendering effects with sprite primitive counts.
        /// </summary>
        public struct SpriteBufferBatch
        {
            /// <summary>
            /// Effect associated with batch.
            /// </summary>
            public Effect Effect;

            /// <summary>
            /// Casted Effect reference if the effect is a sprite effect.
            /// </summary>
            public ISpriteEffect SpriteEffect;

            /// <summary>
            /// Number of primitives associated with effect.
            /// </summary>
            public int PrimitiveCount;

            /// <summary>
            /// Constructs a new SpriteBufferBatch instance.
            /// </summary>
            /// <param name="effect">The rendering effect associated with this batch.</param>
            /// <param name="primitivecount">The number of primitives to render with the specified effect.</param>
            public SpriteBufferBatch(Effect effect, int primitivecount)
            {
                this.Effect = effect;
                // The cast is done once here so Draw can test for ISpriteEffect without casting
                // per batch. It is null for a null effect or a non-sprite effect.
                this.SpriteEffect = this.Effect as ISpriteEffect;
                this.PrimitiveCount = primitivecount;
            }
        }

        #region Private Variables

        private short[] indices = new short[0];
        private T[] vertices = new T[0];

        private List<SpriteBufferBatch> batches = new List<SpriteBufferBatch>(16);

        private VertexDeclaration vertexDeclaration;

        #endregion

        #region Public Properties

        /// <summary>
        /// Array of index values for this sprite vertex stream.
        /// </summary>
        public short[] Indices
        {
            get { return this.indices; }
        }

        /// <summary>
        /// Array of sprite vertices.
        /// </summary>
        public T[] Vertices
        {
            get { return this.vertices; }
        }

        /// <summary>
        /// The vertex declaration associated with this vertex stream.
        /// </summary>
        public VertexDeclaration VertexDeclaration
        {
            get { return this.vertexDeclaration; }
        }

        /// <summary>
        /// Data which defines the current batch partition of the stream.
        /// </summary>
        public List<SpriteBufferBatch> Batches
        {
            get { return batches; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Draws the sprites associated with this batch using an orthogonal display matrix and the specified sampler state.
        /// </summary>
        /// <param name="samplerState">A constant device sampler state to use for all sprite primitives.</param>
        public void Draw(SamplerState samplerState)
        {
            var device = Platform.Instance.GraphicsDevice;

            // generate orthogonal projection from the viewport width and height
            var viewport = device.Viewport;
            var vwidth = viewport.Width;
            var vheight = device.Viewport.Height;
            var centeroffset = device.PixelCenterOffset;
            // Maps pixel coordinates to clip space with y flipped. For an 800x600 viewport, x 0
            // gives -1 and x 800 gives 1, while y 0 gives 1 and y 600 gives -1, before the pixel
            // centre offset is added.
            var display = Matrix.CreateScale(2f / vwidth, -2f / vheight, 1);
            display.Translation = new Vector3(
                -1f + centeroffset.X, 
                 1f + centeroffset.Y, 
                0);

            // Passing false lets batches whose effect is not an ISpriteEffect draw with the
            // vertices SetData already positioned.
            Draw(ref display, false, samplerState);
        }

        /// <summary>
        /// Draws the sprites associated with this batch using a custom projection matrix and the specified sampler state.
        ///  Requires all sprite effects to implement ISpriteEffect or this call will result in an undefined operation.
        /// </summary>
        /// <param name="projection">The projection matrix to use when drawing this batch.</param>
        /// <param name="samplerState">A constant device sampler state to use for all sprite primitives.</param>
        public void Draw(Matrix projection, SamplerState samplerState)
        {
            Draw(ref projection, true, samplerState);
        }

        /// <summary>
        /// Draws the sprites associated with this batch.
        /// </summary>
        /// <param name="samplerState">A constant device sampler state to use for all sprite primitives.</param>
        private void Draw(ref Matrix projection, bool forcecustomprojections, SamplerState samplerState)
        {
            // Counts the triangles of batches already visited. Each sprite is 2 triangles, 4
            // vertices and 6 indices, so vertex start = offset*2 and index start = offset*3. After
            // a 3-sprite batch (6 triangles), the next starts at vertex 12, index 18.
            var vertexoffset = 0;

            // execute batches
            var device = Platform.Instance.GraphicsDevice;
            
            foreach (var batch in batches)
            {
                // A null-effect batch draws nothing but still advances the offset, keeping later
                // batches aligned.
                if (batch.Effect != null)
                {
                    // setup effect
                    if (batch.SpriteEffect != null)
                    {
                        // sprite effect
                        batch.SpriteEffect.Projection = projection;
                    }
                    else if (forcecustomprojections) // custom effect non-compliant
                    {
                        // Batches before this one have already been drawn when this throws.
                        throw new Exception(
                            "Supplying a custom projection requires all sprite effects to implement ISpriteEffect.");
                    }

                    batch.Effect.Apply(
                        EffectApplyMode.Performance, 
                        samplerState);

                    // render
                    device.DrawUserIndexedPrimitives<T>(
                        PrimitiveType.TriangleList, 
                        vertices,
                        vertexoffset * 2, 
                        batch.PrimitiveCount * 2,
                        indices, 
                        vertexoffset * 3, 
                        batch.PrimitiveCount, 
                        vertexDeclaration);
                }

                // increment offset
                vertexoffset += batch.PrimitiveCount;
            }
        }

        /// <summary>
        /// Compiles the a batch of sprites and packages them as a vertex stream.
        /// </summary>
        /// <param name="sprites">An ISpriteCollection containing all sprites to compile.</param>
        /// <param name="sortMode">The order in which to sort sprites.</param>
        public void SetData(ISpriteCollection sprites, SpriteSortMode sortMode)
        {
            var device = Platform.Instance.GraphicsDevice;

            // generate orthogonal projection from the viewport width and height
            var viewport = device.Viewport;
            // Sprites whose effect is not an ISpriteEffect receive these values here rather than a
            // projection at Draw time. Unlike Draw, no pixel centre offset is included.
            var orthoScale = new Vector2(
                2f / viewport.Width,
                -2f / viewport.Height);
            var orthoTranslate = new Vector2(-1, 1);

            vertexDeclaration = VertexDeclarationCache<T>.VertexDeclaration;

            // sort sprites if needed
            if (sortMode != SpriteSortMode.Deferred)
            {
                sprites.Sort(sortMode);
            }

            // calculate new effect offset locations
            var sprite_count = sprites.Count;
            var vertex_stride = vertexDeclaration.VertexStride;
            var quad_stride = 4 * vertex_stride;
            var vertex_size = sprite_count * quad_stride;
            var index_size = sprite_count * 6;

            // size vertex and index buffers as needed... only grow buffers, never shrink (wasteful)
            if (vertex_size > vertices.Length)
            {
                vertices = new T[vertex_size];
            }

            // Buffers only grow. Entries past this call's sprites keep stale data, and Draw uses
            // only the ranges given by Batches.
            if (index_size > indices.Length)
            {
                indices = new short[index_size];
            }

            var indexbuffer_offset = 0;

            // populate vertex and index buffers
            var vertex_offset = 0;
            // Indices are 16-bit and relative to the current batch's first vertex, so one batch
            // can span at most 8192 sprites (largest index 4*8192-1 = 32767).
            short index_offset = 0;
            // Holds triangles, two per sprite, and becomes the batch's PrimitiveCount.
            int batch_vertex_count = 0;
            Effect lasteffect = null;

            batches.Clear();
            // A new batch starts whenever a sprite's effect differs from the previous one's, so
            // sorting that groups equal effects means fewer draw calls. An empty collection leaves
            // Batches empty.
            for (int i = 0; i < sprite_count; i++)
            {
                // get the sprite
                var current_sprite = sprites[i];

                // trailing batch handling
                if ((current_sprite.Effect != lasteffect) && batch_vertex_count > 0)
                {
                    //store trailing batch
                    batches.Add(new SpriteBufferBatch(lasteffect, batch_vertex_count));

                    // start new batch
                    batch_vertex_count = 0;
                    // Draw supplies each batch's vertex start, so indices restart at zero for
                    // every batch.
                    index_offset = 0;
                }

                // update last effect
                lasteffect = current_sprite.Effect;

                // increment batch vertices
                batch_vertex_count += 2;

                // sprite effect
                if (current_sprite.Effect is ISpriteEffect)
                {
                    // populate vertices
                    vertices[vertex_offset++].SetData(current_sprite, ref Sprite.CornerA);
                    vertices[vertex_offset++].SetData(current_sprite, ref Sprite.CornerB);
                    vertices[vertex_offset++].SetData(current_sprite, ref Sprite.CornerC);
                    vertices[vertex_offset++].SetData(current_sprite, ref Sprite.CornerD);
                }
                else // custom effect
                {
                    // create projected positions
                    vertices[vertex_offset++].SetData(current_sprite, ref Sprite.CornerA, ref orthoScale, ref orthoTranslate);
                    vertices[vertex_offset++].SetData(current_sprite, ref Sprite.CornerB, ref orthoScale, ref orthoTranslate);
                    vertices[vertex_offset++].SetData(current_sprite, ref Sprite.CornerC, ref orthoScale, ref orthoTranslate);
                    vertices[vertex_offset++].SetData(current_sprite, ref Sprite.CornerD, ref orthoScale, ref orthoTranslate);
                }

                // populate indices
                indices[indexbuffer_offset++] = index_offset;
                // Two triangles, 0-1-2 and 2-1-3, share the edge between quad corners 1 and 2.
                indices[indexbuffer_offset++] = (short) (index_offset + 1);
                indices[indexbuffer_offset++] = (short) (index_offset + 2);
                indices[indexbuffer_offset++] = (short) (index_offset + 2);
                indices[indexbuffer_offset++] = (short) (index_offset + 1);
                indices[indexbuffer_offset++] = (short) (index_offset + 3);
                index_offset += 4;
            }

            // final stats
            if (batch_vertex_count > 0)
            {
                // The last run of sprites has no following effect change to close it, so it is
                // added here.
                batches.Add(new SpriteBufferBatch(lasteffect, batch_vertex_count));
            }
        }

        #endregion
    }

}

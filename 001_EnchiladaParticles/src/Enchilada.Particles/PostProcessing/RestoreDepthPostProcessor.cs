/*
 * Post-processor that, at frame end, passes the scene depth buffer, the processed colour target,
 * the far plane and the projection matrices to a loaded effect. It then draws a full-frame quad
 * with default depth-stencil state and opaque blending. The effect is loaded once in the
 * constructor, and preferences are ignored.
 */
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Engine.Rendering;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

namespace Enchilada.Particles.PostProcessing
{
    /// <summary>
    /// Restores the depth buffer.
    /// </summary>
    public class RestoreDepthPostProcessor : BaseRenderTargetPostProcessor
    {
        private Effect effect;
        private float farPlane;

        public RestoreDepthPostProcessor(ContentDatabase content, float farPlane)
        {
            this.farPlane = farPlane;
            this.effect = content.Load<Effect>("Effects\\PostProcessing\\RestoreDepth");
        }

        public override void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public override void EndFrameRendering()
        {
            GraphicsDevice device = Platform.Instance.GraphicsDevice;
            // Captured before the base call, and this captured target is what gets bound as
            // DiffuseMap.
            RenderTarget2D processorTarget = base.ProcessorRenderTarget;
            base.EndFrameRendering();

            RenderTarget2D depth = this.SceneState.FrameBuffers.GetBuffer(FrameBufferType.Depth, false);

            this.effect.Parameters["DepthMap"].SetValue(depth);
            this.effect.Parameters["DiffuseMap"].SetValue(processorTarget);
            this.effect.Parameters["FarPlane"].SetValue(farPlane);
            this.effect.Parameters["Projection"].SetValue(this.SceneState.Projection);
            // The shader gets both the projection and its inverse, with the inverse computed here
            // every frame.
            this.effect.Parameters["InvProjection"].SetValue(Matrix.Invert(this.SceneState.Projection));
            this.effect.SetTechnique(this.effect.Techniques[0]);
            this.effect.Apply();
            // Default depth-stencil state turns on depth testing and writing, and opaque blending
            // makes the quad overwrite colour rather than mix with it.
            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.Opaque;
            FullFrameQuad.Render(base.ProcessorRenderTarget.Width, base.ProcessorRenderTarget.Height);
        }
    }
}

// Stand-in for the SunBurn engine (not rebuilt): the full-frame quad post-processors draw with.
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers.Formats;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Engine.Rendering
{
    /// <summary>
    /// Draws a quad covering the whole render target with the effect already applied.
    /// </summary>
    public static class FullFrameQuad
    {
        private static readonly VertexPositionTexture[] _Vertices = new VertexPositionTexture[4];

        /// <summary>
        /// Draws the quad for a target of the given size: clip space -1..1, texture coordinates 0..1,
        /// shifted by the device's pixel centre offset so texels meet pixels.
        /// </summary>
        public static void Render( int width, int height )
        {
            GraphicsDevice device = Platform.Instance.GraphicsDevice;
            float x = -2f * device.PixelCenterOffset.X / width;
            float y = 2f * device.PixelCenterOffset.Y / height;

            _Vertices[0] = new VertexPositionTexture( new Vector3( -1f + x, 1f + y, 0f ), new Vector2( 0f, 0f ) );
            _Vertices[1] = new VertexPositionTexture( new Vector3( 1f + x, 1f + y, 0f ), new Vector2( 1f, 0f ) );
            _Vertices[2] = new VertexPositionTexture( new Vector3( -1f + x, -1f + y, 0f ), new Vector2( 0f, 1f ) );
            _Vertices[3] = new VertexPositionTexture( new Vector3( 1f + x, -1f + y, 0f ), new Vector2( 1f, 1f ) );
            device.DrawUserPrimitives( PrimitiveType.TriangleStrip, _Vertices, 0, 2 );
        }
    }
}

// Stand-in for the SunBurn engine (not rebuilt): the frame buffers a scene state hands to post-processors.
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Textures;

namespace BraveTo.SunBurn.Engine.Rendering
{
    /// <summary>
    /// The kinds of frame buffer.
    /// </summary>
    public enum FrameBufferType
    {
        /// <summary>
        /// Scene depth, one float per pixel.
        /// </summary>
        Depth
    }

    /// <summary>
    /// Render targets of the back buffer's size, made on the platform's graphics device when first asked for.
    /// </summary>
    public class FrameBuffers
    {
        private readonly Dictionary<KeyValuePair<FrameBufferType, bool>, RenderTarget2D> _Buffers =
            new Dictionary<KeyValuePair<FrameBufferType, bool>, RenderTarget2D>();

        /// <summary>
        /// Gets the buffer of the given type; <paramref name="alternate"/> picks a second buffer of that type.
        /// It is made again when the back buffer's size changed.
        /// </summary>
        public RenderTarget2D GetBuffer( FrameBufferType type, bool alternate )
        {
            GraphicsDevice device = Platform.Instance.GraphicsDevice;
            int width = device.PresentationParameters.BackBufferWidth;
            int height = device.PresentationParameters.BackBufferHeight;
            KeyValuePair<FrameBufferType, bool> key = new KeyValuePair<FrameBufferType, bool>( type, alternate );

            RenderTarget2D buffer;
            if ( !_Buffers.TryGetValue( key, out buffer ) || buffer.Width != width || buffer.Height != height )
            {
                if ( buffer != null )
                    buffer.Dispose();
                buffer = device.CreateRenderTarget2D( width, height, false, SurfaceFormat.Single, DepthFormat.None, 0 );
                _Buffers[key] = buffer;
            }
            return buffer;
        }
    }
}

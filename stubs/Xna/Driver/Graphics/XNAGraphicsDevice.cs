// Stand-in for the XNA Game Studio 4.0 driver of the SunBurn framework (XNAPlatform and its devices):
// the graphics device. It keeps its states, textures, render targets and buffers in memory, builds effect
// programs from their SGFXO byte code, fills cleared targets, and counts draw calls and primitives per frame.
// Nothing is rasterised. Asked for GraphicsProfile.Any it reports the console's own profile.
using System;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Driver.Xna.Graphics
{
    #region XNAGraphicsDevice

    /// <summary>
    /// The console's graphics device, in memory.
    /// </summary>
    public class XNAGraphicsDevice : GraphicsDevice
    {
        /// <summary>
        /// Name of the byte code blob this device reads from an effect's byte codes (an SGFXO effect).
        /// </summary>
        public const string ByteCodeName = "Xna";

        /// <summary>
        /// Number of texture and sampler slots.
        /// </summary>
        public const int SlotCount = 16;

        private readonly GraphicsProfile _GraphicsProfile;
        private PresentationParameters _PresentationParameters = new PresentationParameters();
        private readonly SamplerState[] _SamplerStates = new SamplerState[SlotCount];
        private readonly Texture[] _Textures = new Texture[SlotCount];

        #region Construction

        public XNAGraphicsDevice( GraphicsProfile graphicsProfile )
        {
            _GraphicsProfile = graphicsProfile == GraphicsProfile.Any ? GraphicsProfile.Xbox360_Alias : graphicsProfile;
            NativeObject = new Microsoft.Xna.Framework.Graphics.GraphicsDevice();
        }

        /// <summary>
        /// The XNA graphics device underneath.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.GraphicsDevice NativeObject { get; private set; }

        /// <summary>
        /// The window drawn into (set by SetTargetWindow).
        /// </summary>
        public object TargetWindow { get; private set; }

        /// <summary>
        /// The alternate drawing surface drawn into, or null for the target window.
        /// </summary>
        public AlternateDrawingSurface AlternateDrawingSurface { get; private set; }

        #endregion

        #region Frame statistics

        /// <summary>
        /// Draw calls since the frame began (the last Present).
        /// </summary>
        public int DrawCalls { get; private set; }

        /// <summary>
        /// Primitives drawn since the frame began (the last Present).
        /// </summary>
        public int PrimitivesDrawn { get; private set; }

        /// <summary>
        /// Draw calls of the last presented frame.
        /// </summary>
        public int LastFrameDrawCalls { get; private set; }

        /// <summary>
        /// Primitives of the last presented frame.
        /// </summary>
        public int LastFramePrimitivesDrawn { get; private set; }

        /// <summary>
        /// Frames presented so far.
        /// </summary>
        public int FramesPresented { get; private set; }

        private void CountDraw( int primitiveCount )
        {
            DrawCalls++;
            PrimitivesDrawn += primitiveCount;
        }

        #endregion

        #region State

        public override GraphicsProfile GraphicsProfile { get { return _GraphicsProfile; } }
        public override bool SupportsSharedDepthBuffers { get { return true; } }
        public override IPresentationParameters PresentationParameters { get { return _PresentationParameters; } }
        public override Color BlendFactor { get; set; }
        public override DepthStencilState DepthStencilState { get; set; }
        public override RasterizerState RasterizerState { get; set; }
        public override int ReferenceStencil { get; set; }
        public override Rectangle ScissorRectangle { get; set; }
        public override Viewport Viewport { get; set; }
        public override Vector2 PixelCenterOffset { get { return Vector2.Zero; } }

        public override BlendState BlendState
        {
            get { return _BlendState; }
            set
            {
                if ( value != null )
                    _GraphicsProfile.VerifySupport( value );
                _BlendState = value;
            }
        }
        private BlendState _BlendState;

        /// <summary>
        /// The textures bound to each slot (by effect programs as they are applied).
        /// </summary>
        public Texture[] Textures { get { return _Textures; } }

        /// <summary>
        /// The sampler state of each slot.
        /// </summary>
        public SamplerState[] SamplerStates { get { return _SamplerStates; } }

        /// <summary>
        /// The effect program applied last.
        /// </summary>
        public XNAEffectProgram CurrentEffectProgram { get; set; }

        /// <summary>
        /// The index buffer and vertex buffer set by SetBuffers.
        /// </summary>
        public IndexBuffer IndexBuffer { get; private set; }
        public VertexBuffer VertexBuffer { get; private set; }

        #endregion

        #region Window and presentation

        /// <summary>
        /// Takes the window and its presentation parameters: the back buffer, viewport and scissor
        /// rectangle are sized to it and the default states set. A second call resets the device.
        /// </summary>
        public override void SetTargetWindow( object window, IPresentationParameters presentationParameters )
        {
            bool reset = TargetWindow != null;
            TargetWindow = window;
            _PresentationParameters = presentationParameters == null
                ? new PresentationParameters()
                : new PresentationParameters( presentationParameters );
            ResetToBackBufferSize();

            BlendState = BlendState.Opaque;
            DepthStencilState = DepthStencilState.Default;
            RasterizerState = RasterizerState.CullCounterClockwise;
            BlendFactor = new Color( 255, 255, 255 );
            ResetSamplerStates();
            ResetTextures();

            if ( reset )
                OnReset();
        }

        private void ResetToBackBufferSize()
        {
            IPresentationParameters parameters = AlternateDrawingSurface != null
                ? AlternateDrawingSurface.PresentationParameters
                : _PresentationParameters;
            Viewport = new Viewport( parameters.BackBufferWidth, parameters.BackBufferHeight );
            ScissorRectangle = new Rectangle( 0, 0, parameters.BackBufferWidth, parameters.BackBufferHeight );
        }

        public override AlternateDrawingSurface CreateAlternateDrawingSurface( object window )
        {
            return new XNAAlternateDrawingSurface( new PresentationParameters( _PresentationParameters ) );
        }

        public override void SetAlternateDrawingSurface( AlternateDrawingSurface surface )
        {
            AlternateDrawingSurface = surface;
            ResetToBackBufferSize();
        }

        public override void ResetBackBuffer()
        {
        }

        /// <summary>
        /// Ends the frame: its counts become the last frame's, and the next frame counts from zero.
        /// </summary>
        public override void Present()
        {
            LastFrameDrawCalls = DrawCalls;
            LastFramePrimitivesDrawn = PrimitivesDrawn;
            DrawCalls = 0;
            PrimitivesDrawn = 0;
            FramesPresented++;
        }

        #endregion

        #region Resource creation

        public override BlendState CreateBlendState() { return new XNABlendState(); }
        public override DepthStencilState CreateDepthStencilState() { return new XNADepthStencilState(); }
        public override RasterizerState CreateRasterizerState() { return new XNARasterizerState(); }
        public override SamplerState CreateSamplerState() { return new XNASamplerState(); }

        public override VertexDeclaration CreateVertexDeclaration( params VertexElement[] elements )
        {
            return new XNAVertexDeclaration( elements );
        }

        public override VertexDeclaration CreateVertexDeclaration( int vertexStride, params VertexElement[] elements )
        {
            return new XNAVertexDeclaration( vertexStride, elements );
        }

        /// <summary>
        /// Builds the program from the effect's byte code for this platform (the blob named ByteCodeName).
        /// </summary>
        public override EffectProgram CreateEffectProgram( EffectProgram.MultiPlatformByteCode byteCode )
        {
            return new XNAEffectProgram( this, byteCode.GetByteCode( ByteCodeName ) );
        }

        public override Texture2D CreateTexture2D( int width, int height, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic )
        {
            Texture2D texture = new XNATexture2D( width, height, mipMap, gammaCorrect, format, dynamic );
            _GraphicsProfile.VerifySupport( texture );
            return texture;
        }

        public override TextureCube CreateTextureCube( int size, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic )
        {
            TextureCube texture = new XNATextureCube( size, mipMap, gammaCorrect, format, dynamic );
            _GraphicsProfile.VerifySupport( texture );
            return texture;
        }

        public override Texture3D CreateTexture3D( int width, int height, int depth, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic )
        {
            Texture3D texture = new XNATexture3D( width, height, depth, mipMap, gammaCorrect, format, dynamic );
            _GraphicsProfile.VerifySupport( texture );
            return texture;
        }

        /// <summary>
        /// Creates a render target; a multi-sample count of -1 takes the console's best (4).
        /// </summary>
        public override RenderTarget2D CreateRenderTarget2D( int width, int height, bool mipMap, SurfaceFormat preferredFormat,
                                                             DepthFormat preferredDepthFormat, int preferredMultiSampleCount )
        {
            RenderTarget2D target = new XNARenderTarget2D( width, height, mipMap, preferredFormat, preferredDepthFormat,
                                                           preferredMultiSampleCount < 0 ? 4 : preferredMultiSampleCount );
            _GraphicsProfile.VerifySupport( target );
            return target;
        }

        public override RenderTarget2D CreateRenderTarget2D( int width, int height, bool mipMap, SurfaceFormat preferredFormat,
                                                             RenderTarget2D depthBufferSharedTarget, int preferredMultiSampleCount )
        {
            RenderTarget2D target = new XNARenderTarget2D( width, height, mipMap, preferredFormat, depthBufferSharedTarget.DepthStencilFormat,
                                                           preferredMultiSampleCount < 0 ? 4 : preferredMultiSampleCount );
            _GraphicsProfile.VerifySupport( target );
            return target;
        }

        public override RenderTargetCube CreateRenderTargetCube( int size, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat )
        {
            RenderTargetCube target = new XNARenderTargetCube( size, mipMap, preferredFormat, preferredDepthFormat );
            _GraphicsProfile.VerifySupport( target );
            return target;
        }

        public override VertexBuffer CreateVertexBuffer( VertexDeclaration vertexDeclaration, int vertexCount, bool dynamic )
        {
            return new XNAVertexBuffer( vertexDeclaration, vertexCount, dynamic );
        }

        public override IndexBuffer CreateIndexBuffer( bool indexElement32Bit, int indexCount, bool dynamic )
        {
            IndexBuffer buffer = new XNAIndexBuffer( indexElement32Bit, indexCount, dynamic );
            _GraphicsProfile.VerifySupport( buffer );
            return buffer;
        }

        #endregion

        #region Render targets, samplers, textures, buffers

        /// <summary>
        /// Binds the render targets (the first empty one ends the list); the viewport covers the first
        /// target, or the back buffer when none is set.
        /// </summary>
        protected override void SetRenderTargetsProtected( RenderTargetBinding[] renderTargets )
        {
            int count = 0;
            while ( count < renderTargets.Length && renderTargets[count].RenderTarget != null )
                count++;
            _GraphicsProfile.VerifyRenderTargetSupport( count );

            Texture first = count > 0 ? renderTargets[0].RenderTarget : null;
            if ( first is RenderTarget2D )
            {
                RenderTarget2D target = ( RenderTarget2D )first;
                Viewport = new Viewport( target.Width, target.Height );
                ScissorRectangle = new Rectangle( 0, 0, target.Width, target.Height );
            }
            else if ( first is RenderTargetCube )
            {
                int size = ( ( RenderTargetCube )first ).Size;
                Viewport = new Viewport( size, size );
                ScissorRectangle = new Rectangle( 0, 0, size, size );
            }
            else
                ResetToBackBufferSize();
        }

        public override void SetSamplerStates( SamplerState samplerState )
        {
            SetSamplerStates( samplerState, SlotCount );
        }

        public override void SetSamplerStates( SamplerState samplerState, int count )
        {
            for ( int i = 0; i < count; i++ )
                _SamplerStates[i] = samplerState;
        }

        public override void SetSamplerState( SamplerState samplerState, int slot )
        {
            _SamplerStates[slot] = samplerState;
        }

        public override void ResetSamplerStates()
        {
            SetSamplerStates( SamplerState.LinearWrap );
        }

        public override void ResetTextures()
        {
            Array.Clear( _Textures, 0, _Textures.Length );
        }

        public override void SetBuffers( IndexBuffer indexBuffer, VertexBuffer vertexBuffer, int vertexOffset )
        {
            IndexBuffer = indexBuffer;
            VertexBuffer = vertexBuffer;
        }

        #endregion

        #region Clear and draw

        /// <summary>
        /// With ClearOptions.Target, fills every bound render target (the face bound, for cubes) with the
        /// color. Depth and stencil are not kept.
        /// </summary>
        public override void Clear( ClearOptions options, Vector4 color, float depth, int stencil )
        {
            if ( ( options & ClearOptions.Target ) == 0 )
                return;

            foreach ( RenderTargetBinding binding in CurrentRenderTargetBindings )
            {
                IXNATexture target = binding.RenderTarget as IXNATexture;
                if ( target == null )
                    break;
                target.Levels.Fill( binding.RenderTarget is TextureCube ? ( int )binding.CubeMapFace : 0, color );
            }
        }

        public override void DrawIndexedPrimitives( PrimitiveType primitiveType, int minVertexIndex, int numVertices, int startIndex, int primitiveCount )
        {
            if ( IndexBuffer == null || VertexBuffer == null )
                throw new InvalidOperationException( "Set an index buffer and a vertex buffer before drawing indexed primitives." );
            CountDraw( primitiveCount );
        }

        public override void DrawPrimitives( PrimitiveType primitiveType, int startVertex, int primitiveCount )
        {
            if ( VertexBuffer == null )
                throw new InvalidOperationException( "Set a vertex buffer before drawing primitives." );
            CountDraw( primitiveCount );
        }

        public override void DrawUserIndexedPrimitives<T>( PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
                                                           int[] indexData, int indexOffset, int primitiveCount, VertexDeclaration vertexDeclaration )
        {
            CountDraw( primitiveCount );
        }

        public override void DrawUserIndexedPrimitives<T>( PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
                                                           short[] indexData, int indexOffset, int primitiveCount, VertexDeclaration vertexDeclaration )
        {
            CountDraw( primitiveCount );
        }

        public override void DrawUserPrimitives<T>( PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount,
                                                    VertexDeclaration vertexDeclaration )
        {
            CountDraw( primitiveCount );
        }

        #endregion

        protected override void Dispose( bool disposing )
        {
            ResetTextures();
            SetBuffers( null, null, 0 );
            CurrentEffectProgram = null;
        }
    }

    #endregion
}

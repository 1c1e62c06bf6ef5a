namespace BraveTo.SunBurn.Framework.Graphics
{
    #region Using Statements

    using global::System;
    using BraveTo.SunBurn.Framework.Core;
    using BraveTo.SunBurn.Framework.Graphics.Buffers;
    using BraveTo.SunBurn.Framework.Graphics.Effects;
    using BraveTo.SunBurn.Framework.Graphics.Textures;
    using BraveTo.SunBurn.Framework.Primitives;

    #endregion

    /// <summary>
    /// Base graphics device; each platform provides its own implementation of the abstract members.
    /// </summary>
    public abstract class GraphicsDevice : IDisposable
    {
        #region Events and Debugging

        /// <summary>
        /// This event is fired just before the graphics device is disposed. At this point, all resources are still
        /// valid; however, the device should not be used after the disposing event is fired.
        /// </summary>
        public event EventHandler<EventArgs> DeviceDisposing;

        /// <summary>
        /// An event that is fired after the graphics device has been reset and data has been cleared (render states,
        /// buffers, textures, dynamic resources, and so forth). Any frame data, such as cameras, must also be
        /// reset; for instance, dynamic buffers sized by viewport would still be the original size in cases.
        /// </summary>
        public event EventHandler<EventArgs> DeviceReset;

        /// <summary>
        /// Enables debug statements. Take care when modifying, as it is static. This is only intended as
        /// a means to debug the graphics device itself and does not affect primitives or materials.
        /// </summary>
        public static bool DebugModeEnabled
        {
            get { return debugModeEnabled; }
            set { debugModeEnabled = value; }
        }

        #endregion

        /// <summary>
        /// Fixed number of binding slots the base class tracks. GetRenderTargets requires a
        /// destination at least this long, and SetRenderTargets drops any bindings past this count.
        /// </summary>
        public const int MaximumActiveRenderTargets = 4;

        /// <summary>
        /// One array per device, allocated once and overwritten in place by every SetRenderTarget
        /// or SetRenderTargets call. The same instance is passed to SetRenderTargetsProtected each
        /// time. An implementation that keeps the reference will see it change on the next call, so
        /// it should copy the entries if they must outlive the call.
        /// </summary>
        private readonly RenderTargetBinding[] currentRenderTargetBindings = new RenderTargetBinding[MaximumActiveRenderTargets];
        /// <summary>
        /// The backing field is static, so a change made through any device applies to every
        /// GraphicsDevice in the process.
        /// </summary>
        private static bool debugModeEnabled;

        private bool disposed;

        #region Abstract Methods

        /// <summary>
        /// Discards the state of the backbuffer by setting it all to transparent black.
        /// </summary>
        public abstract void ResetBackBuffer();

        /// <summary>
        /// Sets the current target window to render into. The paramters are platform specific, where
        /// the window type can be altered given the prescribed params.
        /// </summary>
        public abstract void SetTargetWindow(object window, IPresentationParameters presentationParameters);

        /// <summary>
        /// The graphics profile used during creation, which dictates minimum supported hardware.
        /// </summary>
        public abstract GraphicsProfile GraphicsProfile { get; }

        /// <summary>
        /// Whether or not those platform supports shared buffers, such that a larger buffer can be used for a smaller render target.
        /// </summary>
        public abstract bool SupportsSharedDepthBuffers { get; }

        /// <summary>
        /// The current engine logic presentation parameters.
        /// </summary>
        public abstract IPresentationParameters PresentationParameters { get; }

        /// <summary>
        /// The color used for blend operations.
        /// </summary>
        public abstract Color BlendFactor { get; set; }

        /// <summary>
        /// The current blend state.
        /// </summary>
        public abstract BlendState BlendState { get; set; }

        /// <summary>
        /// The current depth stencil state.
        /// </summary>
        public abstract DepthStencilState DepthStencilState { get; set; }

        /// <summary>
        /// The current rasterizer state.
        /// </summary>
        public abstract RasterizerState RasterizerState { get; set; }

        /// <summary>
        /// The current reference stencil value.
        /// </summary>
        public abstract int ReferenceStencil { get; set; }

        /// <summary>
        /// Rectangle which all pixels are within.
        /// </summary>
        public abstract Rectangle ScissorRectangle { get; set; }

        /// <summary>
        /// The current viewport.
        /// </summary>
        public abstract Viewport Viewport { get; set; }

        /// <summary>
        /// The pixel center offset. Typically (0.5, 0.5).
        /// </summary>
        public abstract Vector2 PixelCenterOffset { get; }

        /// <summary>
        /// Whether or not the device has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            // The setter is private, and only Dispose sets it, after Dispose(bool) has returned.
            get { return disposed; }
            private set { disposed = value; }
        }

        /// <summary>
        /// Creates an alternate drawing surface, where the given resource is used to present data.
        /// </summary>
        public abstract AlternateDrawingSurface CreateAlternateDrawingSurface(object window);

        /// <summary>
        /// Create a new device blend state.
        /// </summary>
        public abstract BlendState CreateBlendState();

        /// <summary>
        /// Create a new device depth stencil state.
        /// </summary>
        public abstract DepthStencilState CreateDepthStencilState();

        /// <summary>
        /// Create a new device rasterizer state.
        /// </summary>
        public abstract RasterizerState CreateRasterizerState();

        /// <summary>
        /// Create a new device sampler state.
        /// </summary>
        public abstract SamplerState CreateSamplerState();

        /// <summary>
        /// Create a vertex declaration.
        /// </summary>
        public abstract VertexDeclaration CreateVertexDeclaration(params VertexElement[] elements);

        /// <summary>
        /// Create a vertex declaration with a custom vertex stride.
        /// </summary>
        public abstract VertexDeclaration CreateVertexDeclaration(int vertexStride, params VertexElement[] elements);

        /// <summary>
        /// Creates a new effect program.
        /// </summary>
        public abstract EffectProgram CreateEffectProgram(EffectProgram.MultiPlatformByteCode byteCode);

        /// <summary>
        /// Creates a new texture on the device.
        /// </summary>
        public abstract Texture2D CreateTexture2D(int width, int height, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic);

        /// <summary>
        /// Creates a new cube texture on the device.
        /// </summary>
        public abstract TextureCube CreateTextureCube(int size, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic);

        /// <summary>
        /// Creates a new 3D texture on the device.
        /// </summary>
        public abstract Texture3D CreateTexture3D(int width, int height, int depth, bool mipMap, bool gammaCorrect, SurfaceFormat format, bool dynamic);

        /// <summary>
        /// Creates a new render target.
        /// </summary>
        ///<param name="width">Width of the 2d render target texture.</param>
        ///<param name="height">Height of the 2d render target texture.</param>
        ///<param name="mipMap">Whether or not to support mipmapping.</param>
        ///<param name="preferredFormat">The preferred SurfaceFormat.</param>
        ///<param name="preferredDepthFormat">The preferred DepthFormat.</param>
        ///<param name="preferredMultiSampleCount">The preferred number of samples to use in multi-sampling for hardware level anti-aliasing. Set to 0 to disable (if you don't need it), set to -1 for as good as it gets.</param>
        public abstract RenderTarget2D CreateRenderTarget2D(int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, int preferredMultiSampleCount);

        /// <summary>
        /// Creates a new render target.
        /// </summary>
        ///<param name="width">Width of the 2d render target texture.</param>
        ///<param name="height">Height of the 2d render target texture.</param>
        ///<param name="mipMap">Whether or not to support mipmapping.</param>
        ///<param name="preferredFormat">The preferred SurfaceFormat.</param>
        ///<param name="depthBufferSharedTarget">The RenderTarget2D which contains the DepthBuffer which this target should use to render. Useful for shadows mapping or duals.</param>
        ///<param name="preferredMultiSampleCount">The preferred number of samples to use in multi-sampling for hardware level anti-aliasing. Set to 0 to disable (if you don't need it), set to -1 for as good as it gets.</param>
        public abstract RenderTarget2D CreateRenderTarget2D(int width, int height, bool mipMap, SurfaceFormat preferredFormat, RenderTarget2D depthBufferSharedTarget, int preferredMultiSampleCount);

        /// <summary>
        /// Creates a new cube render target.
        /// </summary>
        public abstract RenderTargetCube CreateRenderTargetCube(int size, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat);

        /// <summary>
        /// Create a vertex buffer on the device.
        /// </summary>
        public abstract VertexBuffer CreateVertexBuffer(VertexDeclaration vertexDeclaration, int vertexCount, bool dynamic);

        /// <summary>
        /// Create an index buffer on the device.
        /// </summary>
        public abstract IndexBuffer CreateIndexBuffer(bool indexElement32Bit, int indexCount, bool dynamic);

        /// <summary>
        /// Clears the device. The Color/Depth/Stencil values are used based upon the ClearOptions. Vector and Stencil can be any value.
        /// </summary>
        public abstract void Clear(ClearOptions options, Vector4 color, float depth, int stencil);

        /// <summary>
        /// Platform-defined graphics device disposal.
        /// </summary>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Renders primitives from the currently set index buffer, index offset + vertex offset.
        /// </summary>
        public abstract void DrawIndexedPrimitives(PrimitiveType primitiveType, int minVertexIndex, int numVertices, int startIndex, int primitiveCount);

        /// <summary>
        /// Renders primitives directly from he currently bound vertex buffer.
        /// </summary>
        public abstract void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount);

        /// <summary>
        /// Renders primitives from the given integer indices and custom vertex declaration.
        /// </summary>
        public abstract void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
                                                         int numVertices, int[] indexData, int indexOffset,
                                                         int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct;

        /// <summary>
        /// Renders primitives from the given short indices and custom vertex declaration.
        /// </summary>
        public abstract void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
                                                         int numVertices, short[] indexData, int indexOffset,
                                                         int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct;

        /// <summary>
        /// Renders primitives from the given array and custom vertex declaration.
        /// </summary>
        public abstract void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
                                                  int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct;

        /// <summary>
        /// Presents the screen buffer.
        /// </summary>
        public abstract void Present();

        /// <summary>
        /// Sets an alternate drawing surface as the current target.
        /// </summary>
        public abstract void SetAlternateDrawingSurface(AlternateDrawingSurface surface);

        /// <summary>
        /// Platform-defined method for setting render targets.
        /// </summary>
        protected abstract void SetRenderTargetsProtected(RenderTargetBinding[] renderTargets);

        /// <summary>
        /// Set the indices and vertex source. Index offset is by element type, and not raw bytes.
        /// </summary>
        public abstract void SetBuffers(IndexBuffer indexBuffer, VertexBuffer vertexBuffer, int vertexOffset);

        /// <summary>
        /// Sets the sampler states.
        /// </summary>
        public abstract void SetSamplerStates(SamplerState samplerState);

        /// <summary>
        /// Sets the sampler state through count-1, used for all (0 through 16).
        /// </summary>
        public abstract void SetSamplerStates(SamplerState samplerState, int count);

        /// <summary>
        /// Sets the current sampler state.
        /// </summary>
        public abstract void SetSamplerState(SamplerState samplerState, int slot);

        /// <summary>
        /// Resets all sampler states.
        /// </summary>
        public abstract void ResetSamplerStates();

        /// <summary>
        /// Sets all textures to null.
        /// </summary>
        public abstract void ResetTextures();

        /// <summary>
        /// This is not virtual, so that derived graphics devices can call into the base version.
        /// </summary>
        public void Dispose()
        {
            // The guard makes repeated Dispose calls no-ops. The order matters: DeviceDisposing is
            // raised first so handlers still see valid resources, then the platform disposal runs,
            // and only then is the flag set. If Dispose(bool) throws, the flag stays false, and a
            // later call raises DeviceDisposing again.
            if (!IsDisposed)
            {
                OnDisposing();
                Dispose(true);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Handlers receive null for the event arguments, not EventArgs.Empty, so they must not
        /// dereference them.
        /// </summary>
        protected virtual void OnDisposing()
        {
            if (DeviceDisposing != null)
                DeviceDisposing(this, null);
        }

        /// <summary>
        /// As in OnDisposing, the event arguments passed to handlers are null.
        /// </summary>
        protected virtual void OnReset()
        {
            if (DeviceReset != null)
                DeviceReset(this, null);
        }

        /// <summary>
        /// The base version only raises DeviceReset. Handlers are told the device has already been
        /// reset, so an override that clears platform state should call this after that work.
        /// </summary>
        public virtual void Reset() { OnReset(); }

        #endregion

        /// <summary>
        /// The currently set render targets; do not assume that all are valid.
        /// Used for flushing render state prior to clearing, where resolve targets are needed.
        /// </summary>
        protected RenderTargetBinding[] CurrentRenderTargetBindings
        {
            // Returns the live backing array, not a copy, so writes through it are what
            // GetRenderTargets later reports. Before the first SetRenderTarget or SetRenderTargets
            // call, the slots hold the array's default element values rather than
            // RenderTargetBinding.Empty.
            get { return currentRenderTargetBindings; } 
        }

        #region Type-Independent Overloads

        /// <summary>
        /// Create a vertex buffer on the device, where the vertex format defines the vertex declaration type.
        /// </summary>
        public VertexBuffer CreateVertexBuffer<T>(int vertexCount, bool dynamic) where T : struct, IVertexFormat
        {
            // Takes the declaration from VertexDeclarationCache<T>, so callers supply only the
            // vertex type. The vertex count and dynamic flag pass through unchanged.
            return CreateVertexBuffer(VertexDeclarationCache<T>.VertexDeclaration, vertexCount, dynamic);
        }

        /// <summary>
        /// Clears all given targets.
        /// </summary>
        public void Clear(Color color)
        {
            // Clears color, depth and stencil together. Depth goes to 1.0, the far end of the 0..1
            // depth range, and stencil goes to 0.
            Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, color.ToVector4(), 1.0f, 0);
        }

        /// <summary>
        /// Clears the device. The Color/Depth/Stencil values are used based upon the ClearOptions.
        /// </summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            // Only converts the color to Vector4 and forwards it. Which of color, depth and
            // stencil are applied still depends on options.
            Clear(options, color.ToVector4(), depth, stencil);
        }

        /// <summary>
        /// Renders primitives from the given int array and vertex format type.
        /// </summary>
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
                                                 int numVertices, int[] indexData,
                                                 int indexOffset, int primitiveCount)
            where T : struct, IVertexFormat
        {
            DrawUserIndexedPrimitives(primitiveType, vertexData, vertexOffset, numVertices, indexData, indexOffset,
                                      primitiveCount, VertexDeclarationCache<T>.VertexDeclaration);
        }

        /// <summary>
        /// Renders primitives from the given short array and vertex format type.
        /// </summary>
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
                                                 int numVertices, short[] indexData,
                                                 int indexOffset, int primitiveCount)
            where T : struct, IVertexFormat
        {
            DrawUserIndexedPrimitives(primitiveType, vertexData, vertexOffset, numVertices, indexData, indexOffset,
                                      primitiveCount, VertexDeclarationCache<T>.VertexDeclaration);
        }

        /// <summary>
        /// Renders primitives from the given vertex data and vertex format.
        /// </summary>
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount)
            where T : struct, IVertexFormat
        {
            DrawUserPrimitives(primitiveType, vertexData, vertexOffset, primitiveCount,
                               VertexDeclarationCache<T>.VertexDeclaration);
        }

        /// <summary>
        /// Copies the currently set render targets into the given array; remaining elements are set to empty.
        /// </summary>
        public void GetRenderTargets(RenderTargetBinding[] targets)
        {
            // The destination must hold every device slot, currently 4. A shorter array throws
            // before anything is copied, and a null array throws NullReferenceException on the
            // Length read.
            if (targets.Length < CurrentRenderTargetBindings.Length)
            {
                throw new Exception(string.Format(
                    "Render target destination array does not contain enough elements. Device has {0} render targets.",
                    CurrentRenderTargetBindings.Length));
            }
            // Extra destination elements are padded. With an array of 6, indices 0 to 3 receive
            // the device bindings, and 4 and 5 receive RenderTargetBinding.Empty.
            for (int i = 0; i < targets.Length; i++)
            {
                if (i < CurrentRenderTargetBindings.Length)
                    targets[i] = CurrentRenderTargetBindings[i];
                else
                    targets[i] = RenderTargetBinding.Empty;
            }
        }

        /// <summary>
        /// Set a single render target. If the render target is a null reference,
        /// graphics device will revert back the the backbuffer.
        /// </summary>
        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            // Slots 1 and up are cleared below, so targets left over from an earlier
            // multiple-target call are not still bound alongside this one.
            currentRenderTargetBindings[0] = renderTarget;

            for (int i = 1; i < CurrentRenderTargetBindings.Length; ++i)
            {
                currentRenderTargetBindings[i] = RenderTargetBinding.Empty;
            }

            SetRenderTargetsProtected(currentRenderTargetBindings);
        }

        /// <summary>
        /// Set a cube map render target.
        /// </summary>
        public void SetRenderTarget(RenderTargetCube renderTarget, CubeMapFace face)
        {
            // Binds one face of the cube into slot 0. The remaining slots are cleared as in the 2D
            // overload.
            currentRenderTargetBindings[0] = new RenderTargetBinding(renderTarget, face);

            for (int i = 1; i < CurrentRenderTargetBindings.Length; ++i)
            {
                currentRenderTargetBindings[i] = RenderTargetBinding.Empty;
            }

            SetRenderTargetsProtected(currentRenderTargetBindings);
        }

        /// <summary>
        /// Set multiple render targets. If the first render target is a null reference,
        /// graphics device will revert back the the backbuffer.
        /// </summary>
        public void SetRenderTargets(RenderTargetBinding[] renderTargets)
        {
            // Always writes every device slot. Entries of renderTargets past the device count are
            // ignored, and missing ones become Empty. For example, passing 2 bindings sets slots 0
            // and 1 and clears 2 and 3, and passing an empty array clears every slot. A null array
            // throws NullReferenceException.
            for (int i = 0; i < CurrentRenderTargetBindings.Length; i++)
            {
                if (i < renderTargets.Length)
                    currentRenderTargetBindings[i] = renderTargets[i];
                else
                    currentRenderTargetBindings[i] = RenderTargetBinding.Empty;
            }

            SetRenderTargetsProtected(currentRenderTargetBindings);
        }

        /// <summary>
        /// Sets the indices and vertex buffer source. Index offset is by element type, and not raw bytes.
        /// Vertex offset is zero.
        /// </summary>
        public void SetBuffers(IndexBuffer indexBuffer, VertexBuffer vertexBuffer)
        {
            SetBuffers(indexBuffer, vertexBuffer, 0);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Protected, so only platform subclasses can construct a device.
        /// </summary>
        protected GraphicsDevice() { }

        #endregion
    }
}

// Stand-in for the XNA Game Studio 4.0 driver of the SunBurn framework (XNAPlatform and its devices):
// vertex and index buffers kept in memory, vertex declarations, device states and alternate drawing surfaces.
using System;
using System.Runtime.InteropServices;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers;

namespace BraveTo.SunBurn.Framework.Driver.Xna.Graphics
{
    #region Buffers

    /// <summary>
    /// A vertex buffer whose bytes stay in memory.
    /// </summary>
    public class XNAVertexBuffer : VertexBuffer
    {
        private readonly byte[] _Data;

        public XNAVertexBuffer( VertexDeclaration vertexDeclaration, int vertexCount, bool dynamic )
            : base( vertexDeclaration, vertexCount, dynamic )
        {
            _Data = new byte[vertexDeclaration.VertexStride * vertexCount];
        }

        protected override void SetDataProtected<T>( T[] data )
        {
            MemoryMarshal.AsBytes( data.AsSpan() ).CopyTo( _Data );
        }

        /// <summary>
        /// Reads the buffer's contents back.
        /// </summary>
        public void GetData<T>( T[] data ) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes( data.AsSpan() );
            _Data.AsSpan( 0, Math.Min( _Data.Length, target.Length ) ).CopyTo( target );
        }
    }


    /// <summary>
    /// An index buffer whose bytes stay in memory.
    /// </summary>
    public class XNAIndexBuffer : IndexBuffer
    {
        private readonly byte[] _Data;

        public XNAIndexBuffer( bool indexElement32Bit, int indexCount, bool dynamic )
            : base( indexElement32Bit, indexCount, dynamic )
        {
            _Data = new byte[( indexElement32Bit ? 4 : 2 ) * indexCount];
        }

        protected override void SetDataProtected<T>( T[] data )
        {
            MemoryMarshal.AsBytes( data.AsSpan() ).CopyTo( _Data );
        }

        /// <summary>
        /// Reads the buffer's contents back.
        /// </summary>
        public void GetData<T>( T[] data ) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes( data.AsSpan() );
            _Data.AsSpan( 0, Math.Min( _Data.Length, target.Length ) ).CopyTo( target );
        }
    }


    /// <summary>
    /// A vertex declaration of this driver.
    /// </summary>
    public class XNAVertexDeclaration : VertexDeclaration
    {
        public XNAVertexDeclaration( params VertexElement[] elements )
            : base( elements )
        {
        }

        public XNAVertexDeclaration( int vertexStride, params VertexElement[] elements )
            : base( vertexStride, elements )
        {
        }
    }

    #endregion


    #region States

    public class XNABlendState : BlendState
    {
    }

    public class XNADepthStencilState : DepthStencilState
    {
    }

    public class XNARasterizerState : RasterizerState
    {
    }

    public class XNASamplerState : SamplerState
    {
    }

    #endregion


    #region XNAAlternateDrawingSurface

    /// <summary>
    /// Another window drawn into, with its own presentation parameters.
    /// </summary>
    public class XNAAlternateDrawingSurface : AlternateDrawingSurface
    {
        private readonly IPresentationParameters _PresentationParameters;

        public XNAAlternateDrawingSurface( IPresentationParameters presentationParameters )
        {
            _PresentationParameters = presentationParameters;
        }

        public override IPresentationParameters PresentationParameters
        {
            get { return _PresentationParameters; }
        }

        public override void Dispose()
        {
        }
    }

    #endregion
}

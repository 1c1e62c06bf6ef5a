/*
 * Covers assorted framework utilities: pooled object factories with their reuse and disposal
 * rules, ByteArraySwizzle byte reversal and game pad lookup by player number. It also covers
 * resources linked to a texture, blend state presets, sampler dirty tracking and an XML round trip
 * of an untyped list. The first test touches most of these once inside one XNAPlatform, and the
 * later tests examine each in detail. Disposable counts its Dispose calls so that tests can demand
 * exactly one disposal per object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Driver.Xna;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Input;
using BraveTo.SunBurn.Framework.Misc;
using BraveTo.SunBurn.Framework.System.Serialization;
using Xunit;
using XnaButtons = Microsoft.Xna.Framework.Input.Buttons;
using XnaGamePad = Microsoft.Xna.Framework.Input.GamePad;
using XnaGamePadState = Microsoft.Xna.Framework.Input.GamePadState;
using XnaPlayerIndex = Microsoft.Xna.Framework.PlayerIndex;

namespace Framework.Tests
{
    /// <summary>
    /// Job 9: pooled factories, byte swizzles, game pad lookup, linked resources, blend presets, sampler dirty bits, serialization.
    /// </summary>
    public class MiscTests
    {
        public class Disposable : IDisposable
        {
            public int Disposals;

            public void Dispose()
            {
                Disposals++;
            }
        }

        private static SamplerStateCollection NewSamplerStates()
        {
            // Passing true lets Activator use a non-public parameterless constructor, giving a
            // standalone collection outside any device.
            return ( SamplerStateCollection )Activator.CreateInstance( typeof( SamplerStateCollection ), true );
        }

        [Fact]
        public void Platform_PoolsSwizzlesReadsPadsLinksBlendsAndTracksSamplers()
        {
            PooledDisposableObjectFactory<Disposable> pool = new PooledDisposableObjectFactory<Disposable>();
            Disposable pooled;
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                // The platform takes ownership of the pool. So pooled, freed back into it inside
                // the using block, shows exactly one disposal once the platform is disposed.
                platform.AssignOwnership( pool );
                pooled = pool.New();
                pool.Free( pooled );
                // A freed object is handed out again by the next New instead of a fresh instance.
                Assert.Same( pooled, pool.New() );
                pool.Free( pooled );

                ByteArraySwizzle swizzle = new ByteArraySwizzle( 2 );
                // Declares one 16-bit field at byte offset 0 of each 2-byte row, so every byte
                // pair swaps.
                swizzle.Set16BitDataType( 0 );
                byte[] data = { 1, 2, 3, 4 };
                swizzle.SwizzleData( data );
                Assert.Equal( new byte[] { 2, 1, 4, 3 }, data );

                XnaGamePad.SetState( XnaPlayerIndex.One, XnaButtons.A );
                GamePadState pad = platform.InputDevice.GetGamePadStates().GetByPlayerNumber( 0 );
                // The state was read before the buttons were cleared, yet A still reads as
                // pressed, so the returned GamePadState keeps its values after the pad changes.
                XnaGamePad.SetState( XnaPlayerIndex.One );
                Assert.True( pad.AButtonPressed );

                Texture2D texture = platform.GraphicsDevice.CreateTexture2D( 2, 2, false, false, SurfaceFormat.Color, false );
                Disposable linked = new Disposable();
                texture.SetLinkedResource( linked );
                Disposable found;
                Assert.True( texture.FindLinkedResource( out found ) );
                Assert.Same( linked, found );
                texture.Dispose();
                Assert.Equal( 1, linked.Disposals );

                platform.GraphicsDevice.BlendState = BlendState.AlphaBlend;
                Assert.Equal( Blend.InverseSourceAlpha, platform.GraphicsDevice.BlendState.ColorDestinationBlend );

                SamplerStateCollection samplers = NewSamplerStates();
                // Clearing first means the dirty flag checked next can come only from the slot 1
                // assignment.
                samplers.ClearDirtySamplerStates();
                samplers[1] = SamplerState.LinearClamp;
                Assert.True( samplers.HasDirtySamplerStates );
            }
            Assert.Equal( 1, pooled.Disposals );
        }

        [Fact]
        public void Serialization_KeepsArraysAndThePlainValuesOfUntypedLists()
        {
            ArrayList list = new ArrayList { "text", 3, SurfaceFormat.Color, new[] { 1, 2 } };
            ArrayList loaded = SerializationHelper.LoadFromXml<ArrayList>( SerializationHelper.SaveToXml( list ) );
            // Every element must come back equal and in order: the string, the boxed int, the
            // SurfaceFormat value and the nested int array.
            Assert.Equal( list.Cast<object>(), loaded.Cast<object>() );
        }

        [Fact]
        public void PooledObjectFactory_FreeAll_ReturnsEveryObjectForReuse()
        {
            PooledObjectFactory<Disposable> pool = new PooledObjectFactory<Disposable>();
            Disposable[] first = { pool.New(), pool.New() };
            pool.FreeAll();
            Disposable[] again = { pool.New(), pool.New() };
            // Sorting both pairs by hash code ignores the order in which the pool hands objects
            // back, and the check still passes only if the same two instances return.
            Assert.Equal( first.OrderBy( d => d.GetHashCode() ), again.OrderBy( d => d.GetHashCode() ) );
            // Unlike FreeAll, Clear drops the pooled objects, so the next New yields an instance
            // outside first.
            pool.Clear();
            Assert.DoesNotContain( pool.New(), first );
        }

        [Theory]
        [InlineData( true )]
        [InlineData( false )]
        public void PooledDisposableObjectFactory_Clear_DisposesAll_AndReportsLostObjects( bool freeAll )
        {
            PooledDisposableObjectFactory<Disposable> pool = new PooledDisposableObjectFactory<Disposable>();
            Disposable kept = pool.New();
            Disposable lost = pool.New();
            pool.Free( kept );
            if ( freeAll )
                pool.Free( lost );

            if ( freeAll )
                pool.Unload();
            else
                Assert.Contains( "not disposed", Assert.ThrowsAny<Exception>( () => pool.Unload() ).Message );
            // Each object ends with one disposal in both cases, so Unload disposes the outstanding
            // object as well, even when it throws.
            Assert.Equal( new[] { 1, 1 }, new[] { kept.Disposals, lost.Disposals } );
        }

        [Theory]
        [InlineData( 2, new int[0] )]
        [InlineData( 2, new[] { 16 } )]
        [InlineData( 3, new[] { 24 } )]
        [InlineData( 4, new[] { 32 } )]
        [InlineData( 6, new[] { 48 } )]
        [InlineData( 8, new[] { 64 } )]
        [InlineData( 12, new[] { 32, 16, 48 } )]
        public void ByteArraySwizzle_ReversesEachFieldOfEveryRow( int rowStride, int[] fieldBits )
        {
            ByteArraySwizzle swizzle = new ByteArraySwizzle( rowStride );
            int offset = 0;
            foreach ( int bits in fieldBits )
            {
                // The setter name is built from the width, for example Set32BitDataType, and takes
                // the field's byte offset.
                typeof( ByteArraySwizzle ).GetMethod( "Set" + bits + "BitDataType" ).Invoke( swizzle, new object[] { offset } );
                offset += bits / 8;
            }
            // Two rows of ascending bytes, so each byte value marks its original position.
            byte[] data = Enumerable.Range( 0, rowStride * 2 ).Select( i => ( byte )i ).ToArray();
            List<byte> expected = new List<byte>();
            for ( int row = 0; row < 2; row++ )
            {
                int start = row * rowStride;
                foreach ( int bits in fieldBits )
                {
                    // expected is read from data before SwizzleData runs, because the swizzle
                    // rewrites data in place.
                    expected.AddRange( data.Skip( start ).Take( bits / 8 ).Reverse() );
                    start += bits / 8;
                }
                // Row bytes after the last field must stay as they are; with no fields this is the
                // whole row.
                expected.AddRange( data.Skip( start ).Take( ( row + 1 ) * rowStride - start ) );
            }

            swizzle.SwizzleData( data );
            Assert.Equal( expected, data );
        }

        [Fact]
        public void GamePadStateCollection_LooksUpByPlayerNumberNotIndex()
        {
            GamePadState two = new XNAGamePadState( 2, new XnaGamePadState( true, XnaButtons.B ) );
            GamePadState zero = new XNAGamePadState( 0, new XnaGamePadState( true, XnaButtons.A ) );
            // The list holds two before zero, so a lookup by list index would return the wrong
            // state; player 1 is absent and must give null.
            GamePadStateCollection pads = new GamePadStateCollection( new List<GamePadState> { two, zero } );

            Assert.Same( zero, pads.GetByPlayerNumber( 0 ) );
            Assert.Same( two, pads.GetByPlayerNumber( 2 ) );
            Assert.Null( pads.GetByPlayerNumber( 1 ) );
        }

        [Fact]
        public void LinkedResources_AreKeptByType_ReplacedOnes_AndAllOnDispose_DisposedOnce()
        {
            using ( XNAPlatform platform = new XNAPlatform( GraphicsProfile.Any ) )
            {
                Texture2D texture = platform.GraphicsDevice.CreateTexture2D( 2, 2, false, false, SurfaceFormat.Color, false );
                Disposable old = new Disposable(), replacement = new Disposable();
                MemoryStream other = new MemoryStream();
                // Linked resources are kept one per type, so linking a second Disposable disposes
                // the first at once.
                texture.SetLinkedResource( old );
                texture.SetLinkedResource( replacement );
                Assert.Equal( 1, old.Disposals );
                MemoryStream notSet;
                // No MemoryStream is linked yet, so this lookup fails even though a Disposable is
                // linked.
                Assert.False( texture.FindLinkedResource( out notSet ) );
                texture.SetLinkedResource( other );

                texture.Dispose();
                // Disposing twice still leaves each Disposable at one disposal, and old is not
                // disposed again. The MemoryStream is closed, so CanRead is false, and lookups
                // come back empty afterwards.
                texture.Dispose();
                Assert.True( texture.IsDisposed );
                Assert.Equal( new[] { 1, 1 }, new[] { old.Disposals, replacement.Disposals } );
                Assert.False( other.CanRead );
                Disposable found;
                Assert.False( texture.FindLinkedResource( out found ) );
            }
        }

        [Theory]
        [InlineData( "Additive", Blend.SourceAlpha, Blend.One )]
        [InlineData( "AlphaBlend", Blend.One, Blend.InverseSourceAlpha )]
        [InlineData( "NonPremultiplied", Blend.SourceAlpha, Blend.InverseSourceAlpha )]
        [InlineData( "Opaque", Blend.One, Blend.Zero )]
        public void BlendPresets_BlendColorAndAlphaAlike( string preset, Blend source, Blend destination )
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                BlendState state = ( BlendState )typeof( BlendState ).GetField( preset ).GetValue( null );
                Assert.Equal( new object[] { source, source, destination, destination, BlendFunction.Add, BlendFunction.Add, ColorWriteChannels.All },
                              new object[] { state.ColorSourceBlend, state.AlphaSourceBlend, state.ColorDestinationBlend, state.AlphaDestinationBlend,
                                             state.ColorBlendFunction, state.AlphaBlendFunction, state.ColorWriteChannels } );
            }
        }

        [Fact]
        public void SamplerStateCollection_MarksOnlyChangedSlotsDirty()
        {
            using ( new XNAPlatform( GraphicsProfile.Any ) )
            {
                SamplerStateCollection samplers = NewSamplerStates();
                bool dirty = false;
                // A fresh collection reports slot 15 as LinearWrap and flags it dirty.
                Assert.Same( SamplerState.LinearWrap, samplers.GetSamplerStateInfo( 15, ref dirty ) );
                Assert.True( dirty );

                samplers.ClearDirtySamplerStates();
                // Assigning the state a slot already holds, here the same LinearWrap instance,
                // does not mark it dirty.
                samplers[3] = SamplerState.LinearWrap;
                Assert.False( samplers.HasDirtySamplerStates );

                samplers[3] = SamplerState.LinearClamp;
                Assert.True( samplers.HasDirtySamplerStates );
                Assert.Same( SamplerState.LinearClamp, samplers.GetSamplerStateInfo( 3, ref dirty ) );
                Assert.True( dirty );
                // dirty is assigned, not combined with its old value: it was true from slot 3 and
                // comes back false for slot 4, which was not touched.
                samplers.GetSamplerStateInfo( 4, ref dirty );
                Assert.False( dirty );
            }
        }
    }
}

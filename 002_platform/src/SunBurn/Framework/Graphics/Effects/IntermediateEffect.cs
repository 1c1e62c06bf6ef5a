/*
 * Serializes an intermediate compiled effect to and from a binary stream. Effect.Read checks a
 * five-character tag and the stream version, then reads four count-prefixed sections in a fixed
 * order: shader bytecode, constant buffers, techniques and sampler states. Each element is read by
 * its own Read on the same BinaryReader, and Write emits the same layout. Every nested type
 * implements ISerializable, and its Read must consume exactly the fields its Write produces, in
 * the same order, because no element carries a length and the next one starts where the last
 * stopped. Named sections are rebuilt into dictionaries keyed by each element's Name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BraveTo.SunBurn.Framework.Graphics.Textures;

// ReSharper disable InconsistentNaming
namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    /// <summary>
    /// Allows processors to get access to the raw HLSL compiled file.
    /// This is required so that you can optimize shaders.
    /// </summary>
    public class IntermediateEffect
    {
        #region Nested Classes

        /// <summary>
        /// Defines an XNA system effect, or state file.
        /// </summary>
        public class Effect : ISerializable
        {
            #region Constants/ReadOnly Fields

            /// <summary>
            /// Written right after the tag and required to match exactly on Read, so any change to
            /// the field layout of a nested type should change this value; streams with another
            /// value are rejected instead of being misread.
            /// </summary>
            public const int EffectStreamVersion = 5;

            #endregion

            #region Fields/Properties

            /// <summary>
            /// Kept as a list, so Write and Read preserve element order; the named sections below
            /// are dictionaries and rely on each element's Name instead.
            /// </summary>
            public List<ShaderBytecode> Shaders = new List<ShaderBytecode>();
            /// <summary>
            /// Read keys each entry by the element's own Name and Write stores only the values, so
            /// a key that differs from its value's Name is lost on a round trip.
            /// </summary>
            public Dictionary<string, ConstantBuffer> ConstantBuffers = new Dictionary<string, ConstantBuffer>();
            public Dictionary<string, Technique> Techniques = new Dictionary<string, Technique>();
            public Dictionary<string, SamplerState> SamplerStates = new Dictionary<string, SamplerState>();

            #endregion

            #region Public Methods

            #region read / write methods

            /// <summary>
            /// Reads the specified bytecode.
            /// </summary>
            public void Read(byte[] bytecode)
            {
                // The stream and reader are disposed once parsing ends; the parsed data lives only
                // in this object's collections.
                using (var memstream = new MemoryStream(bytecode))
                {
                    using (BinaryReader reader = new BinaryReader(memstream))
                    {
                        // Read appends to the existing collections rather than clearing them, so
                        // reading into a non-empty Effect adds more shaders to the list and
                        // replaces dictionary entries with matching names.
                        Read(reader);
                    }
                }
            }

            /// <summary>
            /// Reads the specified binary reader.
            /// </summary>
            public void Read(BinaryReader stream)
            {
                char[] magic = stream.ReadChars(5);
                // The tag is checked before anything else, so unrelated data fails with this
                // message rather than being parsed as counts and lengths.
                if (magic[0] != 'S' || magic[1] != 'G' || magic[2] != 'F' || magic[3] != 'X' || magic[4] != 'O')
                {
                    throw new Exception("Effect byte code is not an SG fx object.");
                }
                int version = stream.ReadInt32();
                if (version != EffectStreamVersion)
                {
                    throw new Exception("Effect byte code is not the correct version.");
                }

                // Each section is an Int32 count followed by that many elements; a count of zero
                // leaves the collection untouched and a negative count reads nothing.
                int arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    ShaderBytecode shader = new ShaderBytecode();
                    shader.Read(stream);
                    Shaders.Add(shader);
                }

                arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    ConstantBuffer buffer = new ConstantBuffer();
                    buffer.Read(stream);
                    // A later buffer with the same Name replaces an earlier one, so the dictionary
                    // can end up with fewer entries than the stream's count.
                    ConstantBuffers[buffer.Name] = buffer;
                }

                arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    Technique tech = new Technique();
                    tech.Read(stream);
                    Techniques[tech.Name] = tech;
                }

                arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    SamplerState state = new SamplerState();
                    state.Read(stream);
                    SamplerStates[state.Name] = state;
                }
            }

            /// <summary>
            /// Writes the specified stream.
            /// </summary>
            public void Write(BinaryWriter stream)
            {
                // The tag is written one char at a time; BinaryWriter encodes chars with its
                // encoding (UTF-8 unless set otherwise), so these ASCII letters take one byte each
                // and ReadChars(5) on a reader with the same encoding reads them back.
                stream.Write('S');
                stream.Write('G');
                stream.Write('F');
                stream.Write('X');
                stream.Write('O');
                stream.Write(EffectStreamVersion);

                // Sections must stay in the order Read expects: shaders, constant buffers,
                // techniques, sampler states.
                stream.Write(Shaders.Count);
                foreach (ShaderBytecode code in Shaders)
                {
                    code.Write(stream);
                }
                stream.Write(ConstantBuffers.Count);
                // Dictionary keys are not written; on Read each element is re-keyed by its Name.
                foreach (KeyValuePair<string, ConstantBuffer> buffer in ConstantBuffers)
                {
                    buffer.Value.Write(stream);
                }

                stream.Write(Techniques.Count);
                foreach (KeyValuePair<string, Technique> tech in Techniques)
                {
                    tech.Value.Write(stream);
                }

                stream.Write(SamplerStates.Count);
                foreach (KeyValuePair<string, SamplerState> state in SamplerStates)
                {
                    state.Value.Write(stream);
                }
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Defines serialized shader byte code.
        /// </summary>
        public class ShaderBytecode : ISerializable
        {
            /// <summary>
            /// Stored as its Int32 value, so Unknown is 0, VertexShader 1 and PixelShader 2 by
            /// declaration order; reordering the members changes what existing streams mean.
            /// </summary>
            public enum ShaderType
            {
                Unknown,
                VertexShader,
                PixelShader
            }

            public ShaderType Type;
            public byte[] Bytecode;

            public void Read(BinaryReader stream)
            {
                // The cast does not validate; an Int32 outside the enum is kept as is.
                Type = (ShaderType)stream.ReadInt32();
                // The length is read first as the argument, then that many bytes;
                // BinaryReader.ReadBytes returns a shorter array rather than throwing if the
                // stream ends early.
                Bytecode = stream.ReadBytes(stream.ReadInt32());
            }

            public void Write(BinaryWriter stream)
            {
                stream.Write((int)Type);
                // A length prefix before the raw bytes matches the ReadBytes(ReadInt32()) pair in
                // Read; Bytecode must be non-null here.
                stream.Write(Bytecode.Length);
                stream.Write(Bytecode);
            }
        }

        /// <summary>
        /// Defines an XNA technique.
        /// </summary>
        public class Technique : ISerializable
        {
            #region Fields/Properties

            public string Name = string.Empty;
            /// <summary>
            /// Keyed by a name written separately in the stream, so the key may differ from the
            /// TextureMember's own Name.
            /// </summary>
            public Dictionary<string, TextureMember> Textures = new Dictionary<string, TextureMember>();
            /// <summary>
            /// Maps a name to the key of an entry in Textures; GetSamplerStateTextureSlot goes
            /// through this map first.
            /// </summary>
            public Dictionary<string, string> TextureOriginalNameRemappings = new Dictionary<string, string>();
            /// <summary>
            /// Name to Int32 pairs; declared here but serialized after both constant buffer maps.
            /// </summary>
            public Dictionary<string, int> SamplerStates = new Dictionary<string, int>();
            public Dictionary<string, int> VertexShaderConstantBuffers = new Dictionary<string, int>();
            public Dictionary<string, int> PixelShaderConstantBuffers = new Dictionary<string, int>();
            public Dictionary<string, int> VertexStreamInputRegisters = new Dictionary<string, int>();
            /// <summary>
            /// Written before VertexShaderIndex in the stream; Read and Write must keep that
            /// pixel-then-vertex order.
            /// </summary>
            public int PixelShaderIndex;
            public int VertexShaderIndex;

            #endregion

            #region Public Methods
            /// <summary>
            /// Two-step lookup: the sampler name is mapped through TextureOriginalNameRemappings to
            /// a Textures key, and that TextureMember's Slot is returned. For example, with a
            /// remapping from "SamplerA" to "TexA" and Textures["TexA"].Slot equal to 2, the result
            /// is 2. A miss in either lookup gives -1, including a name that is a key of Textures
            /// but has no remapping entry.
            /// </summary>
            public int GetSamplerStateTextureSlot(string samplername)
            {
                string slot;

                if (!TextureOriginalNameRemappings.TryGetValue(samplername, out slot))
                {
                    return -1;
                }
                
                TextureMember member;

                if (!Textures.TryGetValue(slot, out member))
                {
                    return -1;
                }
                
                return member.Slot;
            }
            #region read / write methods

            /// <summary>
            /// Reads the specified stream.
            /// </summary>
            public void Read(BinaryReader stream)
            {
                // Stream order is name, pixel index and vertex index, then six count-prefixed
                // maps: textures, name remappings, vertex-shader constant buffers, pixel-shader
                // constant buffers, sampler states and vertex stream input registers. This differs
                // from the field declaration order, so follow Write, not the declarations, when
                // changing it.
                Name = stream.ReadString();
                PixelShaderIndex = stream.ReadInt32();
                VertexShaderIndex = stream.ReadInt32();

                int arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    // Each texture is stored as its dictionary key followed by the TextureMember's
                    // own fields.
                    string name = stream.ReadString();
                    TextureMember texture = new TextureMember();
                    texture.Read(stream);

                    Textures[name] = texture;
                }

                //read in the original names which are different then the current names
                arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    string name = stream.ReadString();
                    string remappedname = stream.ReadString();

                    // Duplicate names overwrite earlier entries, as in every map read here.
                    TextureOriginalNameRemappings[name] = remappedname;
                }
                arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    string name = stream.ReadString();
                    int slot = stream.ReadInt32();

                    VertexShaderConstantBuffers[name] = slot;
                }

                arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    string name = stream.ReadString();
                    int slot = stream.ReadInt32();

                    PixelShaderConstantBuffers[name] = slot;
                }

                arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    string name = stream.ReadString();
                    int slot = stream.ReadInt32();

                    SamplerStates[name] = slot;
                }

                arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    string name = stream.ReadString();
                    int element = stream.ReadInt32();

                    VertexStreamInputRegisters[name] = element;
                }
            }

            /// <summary>
            /// Writes the specified stream.
            /// </summary>
            public void Write(BinaryWriter stream)
            {
                // BinaryWriter.Write(string) throws ArgumentNullException on null, so a null Name
                // is replaced with the empty string; writing therefore changes the object as a
                // side effect.
                if (Name == null)
                {
                    Name = string.Empty;
                }
                stream.Write(Name);
                stream.Write(PixelShaderIndex);
                stream.Write(VertexShaderIndex);

                stream.Write(Textures.Count);
                foreach (KeyValuePair<string, TextureMember> texture in Textures)
                {
                    stream.Write(texture.Key);
                    texture.Value.Write(stream);
                }
                //write the original names which are different then the current names
                stream.Write(TextureOriginalNameRemappings.Count);
                foreach (KeyValuePair<string, string> pair in TextureOriginalNameRemappings)
                {
                    stream.Write(pair.Key);
                    stream.Write(pair.Value);
                }

                stream.Write(VertexShaderConstantBuffers.Count);
                foreach (KeyValuePair<string, int> buffer in VertexShaderConstantBuffers)
                {
                    stream.Write(buffer.Key);
                    stream.Write(buffer.Value);
                }

                stream.Write(PixelShaderConstantBuffers.Count);
                foreach (KeyValuePair<string, int> buffer in PixelShaderConstantBuffers)
                {
                    stream.Write(buffer.Key);
                    stream.Write(buffer.Value);
                }

                stream.Write(SamplerStates.Count);
                foreach (KeyValuePair<string, int> sampler in SamplerStates)
                {
                    stream.Write(sampler.Key);
                    stream.Write(sampler.Value);
                }

                stream.Write(VertexStreamInputRegisters.Count);
                foreach (KeyValuePair<string, int> input in VertexStreamInputRegisters)
                {
                    stream.Write(input.Key);
                    stream.Write(input.Value);
                }
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Defines an XNA sampler state.
        /// </summary>
        public class SamplerState : ISerializable
        {
            #region Fields/Properties

            /// <summary>
            /// Name is the key for Effect.SamplerStates; the remaining fields are stored as Int32,
            /// except the bias, which is a Single.
            /// </summary>
            public string Name = string.Empty;
            public TextureAddressMode AddressU;
            public TextureAddressMode AddressV;
            public TextureAddressMode AddressW;
            public TextureFilter Filter;
            public int MaxAnisotropy;
            public float MipMapLevelOfDetailBias;
            public CompareFunction CompareFunction;

            #endregion

            #region Public Methods

            #region read / write methods

            /// <summary>
            /// Reads the specified stream.
            /// </summary>
            public void Read(BinaryReader stream)
            {
                // Field order here must match Write exactly; the enum casts are not range-checked.
                Name = stream.ReadString();
                AddressU = (TextureAddressMode)stream.ReadInt32();
                AddressV = (TextureAddressMode)stream.ReadInt32();
                AddressW = (TextureAddressMode)stream.ReadInt32();
                Filter = (TextureFilter)stream.ReadInt32();
                MaxAnisotropy = stream.ReadInt32();
                MipMapLevelOfDetailBias = stream.ReadSingle();
                CompareFunction = (CompareFunction)stream.ReadInt32();
            }

            /// <summary>
            /// Writes the specified stream.
            /// </summary>
            public void Write(BinaryWriter stream)
            {
                // Name is written without a null check; it starts as the empty string, and
                // BinaryWriter.Write(string) throws ArgumentNullException if it has been set to
                // null.
                stream.Write(Name);
                stream.Write((int)AddressU);
                stream.Write((int)AddressV);
                stream.Write((int)AddressW);
                stream.Write((int)Filter);
                stream.Write(MaxAnisotropy);
                stream.Write(MipMapLevelOfDetailBias);
                stream.Write((int)CompareFunction);
            }
            #endregion;

            #endregion
        }

        /// <summary>
        /// Defines an XNA constant buffer.
        /// </summary>
        public class ConstantBuffer : ISerializable
        {
            #region Fields/Properties

            public string Name = string.Empty;
            public Dictionary<string, ConstantBufferMember> Members = new Dictionary<string, ConstantBufferMember>();
            /// <summary>
            /// Stored and restored as a plain Int32; nothing here compares it with the members'
            /// offsets or sizes.
            /// </summary>
            public int Size;

            #endregion

            #region Public Methods

            #region read / write methods

            /// <summary>
            /// Reads the specified stream.
            /// </summary>
            public void Read(BinaryReader stream)
            {
                Name = stream.ReadString();
                Size = stream.ReadInt32();
                // The member count follows Name and Size; each member then reads its own fixed
                // fields and annotations.
                int arraycount = stream.ReadInt32();
                for (int count = 0; count < arraycount; count++)
                {
                    ConstantBufferMember member = new ConstantBufferMember();
                    member.Read(stream);
                    // Members are keyed by their own Name, so a duplicate name replaces the
                    // earlier member.
                    Members[member.Name] = member;
                }
            }

            /// <summary>
            /// Writes the specified stream.
            /// </summary>
            public void Write(BinaryWriter stream)
            {
                // Only the buffer name is guarded here; each ConstantBufferMember.Write guards its
                // own strings.
                if (Name == null)
                {
                    Name = string.Empty;
                }
                stream.Write(Name);
                stream.Write(Size);
                stream.Write(Members.Count);
                foreach (KeyValuePair<string, ConstantBufferMember> member in Members)
                {
                    member.Value.Write(stream);
                }
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Defines a texture member of an XNA effect.
        /// </summary>
        public class TextureMember : ISerializable
        {
            #region Fields/Properties

            public string Name = string.Empty;
            public string Semantic = string.Empty;
            public int Slot;
            /// <summary>
            /// Annotation name to value pairs, written as string pairs after their count.
            /// </summary>
            public Dictionary<string, string> Annotations = new Dictionary<string, string>();

            #endregion

            #region Public Methods

            #region read / write methods

            /// <summary>
            /// Reads the specified stream.
            /// </summary>
            public void Read(BinaryReader stream)
            {
                Name = stream.ReadString();
                Semantic = stream.ReadString();
                // This is the value GetSamplerStateTextureSlot returns for this texture.
                Slot = stream.ReadInt32();
                int arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    string name = stream.ReadString();
                    string annotation = stream.ReadString();
                    Annotations[name] = annotation;
                }
            }

            /// <summary>
            /// Writes the specified stream.
            /// </summary>
            public void Write(BinaryWriter stream)
            {
                // Both strings are null-guarded because BinaryWriter rejects null strings;
                // annotation keys and values are written without a guard.
                if (Name == null)
                {
                    Name = string.Empty;
                }
                if (Semantic == null)
                {
                    Semantic = string.Empty;
                }
                stream.Write(Name);
                stream.Write(Semantic);
                stream.Write(Slot);
                stream.Write(Annotations.Count);
                foreach (KeyValuePair<string, string> annotation in Annotations)
                {
                    stream.Write(annotation.Key);
                    stream.Write(annotation.Value);
                }
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Defines a constant buffer member of an XNA Effect.
        /// </summary>
        public class ConstantBufferMember : ISerializable
        {
            #region Fields/Properties

            /// <summary>
            /// Ten fixed fields followed by an annotation map; the integer layout values are kept
            /// verbatim and not checked here.
            /// </summary>
            public string Name = string.Empty;
            public string Semantic = string.Empty;
            public int BufferOffset;
            public int Size;
            public int ArrayElementCount;
            public int ArrayStride;
            public int TypeColumnCount;
            public int TypeRowCount;
            public EffectParameterClass ParameterClass;
            public EffectParameterType ParameterType;

            public Dictionary<string, string> Annotations = new Dictionary<string, string>();

            #endregion

            #region Public Methods

            #region read / write methods

            /// <summary>
            /// Reads the specified stream.
            /// </summary>
            public void Read(BinaryReader stream)
            {
                Name = stream.ReadString();
                Semantic = stream.ReadString();
                BufferOffset = stream.ReadInt32();
                Size = stream.ReadInt32();
                ArrayElementCount = stream.ReadInt32();
                ArrayStride = stream.ReadInt32();
                TypeColumnCount = stream.ReadInt32();
                TypeRowCount = stream.ReadInt32();
                // The enum casts accept any Int32; Write stores them back with matching (int)
                // casts.
                ParameterClass = (EffectParameterClass)stream.ReadInt32();
                ParameterType = (EffectParameterType)stream.ReadInt32();

                int arraycount = stream.ReadInt32();
                for (int x = 0; x < arraycount; x++)
                {
                    string name = stream.ReadString();
                    string annotation = stream.ReadString();
                    Annotations[name] = annotation;
                }
            }

            /// <summary>
            /// Writes the specified stream.
            /// </summary>
            public void Write(BinaryWriter stream)
            {
                if (Name == null)
                {
                    Name = string.Empty;
                }
                if (Semantic == null)
                {
                    Semantic = string.Empty;
                }
                stream.Write(Name);
                stream.Write(Semantic);
                stream.Write(BufferOffset);
                stream.Write(Size);
                stream.Write(ArrayElementCount);
                stream.Write(ArrayStride);
                stream.Write(TypeColumnCount);
                stream.Write(TypeRowCount);
                stream.Write((int)ParameterClass);
                stream.Write((int)ParameterType);

                // Annotations come last, so Read reaches them only after consuming all ten fixed
                // fields.
                stream.Write(Annotations.Count);
                foreach (KeyValuePair<string, string> annotation in Annotations)
                {
                    stream.Write(annotation.Key);
                    stream.Write(annotation.Value);
                }
            }
            #endregion

            #endregion
        }

        #endregion

        #region Nested interfaces

        /// <summary>
        /// Any object that can be serialized/deserialized to/from a BinaryReader/BinaryWriter
        /// </summary>
        public interface ISerializable
        {
            /// <summary>
            /// Implementations read from the current stream position and must leave it at the end
            /// of their own data, since the next element starts there.
            /// </summary>
            void Read(BinaryReader stream);

            /// <summary>
            /// Must emit exactly what Read consumes, with the same order and types.
            /// </summary>
            void Write(BinaryWriter stream);
        }
        #endregion
    }
}

/*
 * Runs one particle emitter as a ring buffer of particle slots, four vertices per slot, kept in
 * vertexArray and uploaded whole to the GPU on every draw. EmitParticles works out how many
 * particles to add from the trigger mode and a per-emitter accumulator held in a TriggerContext,
 * and AddParticle fills slots at firstFreeParticle through each generator. Update advances the
 * emitter's own clock, runs the modifiers over live slots, retires expired particles and frees
 * slots that were retired at least three draws earlier. Update does nothing until Draw has run
 * once, and Draw does nothing until Update has supplied a scene state. Four indices move forward
 * around the ring in the order retired, active, new, free, and one slot is always kept empty so
 * that a full ring can be told apart from an empty one.
 */
#region Using Statements

using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Buffers;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;
using BraveTo.SunBurn.Engine.Components;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Misc;

using Enchilada.Particles.Modifiers;
using BraveTo.SunBurn.Engine.Core;

using Matrix = BraveTo.SunBurn.Framework.Primitives.Matrix;
using Vector2 = BraveTo.SunBurn.Framework.Primitives.Vector2;
using Vector3 = BraveTo.SunBurn.Framework.Primitives.Vector3;
using Color = BraveTo.SunBurn.Framework.Primitives.Color;

#endregion Using Statements

namespace Enchilada.Particles
{
    public class ParticleEmitter : IFullSerializable
    {
        #region Fields and constants

        /// <summary>
        /// Supplies the random threshold for TriggerMode.BurstRandom in EmitParticles; no other
        /// code here draws from it.
        /// </summary>
        private Random r = new Random();

        /// <summary>
        /// Stays false until the first Draw; until then Update skips all simulation, so the emitter
        /// clock does not advance and particles emitted earlier do not age.
        /// </summary>
        private bool firstDraw = false;

        /// <summary>
        /// Upper bound for maxParticles, checked by the constructor and the MaxParticles setter. At
        /// four vertices per particle the highest vertex index is 39999, which still fits the
        /// ushort index array built in CreateBuffers.
        /// </summary>
        public const int MAX_PARTICLES = 10000;

        /// <summary>
        /// name of the emitter
        /// </summary>
        private string name;

        /// <summary>
        /// relative filepath to current texture
        /// </summary>
        private string texturePath;
        /// <summary>
        /// Loaded by SetTexture and bound to the effect's Texture parameter in Draw; stays null
        /// until a load succeeds.
        /// </summary>
        private Texture2D particleTexture;

        /// <summary>
        /// array containing particle vertexes
        /// </summary>
        private ParticleVertex[] vertexArray;
        /// <summary>
        /// Packed copy of the live slots, starting at element 0, that SortParticlesForDraw orders
        /// and Draw uploads when Sorted is on. It is allocated by the Sorted setter or by
        /// CreateBuffers and is left in place when sorting is turned off.
        /// </summary>
        private ParticleVertex[] sortedVertexArray;

        /// <summary>
        /// vertex buffer used for drawing the particles
        /// </summary>
        private VertexBuffer vertexBuffer;

        /// <summary>
        /// index array containing vertex indexes
        /// </summary>
        private ushort[] indexArray;

        /// <summary>
        /// index buffer used for drawing the particles
        /// </summary>
        private IndexBuffer indexBuffer;

        /// <summary>
        /// scene state currently being used
        /// </summary>
        private ISceneState sceneState;

        /// <summary>
        /// index of first active particle
        /// </summary>
        private int firstActiveParticle;

        /// <summary>
        /// index of first free particle
        /// </summary>
        private int firstFreeParticle;

        /// <summary>
        /// index of first new particle
        /// </summary>
        private int firstNewParticle;

        /// <summary>
        /// index of first retired particle
        /// </summary>
        private int firstRetiredParticle;

        /// <summary>
        /// current simulation time
        /// </summary>
        private float currentTime;

        /// <summary>
        /// counter used for retiring particles
        /// </summary>
        private int drawCounter;

        /// <summary>
        /// used to optimize vertex velocity updates
        /// </summary>
        private AddVelocityModifier addVelocityModifier;

        /// <summary>
        /// timespan passed loaded from xml mediator component
        /// </summary>
        private TimeSpan particleDuration;

        /// <summary>
        /// blend mode for billboard drawing
        /// </summary>
        private BlendMode blendMode;

        /// <summary>
        /// Chooses the rasterizer state and effect technique in Draw; only Spherical and None are
        /// handled there, and any other value keeps whatever technique and rasterizer state were
        /// already set.
        /// </summary>
        private BillboardStyle billboardStyle;

        /// <summary>
        /// generators that generate vertexes for the particle system
        /// </summary>
        private List<IParticleGenerator> generators;

        /// <summary>
        /// modifiers that modify particles
        /// </summary>
        private List<IParticleModifier> modifiers;

        /// <summary>
        /// initial color of particle
        /// </summary>
        private ColorRange initialColor;

        /// <summary>
        /// initial velocity of particle
        /// </summary>
        private Vector3Range initialVelocity;

        /// <summary>
        /// initial size of particle
        /// </summary>
        private FloatRange initialSize;

        /// <summary>
        /// initial rotation of particle
        /// </summary>
        private Vector3Range initialRotation;

        /// <summary>
        /// triggerMode that is loaded from mediator component.
        /// </summary>
        private TriggerMode triggerMode;

        /// <summary>
        /// quantity of a burst when using burst or burst repeat
        /// </summary>
        private float burstQuantity;

        /// <summary>
        /// rate of quantity to number of seconds, bursts occur when ParticleAccumulators reaches burst rate
        /// </summary>
        private int burstRate;

        /// <summary>
        /// number of particles per second, used only when using certain trigger modes
        /// </summary>
        private float rate;

        /// <summary>
        /// offset of particles from the body of the emitter
        /// </summary>
        private Vector3 offset;

        /// <summary>
        /// if particles will be sorted
        /// </summary>
        private bool sorted;

        /// <summary>
        /// number of frames in texture
        /// </summary>
        private int frameCount;

        /// <summary>
        /// Number of frames that will be played per second
        /// </summary>
        private float framesPerSecond;

        /// <summary>
        /// Max amount of particles in the emitter.
        /// </summary>
        private int maxParticles;

        /// <summary>
        /// duration of the particles lifetime
        /// </summary>
        private float duration;

        /// <summary>
        /// aspect ratio of particle texture
        /// </summary>
        private Vector2 particleAspectRatio;

        #endregion Fields and constants

        #region Properties

        /// <summary>
        /// Gets access to the list of particle generators
        /// </summary>
        public IEnumerable<IParticleGenerator> Generators
        {
            // AsEnumerable hands back the live list itself, so later AddGenerator or
            // RemoveGenerator calls show through any enumeration the caller holds.
            get { return generators.AsEnumerable(); }
        }

        /// <summary>
        /// gets access to the list of particle modifiers
        /// </summary>
        public IEnumerable<IParticleModifier> Modifiers
        {
            // Also the live list, so changes made with AddModifier and RemoveModifier are visible
            // through it.
            get { return modifiers.AsEnumerable(); }
        }

        /// <summary>
        /// Max amount of particles in the emitter.
        /// </summary>
        public int MaxParticles
        {
            get { return maxParticles; }
            set
            {
                // Values outside 1 to MAX_PARTICLES are ignored without an error, leaving the old
                // capacity and buffers untouched.
                if (value > 0 && value <= MAX_PARTICLES)
                {
                    maxParticles = value;
                    // Rebuilding the buffers throws away every live particle, since the vertex
                    // array is reallocated and the ring indices go back to zero.
                    ResetBuffers();
                }
            }
        }

        /// <summary>
        /// reset the buffers used for calculations in the emitter
        /// </summary>
        void ResetBuffers()
        {
            // CreateBuffers sizes new arrays from the current maxParticles. The ring indices are
            // zeroed afterwards because old positions may lie past the new end. currentTime and
            // drawCounter are left as they are.
            CreateBuffers();
            firstActiveParticle = 0;
            firstFreeParticle = 0;
            firstNewParticle = 0;
            firstRetiredParticle = 0;
        }

        /// <summary>
        /// when TriggerMode is BurstRandom, a burst happens once the accumulated particles reach a random value below this rate.
        /// </summary>
        public int BurstRate
        {
            get { return burstRate; }
            set { burstRate = value; }
        }

        
        /// <summary>
        /// name of the emitter
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        public float Duration
        {
            get { return duration; }
            set 
            {
                duration = value;
                // Keeps the TimeSpan copy in step with the float. Retirement and the modifiers
                // read particleDuration, so assigning the duration field directly would leave
                // particle lifetimes unchanged.
                particleDuration = TimeSpan.FromSeconds(duration);
            }
        }

        public BlendMode BlendMode
        {
            get { return blendMode; }
            set { blendMode = value; }
        }

        public BillboardStyle BillboardStyle
        {
            get { return billboardStyle; }
            set { billboardStyle = value; }
        }


        public ColorRange InitialColor
        {
            get { return initialColor; }
            set { initialColor = value; }
        }


        public Vector3Range InitialVelocity
        {
            get { return initialVelocity; }
            set { initialVelocity = value; }
        }


        public FloatRange InitialSize
        {
            get { return initialSize; }
            set { initialSize = value; }
        }


        public Vector3Range InitialRotation
        {
            get { return initialRotation; }
            set { initialRotation = value; }
        }


        public TriggerMode Mode
        {
            get { return triggerMode; }
            set { triggerMode = value; }
        }


        public float BurstQuantity
        {
            get { return burstQuantity; }
            set { burstQuantity = value; }
        }


        public float Rate
        {
            get { return rate; }
            set { rate = value; }
        }


        public Vector3 Offset
        {
            get { return offset; }
            set { offset = value; }
        }


        public bool Sorted
        {
            get { return sorted; }
            set
            {
                sorted = value;
                // Allocates only when sorting is switched on, maxParticles is positive, and no
                // array of the matching size (four vertices per particle) exists yet.
                if (sorted && (sortedVertexArray == null || sortedVertexArray.Length != maxParticles * 4) && maxParticles > 0)
                {
                    sortedVertexArray = new ParticleVertex[maxParticles * 4];
                }
            }
        }


        public int FrameCount
        {
            get { return frameCount; }
            set { frameCount = value; }
        }


        public float FramesPerSecond
        {
            get { return framesPerSecond; }
            set { framesPerSecond = value; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Constructor to be used by the serialization System
        /// </summary>
        public ParticleEmitter()
        {
        }


        /// <summary>
        /// default constructor for particleEmitter
        /// </summary>
        public ParticleEmitter(string texturePath, IParticleGenerator generator,
            float rate, float duration, BlendMode blendMode, BillboardStyle billboardStyle, int maxParticles)
        {
            // Only the upper bound is checked here. A maxParticles of 1 is accepted, but the ring
            // can then hold no particle at all, because AddParticle keeps one slot empty.
            if (maxParticles > MAX_PARTICLES)
            {
                throw new Exception("Maximum particle count exceeded (" + MAX_PARTICLES + ")");
            }
            this.maxParticles = maxParticles;
            this.texturePath = texturePath;

            this.blendMode = blendMode;
            this.billboardStyle = billboardStyle;
            this.duration = duration;
            particleDuration = TimeSpan.FromSeconds(duration);
            // The generator list starts with just the generator passed in; more can be added with
            // AddGenerator.
            modifiers = new List<IParticleModifier>();
            generators = new List<IParticleGenerator>();
            generators.Add(generator);
            addVelocityModifier = new AddVelocityModifier();
            // Defaults: white, motionless, size 1, unrotated particles emitted continuously at the
            // given rate, with a single-frame texture.
            InitialColor = new ColorRange(Color.White);
            InitialVelocity = new Vector3Range(Vector3.Zero);
            InitialSize = new FloatRange(1.0f);
            InitialRotation = new Vector3Range(Vector3.Zero);
            Mode = TriggerMode.Continuous;
            BurstQuantity = 0.0f;
            Rate = rate;
            FrameCount = 1;
            FramesPerSecond = 0;
            Offset = Vector3.Zero;

            // The texture is not loaded here; LoadContent or SetTexture must run before Draw binds
            // it.
            CreateBuffers();
        }

        #endregion Constructor

        #region Serialization

        /// <summary>
        /// get the object data for serialization
        /// </summary>
        /// <param name="info">Place serialized data into this object</param>
        public void GetObjectData(SerializationData info)
        {
            // Every key written here must match the key read back in SetObjectData. Only the
            // texture path is stored; the texture itself and the live particle state are not.
            SerializationHelper.SerializeFieldOrEnum(ref name, info, "Name");
            SerializationHelper.SerializeFieldOrEnum(ref duration, info, "Duration");
            SerializationHelper.SerializeFieldOrEnum(ref blendMode, info, "BlendMode");
            SerializationHelper.SerializeFieldOrEnum(ref billboardStyle, info, "BillboardStyle");
            SerializationHelper.SerializeFieldOrEnum(ref initialColor, info, "InitialColor");
            SerializationHelper.SerializeFieldOrEnum(ref initialVelocity, info, "InitialVelocity");
            SerializationHelper.SerializeFieldOrEnum(ref initialSize, info, "InitialSize");
            SerializationHelper.SerializeFieldOrEnum(ref initialRotation, info, "InitialRotation");
            SerializationHelper.SerializeFieldOrEnum(ref triggerMode, info, "TriggerMode");
            SerializationHelper.SerializeFieldOrEnum(ref burstQuantity, info, "BurstQuantity");
            SerializationHelper.SerializeFieldOrEnum(ref burstRate, info, "BurstRate");
            SerializationHelper.SerializeFieldOrEnum(ref rate, info, "Rate");
            SerializationHelper.SerializeFieldOrEnum(ref offset, info, "Offset");
            SerializationHelper.SerializeFieldOrEnum(ref sorted, info, "Sorted");
            SerializationHelper.SerializeFieldOrEnum(ref frameCount, info, "FrameCount");
            SerializationHelper.SerializeFieldOrEnum(ref framesPerSecond, info, "FramesPerSecond");
            SerializationHelper.SerializeFieldOrEnum(ref maxParticles, info, "MaxParticles");
            SerializationHelper.SerializeFieldOrEnum(ref texturePath, info, "TexturePath");
            SerializationHelper.SerializeFieldOrEnum(ref generators, info, "Generators");
            SerializationHelper.SerializeFieldOrEnum(ref modifiers, info, "Modifiers");

        }

        /// <summary>
        /// deserialize the object
        /// </summary>
        /// <param name="info">data recieved from serialization</param>
        public void SetObjectData(SerializationData info)
        {
            // sorted and maxParticles must be assigned before CreateBuffers below. That method
            // sizes the arrays from maxParticles and allocates sortedVertexArray only when Sorted
            // is true.
            name = SerializationHelper.DeserializeField<string>(info, "Name");
            duration = SerializationHelper.DeserializeField<float>(info, "Duration");
            // Derived here because only the float duration is stored.
            particleDuration = TimeSpan.FromSeconds(duration);
            blendMode = SerializationHelper.DeserializeEnum<BlendMode>(info, "BlendMode");
            billboardStyle = SerializationHelper.DeserializeEnum<BillboardStyle>(info, "BillboardStyle");
            initialColor = SerializationHelper.DeserializeField<ColorRange>(info, "InitialColor");
            initialVelocity = SerializationHelper.DeserializeField<Vector3Range>(info, "InitialVelocity");
            initialSize = SerializationHelper.DeserializeField<FloatRange>(info, "InitialSize");
            initialRotation = SerializationHelper.DeserializeField<Vector3Range>(info, "InitialRotation");
            triggerMode = SerializationHelper.DeserializeEnum<TriggerMode>(info, "TriggerMode");
            burstQuantity = SerializationHelper.DeserializeField<float>(info, "BurstQuantity");
            burstRate = SerializationHelper.DeserializeField<int>(info, "BurstRate");
            rate = SerializationHelper.DeserializeField<float>(info, "Rate");
            offset = SerializationHelper.DeserializeField<Vector3>(info, "Offset");
            sorted = SerializationHelper.DeserializeField<bool>(info, "Sorted");
            frameCount = SerializationHelper.DeserializeField<int>(info, "FrameCount");
            framesPerSecond = SerializationHelper.DeserializeField<float>(info, "FramesPerSecond");
            maxParticles = SerializationHelper.DeserializeField<int>(info, "MaxParticles");
            texturePath = SerializationHelper.DeserializeField<string>(info, "TexturePath");
            generators = SerializationHelper.DeserializeField<List<IParticleGenerator>>(info, "Generators");
            modifiers = SerializationHelper.DeserializeField<List<IParticleModifier>>(info, "Modifiers");

            // Buffers and the velocity modifier are not serialized, so they are rebuilt here; the
            // texture still has to be loaded through LoadContent.
            CreateBuffers();
            addVelocityModifier = new AddVelocityModifier();
        }
        #endregion Serialization

        #region Generators, Modifiers and Textures

        /// <summary>
        /// add a new generator to the list
        /// </summary>
        public void AddGenerator(IParticleGenerator generator)
        {
            // Takes effect on the next AddParticle call, where each generator fills one slot per
            // call.
            generators.Add(generator);
        }

        /// <summary>
        /// remove a generator from the list
        /// </summary>
        public void RemoveGenerator(IParticleGenerator generator)
        {
            generators.Remove(generator);
        }

        /// <summary>
        /// add a particlemodifier to the emitter
        /// </summary>
        public void AddModifier(IParticleModifier modifier)
        {
            // Modifiers run in list order, both in Update and when create and die events are
            // fired.
            modifiers.Add(modifier);
        }

        /// <summary>
        /// remove a particlemodifier from the list
        /// </summary>
        public void RemoveModifier(IParticleModifier modifier)
        {
            modifiers.Remove(modifier);
        }
        #endregion Generators and Modifiers

        #region Texture Loading
        /// <summary>
        /// load the particle texture
        /// </summary>
        internal void LoadContent()
        {
            // Reloads the texture from the stored path, which is how a deserialized emitter gets
            // its texture.
            SetTexture(texturePath);
        }

        /// <summary>
        /// set a new texture to be used
        /// </summary>
        /// <param name="texturePath">The texture's name/path in the hub.</param>
        public void SetTexture(string texturePath)
        {
            try
            {
                // The path is stored before loading, so it is kept even when the load throws; in
                // that case particleTexture keeps its previous value.
                this.texturePath = texturePath;
                particleTexture = ParticleSystemManager.ContentDatabase.Load<Texture2D>(texturePath);
                particleAspectRatio = GetAspectRatio(particleTexture);
            }
            catch (Exception e)
            {
                // Load failures are only written to the debug output, and the emitter keeps
                // running with whatever texture it had.
                Debug.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// calculate aspect ratios
        /// </summary>
        private Vector2 GetAspectRatio(Texture2D texture)
        {
            // Width of one animation frame when frameCount frames share the texture's width: a 512
            // by 128 texture with 4 frames gives 128. The current frameCount is used, so
            // FrameCount must be set before SetTexture for the ratio to match.
            float aspectRatio = (float)texture.Width / this.frameCount;

            // The longer side is scaled relative to the shorter, which becomes 1. A 256 by 64
            // single-frame texture gives (4, 1); a 64 by 256 one gives (1, 4).
            if (aspectRatio >= texture.Height)
            {
                return new Vector2(aspectRatio / texture.Height, 1.0f);
            }
            else
            {
                return new Vector2(1.0f, texture.Height / aspectRatio);
            }
        }
        #endregion Texture Loading

        #region Buffers

        /// <summary>
        /// create buffers used for calculating and drawing particles
        /// </summary>
        private void CreateBuffers()
        {
            GraphicsDevice graphicsDevice = Platform.Instance.GraphicsDevice;

            // Previous GPU buffers are disposed first, so calling this again, as ResetBuffers
            // does, does not leave the old ones alive.
            DisposalHelper.SafeDispose(ref vertexBuffer);
            DisposalHelper.SafeDispose(ref indexBuffer);
            // Four vertices and six indices per particle slot. The vertex buffer is rewritten on
            // every Draw, while the index buffer is filled once at the end of this method.
            vertexBuffer = graphicsDevice.CreateVertexBuffer<ParticleVertex>(maxParticles * 4, true);
            indexBuffer = graphicsDevice.CreateIndexBuffer(false, maxParticles * 6, false);

            vertexArray = new ParticleVertex[maxParticles * 4];
            if (Sorted)
            {
                sortedVertexArray = new ParticleVertex[maxParticles * 4];
            }
            indexArray = new ushort[maxParticles * 6];

            // setup indeces for drawing billboards
            for (int i = 0; i < maxParticles; i++)
            {
                // Each quad becomes two triangles sharing the edge between corners 2 and 1 of the
                // slot; for slot i = 2 the six indices are 10, 8, 9, 10, 9, 11.
                indexArray[i * 6 + 0] = (ushort)(i * 4 + 2);
                indexArray[i * 6 + 1] = (ushort)(i * 4 + 0);
                indexArray[i * 6 + 2] = (ushort)(i * 4 + 1);
                indexArray[i * 6 + 3] = (ushort)(i * 4 + 2);
                indexArray[i * 6 + 4] = (ushort)(i * 4 + 1);
                indexArray[i * 6 + 5] = (ushort)(i * 4 + 3);
            }

            // setup vertexes for drawing billboards
            for (int i = 0; i < maxParticles; i++)
            {
                // Corner coordinates (-1,1), (1,1), (-1,-1), (1,-1) for vertices 0 to 3.
                // AddParticle copies only position, color, velocity, rotation, size and time into
                // vertices 1 to 3, so their corner values set here stay.
                vertexArray[i * 4] = new ParticleVertex
                    (Vector3.Zero, new Vector2(-1.0f, 1.0f), Color.White, 0.0f, Vector3.Zero, Vector3.Zero, 1.0f);

                vertexArray[i * 4 + 1] = new ParticleVertex
                    (Vector3.Zero, new Vector2(1.0f, 1.0f), Color.White, 0.0f, Vector3.Zero, Vector3.Zero, 1.0f);

                vertexArray[i * 4 + 2] = new ParticleVertex
                    (Vector3.Zero, new Vector2(-1.0f, -1.0f), Color.White, 0.0f, Vector3.Zero, Vector3.Zero, 1.0f);

                vertexArray[i * 4 + 3] = new ParticleVertex
                    (Vector3.Zero, new Vector2(1.0f, -1.0f), Color.White, 0.0f, Vector3.Zero, Vector3.Zero, 1.0f);
            }

            // Only the index buffer is uploaded here; vertex data goes to the GPU in Draw.
            indexBuffer.SetData<ushort>(indexArray);
        }
        #endregion Buffers

        #region Updating/Retiring

        /// <summary>
        /// Walks from firstActiveParticle toward firstNewParticle and stops at the first particle
        /// still younger than the duration; slots are filled in time order, so every later one is
        /// younger too. Particles added since the last Draw lie past firstNewParticle and are never
        /// retired here.
        /// </summary>
        private void RetireActiveParticles()
        {
            float particleDurationS = (float)this.particleDuration.TotalSeconds;
            while (firstActiveParticle != firstNewParticle)
            {
                // Only vertex 0 carries the age checked here; with a duration of 2 s, a particle
                // born at 1.5 s is retired once currentTime reaches 3.5.
                float particleAge = currentTime - vertexArray[firstActiveParticle * 4].Time;

                if (particleAge < particleDurationS)
                    break;

                FireDieEvents(firstActiveParticle, ref vertexArray[firstActiveParticle * 4],
                                currentTime, (float)particleDuration.TotalSeconds);

                // From here on, vertex 0's Time holds a draw count rather than a time, serving as
                // the retirement stamp that FreeRetiredParticles reads until the slot is reused.
                vertexArray[firstActiveParticle * 4].Time = drawCounter;
                firstActiveParticle++;

                // Wraps to slot 0 at the end of the ring.
                if (firstActiveParticle >= maxParticles)
                    firstActiveParticle = 0;
            }
        }

        /// <summary>
        /// Releases retired slots for reuse once at least three Draw calls have happened since they
        /// were retired, stopping at the first slot retired more recently. A slot stamped at draw
        /// 10 is freed when drawCounter reaches 13.
        /// </summary>
        private void FreeRetiredParticles()
        {
            while (firstRetiredParticle != firstActiveParticle)
            {
                int age = drawCounter - (int)vertexArray[firstRetiredParticle * 4].Time;

                if (age < 3)
                    break;

                firstRetiredParticle++;

                if (firstRetiredParticle >= maxParticles)
                    firstRetiredParticle = 0;
            }
        }

        /// <summary>
        /// Runs every modifier over the slots from firstActiveParticle up to firstFreeParticle,
        /// including particles not yet drawn, one modifier at a time in list order; retired slots
        /// are skipped.
        /// </summary>
        private void ApplyModifiers(float elapsedTime)
        {
            if (firstActiveParticle != firstFreeParticle)
            {
                for(int i = 0; i < modifiers.Count; i++)
                {
                    ApplyModifier(new ParticleModifier(modifiers[i].Apply), elapsedTime);
                }
            }
        }



        /// <summary>
        /// Calls the delegate on all four vertices of each live slot and passes the vertex array
        /// index, so slot 2 is visited as indices 8 to 11. When the live range wraps, it is split
        /// into the tail from firstActiveParticle to the end and the head from 0 to
        /// firstFreeParticle.
        /// </summary>
        private void ApplyModifier(ParticleModifier modifier, float elapsedTime)
        {
            int start, stop;
            if (firstActiveParticle < firstFreeParticle)
            {
                // normal index order
                start = firstActiveParticle * 4;
                // Equal to firstFreeParticle * 4; for example, active 3 and free 7 visits vertices
                // 12 to 27.
                stop = (firstActiveParticle * 4) + ((firstFreeParticle - firstActiveParticle) * 4);

                for (int i = start; i < stop; i++)
                {
                    modifier(i, ref vertexArray[i], currentTime, elapsedTime, (float)particleDuration.TotalSeconds);
                }
            }
            else
            {
                // wrap around index order
                start = firstActiveParticle * 4;
                // Equal to maxParticles * 4, the end of the array.
                stop = (firstActiveParticle * 4) + ((maxParticles - firstActiveParticle) * 4);
                for (int i = start; i < stop; i++)
                {
                    modifier(i, ref vertexArray[i], currentTime, elapsedTime, (float)particleDuration.TotalSeconds);
                }

                // A firstFreeParticle of 0 means the live range ends exactly at the end of the
                // array, so there is no head part.
                if (firstFreeParticle > 0)
                {
                    stop = firstFreeParticle * 4;

                    for (int i = 0; i < stop; i++)
                    {
                        modifier(i, ref vertexArray[i], currentTime, elapsedTime, (float)particleDuration.TotalSeconds);
                    }
                }
            }
        }

        /// <summary>
        /// updates the emitter, handling modifying particleVertexes that arn't
        /// in the buffers e.g. time etc...
        /// </summary>
        /// <param name="sceneState"> The scene state to extract timing and view information from.</param>
        public void Update(ISceneState sceneState)
        {
            // The scene state is kept for Draw, which returns early until this has been set at
            // least once.
            this.sceneState = sceneState;
            // Nothing is simulated before the first Draw; after that, each Update advances the
            // emitter clock by the frame's elapsed game time.
            if (firstDraw)
            {
                float elapsedTime = (float)this.sceneState.GameTime.ElapsedGameTime.TotalSeconds;

                currentTime += elapsedTime;
                // Modifiers run before retirement, so particles expiring this frame still get one
                // last modifier pass, and their die events see the modified vertex.
                ApplyModifiers(elapsedTime);
                RetireActiveParticles();
                FreeRetiredParticles();

                // reset the time counter when we're done drawing all particles
                if (firstActiveParticle == firstFreeParticle)
                    currentTime = 0.0f;

                // With no retired slots waiting, no draw stamps are in use, so the counter can
                // restart at zero without upsetting the age check in FreeRetiredParticles.
                if (firstRetiredParticle == firstActiveParticle)
                    drawCounter = 0;

                if (firstActiveParticle != firstFreeParticle)
                {
                    // The velocity step runs apart from the user modifiers and after retirement,
                    // so only particles still alive move; it covers the same wrapped range as the
                    // other modifiers.
                    ApplyModifier(new ParticleModifier(addVelocityModifier.Apply), elapsedTime);
                }

                // if sorting, sort the particles
                if (Sorted)
                {
                    // Inverting the view matrix gives the camera's world transform, whose
                    // translation is the camera position used for sorting.
                    SortParticlesForDraw(Matrix.Invert(sceneState.View).Translation);
                }
            }


        }

        /// <summary>
        /// sorts the particles for drawing from farthest to nearest distance
        /// </summary>
        public void SortParticlesForDraw(Vector3 cameraPosition)
        {
            // With no live particles there is nothing to copy, and Draw skips drawing in that case
            // too.
            if (firstActiveParticle == firstFreeParticle)
                return;

            if (firstActiveParticle < firstFreeParticle)
            {
                // if indexes of first active and first free particles are not wrapped around
                // copy in order
                Array.Copy(vertexArray, firstActiveParticle * 4, sortedVertexArray, 0, (firstFreeParticle - firstActiveParticle) * 4);
            }
            else
            {
                // wraparound copy
                Array.Copy(vertexArray, 0, sortedVertexArray, 0, (firstFreeParticle * 4));
                // In the wrapped case the head (slots 0 to firstFreeParticle) is copied first and
                // the tail after it, so the packed data begins at element 0 either way; the sort
                // that follows sets the final order.
                Array.Copy(vertexArray, firstActiveParticle * 4, sortedVertexArray, firstFreeParticle * 4, (maxParticles - firstActiveParticle) * 4);
            }

            // Live slot count: with maxParticles 100, active 90 and free 10, the wrapped case
            // gives 10 + (100 - 90) = 20.
            int emittedParticleCount = (firstActiveParticle < firstFreeParticle) ? (firstFreeParticle - firstActiveParticle) :
                (firstFreeParticle + (maxParticles - firstActiveParticle));

            // Passes the camera position and the packed range from 0 to emittedParticleCount - 1;
            // the ordering itself is done by ParticleSort.
            ParticleSort.Sort(cameraPosition, sortedVertexArray, 0, emittedParticleCount - 1);
        }

        #endregion Updating/Retiring

        #region Drawing

        /// <summary>
        /// draw the particle emitter
        /// </summary>
        /// <param name="particleEffect">the emitters effect for setting parameters.</param>
        public void Draw(Effect particleEffect)
        {
            // Update must run first, as it supplies the view, projection and timing; without it
            // nothing is drawn and drawCounter does not advance.
            if (sceneState == null)
                return;

            // The first Draw enables simulation in Update.
            if (!firstDraw)
                firstDraw = true;

            if (firstNewParticle != firstFreeParticle)
            {
                // Marks every particle emitted so far as drawn, which makes it eligible for
                // retirement in RetireActiveParticles.
                firstNewParticle = firstFreeParticle;
            }

            // generate meshes for draw
            if (firstActiveParticle != firstFreeParticle)
            {
                if (Sorted)
                {
                    // The whole array is uploaded, dead slots included; in the sorted path the
                    // live particles sit at the start of sortedVertexArray.
                    vertexBuffer.SetData<ParticleVertex>(sortedVertexArray);
                }
                else
                {
                    vertexBuffer.SetData<ParticleVertex>(vertexArray);
                }

                GraphicsDevice graphicsDevice = Platform.Instance.GraphicsDevice;

                // Blend modes not listed here keep the device's current blend state.
                switch (blendMode)
                {
                    case BlendMode.Opaque:
                        graphicsDevice.BlendState = BlendState.Opaque;
                        break;
                    case BlendMode.AlphaBlend:
                        graphicsDevice.BlendState = BlendState.AlphaBlend;
                        break;
                    case BlendMode.NonPremultiplied:
                        graphicsDevice.BlendState = BlendState.NonPremultiplied;
                        break;
                    case BlendMode.Additive:
                        graphicsDevice.BlendState = BlendState.Additive;
                        break;
                }

                // Particles are tested against the depth buffer but do not write to it.
                graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

                // These parameter names, and the two technique names below, must exist in the
                // effect passed in.
                particleEffect.Parameters["View"].SetValue(sceneState.View);
                particleEffect.Parameters["Projection"].SetValue(sceneState.Projection);
                particleEffect.Parameters["Texture"].SetValue(particleTexture);
                // Same clock that AddParticle stamps into each vertex's Time.
                particleEffect.Parameters["CurrentTime"].SetValue(currentTime);
                particleEffect.Parameters["FrameCount"].SetValue((float)FrameCount);
                particleEffect.Parameters["FramesPerSecond"].SetValue(FramesPerSecond);
                // Back buffer height over width, for example 720 / 1280 = 0.5625 for a 1280 by 720
                // back buffer; the texture ratio in particleAspectRatio is not passed here.
                particleEffect.Parameters["AspectRatio"].SetValue(
                    new Vector2((float)graphicsDevice.PresentationParameters.BackBufferHeight / 
                    (float)graphicsDevice.PresentationParameters.BackBufferWidth, 1.0f));

                switch (billboardStyle)
                {
                    case BillboardStyle.Spherical:
                        // Spherical billboards cull counterclockwise triangles, while
                        // unbillboarded quads turn culling off so both faces show.
                        graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                        particleEffect.SetTechnique(particleEffect.Techniques["SphericalBillboardParticleTechnique"]);
                        break;
                    case BillboardStyle.None:
                        graphicsDevice.RasterizerState = RasterizerState.CullNone;
                        particleEffect.SetTechnique(particleEffect.Techniques["NonBillboardParticleTechnique"]);
                        break;
                }

                // Apply comes after all parameters and the technique are set.
                particleEffect.Apply();

                graphicsDevice.SetBuffers(indexBuffer, vertexBuffer);

                if (Sorted)
                {
                    // Sorted data is packed from element 0, so one call covers all live particles
                    // at four vertices and two triangles each, with indices starting at 0.
                    int emittedParticleCount = (firstActiveParticle < firstFreeParticle) ? 
                        (firstFreeParticle - firstActiveParticle) : 
                        (firstFreeParticle + (maxParticles - firstActiveParticle));

                    if (emittedParticleCount > 0)
                    {
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0,
                            emittedParticleCount * 4, 0, emittedParticleCount * 2);
                    }
                }
                else
                {
                    // render from first active to first free
                    if (firstActiveParticle < firstFreeParticle)
                    {
                        // Unwrapped range: vertex offset firstActiveParticle * 4, index offset
                        // firstActiveParticle * 6, and two triangles per particle.
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, firstActiveParticle * 4,
                            (firstFreeParticle - firstActiveParticle) * 4, firstActiveParticle * 6,
                            (firstFreeParticle - firstActiveParticle) * 2);
                    }
                    else
                    {
                        //two render calls, indexes are wrapped around
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, firstActiveParticle * 4, 
                            (maxParticles - firstActiveParticle) * 4,
                            firstActiveParticle * 6, (maxParticles - firstActiveParticle) *2);

                        // Second call for the head of the ring, made only when the head holds
                        // particles.
                        if (firstFreeParticle > 0)
                        {
                            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0,
                                firstFreeParticle * 4, 0, firstFreeParticle * 2);
                        }
                    }
                }
                // reset states to defaults
                graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                // The depth-stencil state set above is not restored here.
                graphicsDevice.BlendState = BlendState.Opaque;
            }

            // Counts every Draw that gets past the scene state check, even with nothing to draw,
            // which ages retired slots toward reuse.
            drawCounter++;
        }

        #endregion Drawing

        #region Emitting Particles
        /// <summary>
        /// emit a particle given type of emitter, time etc
        /// </summary>
        internal void EmitParticles(int emitterIndex, ref Matrix world, double currentTime, TriggerContext context)
        {
            Vector3 translation;
            Vector3 scale;
            Quaternion rotation;
            // Only the rotation is used here, to turn generated velocities; scale and translation
            // are discarded, and the full matrix is passed on to the generators.
            world.Decompose(out scale, out rotation, out translation);

            // context.LastTriggerTimes is read but not updated here; the elapsed time and the
            // accumulator are kept per emitterIndex in the shared context.
            double elapsedTime = currentTime - context.LastTriggerTimes[emitterIndex];

            // The accumulator grows in every mode, even Burst, which never drains it.
            context.ParticleAccumulators[emitterIndex] += Rate * elapsedTime;

            int count;

            switch (Mode)
            {
                case TriggerMode.Continuous:
                    if (context.ParticleAccumulators[emitterIndex] >= 1)
                    {
                        // Whole particles are emitted and the fraction is carried over: an
                        // accumulator of 0.7 plus Rate 30 times 0.05 s gives 2.2, so 2 particles
                        // are added and 0.2 remains.
                        count = (int)Math.Floor(context.ParticleAccumulators[emitterIndex]);

                        context.ParticleAccumulators[emitterIndex] -= count;

                        for (int i = 0; i < count; i++)
                        {
                            AddParticle(ref rotation, ref world, context);
                        }
                    }
                    break;
                case TriggerMode.Burst:
                    // Emits BurstQuantity particles on every call regardless of elapsed time; the
                    // loop bound is a float, so 2.5 gives three particles.
                    for (int i = 0; i < BurstQuantity; i++)
                    {
                        AddParticle(ref rotation, ref world, context);
                    }
                    break;
                case TriggerMode.BurstRepeat:
                    // A burst fires whenever at least one whole particle has accumulated; all the
                    // whole particles are then discarded instead of being emitted one by one.
                    if (context.ParticleAccumulators[emitterIndex] >= 1)
                    {
                        count = (int)Math.Floor(context.ParticleAccumulators[emitterIndex]);

                        context.ParticleAccumulators[emitterIndex] -= count;

                        for (int i = 0; i <BurstQuantity; i++)
                        {
                            AddParticle(ref rotation, ref world, context);
                        }
                    }
                    break;
                case TriggerMode.BurstRandom:
                    // The threshold is redrawn on each call, from 0 up to burstRate - 1. A
                    // burstRate of 0 or 1 makes it 0, so a burst fires on every call; a negative
                    // burstRate makes Random.Next throw.
                    if (context.ParticleAccumulators[emitterIndex] >= r.Next(burstRate))
                    {
                        count = (int)Math.Floor(context.ParticleAccumulators[emitterIndex]);

                        context.ParticleAccumulators[emitterIndex] -= count;

                        for (int i = 0; i < BurstQuantity; i++)
                        {
                            AddParticle(ref rotation, ref world, context);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// add a particle to the emitter
        /// </summary>
        public void AddParticle(ref Quaternion rotation, ref Matrix world, TriggerContext context)
        {
            // Each generator produces one particle per call, so two generators add two particles;
            // when the ring fills, the method returns and any remaining generators are skipped.
            for (int i = 0; i < generators.Count; i++)
            {
                int nextFreeParticle = firstFreeParticle + 1;

                // Wraps at the end of the ring.
                if (nextFreeParticle >= maxParticles)
                    nextFreeParticle = 0;
                // check if there are any free particles
                if (nextFreeParticle == firstRetiredParticle)
                    return;

                int index = firstFreeParticle * 4;
                // The generator fills only vertex 0 of the slot; the other three corners are
                // copied from it below.
                generators[i].Generate(ref world, this, ref vertexArray[index]);
                // Stamped with the emitter's own clock, not the currentTime argument of
                // EmitParticles, so ages match those checked in RetireActiveParticles.
                vertexArray[index].Time = currentTime;
                // Velocity is turned by the emitter's world rotation; Offset below is added
                // without rotation.
                vertexArray[index].Velocity = Vector3.Transform(vertexArray[index].Velocity, rotation);

                for (int j = 1; j < 4; j++)
                {
                    // The copies take vertex 0's position before Offset is added to it at the end,
                    // so each corner gets Offset exactly once; moving that addition above this
                    // loop would add it twice to the copies.
                    vertexArray[index + j].Position = vertexArray[index].Position + Offset;
                    vertexArray[index + j].Color = vertexArray[index].Color;
                    vertexArray[index + j].Velocity = vertexArray[index].Velocity;
                    vertexArray[index + j].Rotation = vertexArray[index].Rotation;
                    vertexArray[index + j].Size = vertexArray[index].Size;
                    vertexArray[index + j].Time = currentTime;
                }
                vertexArray[index].Position += Offset;

                // Create events receive the slot index, while modifier Apply calls receive a
                // vertex array index.
                FireCreateEvents(firstFreeParticle, ref vertexArray[index], currentTime, (float)particleDuration.TotalSeconds);

                // Advancing firstFreeParticle last brings the slot into the live range only after
                // it is fully written.
                firstFreeParticle = nextFreeParticle;
            }
        }

        /// <summary>
        /// Forwards to each modifier that implements IRecieveEvents, in list order; other modifiers
        /// are skipped.
        /// </summary>
        public void FireCreateEvents(int index, ref ParticleVertex vertex, float currentTime, float duration)
        {
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i] is IRecieveEvents)
                {
                    (modifiers[i] as IRecieveEvents).Create(index, ref vertex, currentTime, duration);
                }
            }
        }

        /// <summary>
        /// Called from RetireActiveParticles with vertex 0 of the dying slot, before its Time is
        /// overwritten with the draw stamp.
        /// </summary>
        public void FireDieEvents(int index, ref ParticleVertex vertex, float currentTime, float duration)
        {
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i] is IRecieveEvents)
                {
                    (modifiers[i] as IRecieveEvents).Die(index, ref vertex, currentTime, duration);
                }
            }
        }
        #endregion Emitting Particles
    }
}

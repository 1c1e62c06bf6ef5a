/*
 * A scene entity that owns a list of particle emitters and forwards update, emit and draw calls to
 * each one in list order. Update must run before Emit: it stores the scene state, and Emit does
 * nothing while that state is still null. Emission is culled by testing a sphere of
 * BoundingRadius, centred on the world translation, against the view frustum. On submission each
 * emitter loads its content and its ChildEmitter modifiers are registered before the system
 * submits itself to the ParticleSystemManager. On removal the system unregisters and detaches
 * every trigger. The radius and the emitter list are the persisted state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using BraveTo.SunBurn;
using BraveTo.SunBurn.Engine;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Engine.Editor;
using BraveTo.SunBurn.Engine.Rendering;
using BraveTo.SunBurn.Framework;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;
using Enchilada.Particles.Modifiers;
using Enchilada.Particles.Generators;
namespace Enchilada.Particles
{
    [EditorCreatedObject]
    public class ParticleSystem : SceneEntity, IEditorCreatedObject<ISceneEntity>
    {
        public event EventHandler EmitterCollectionModified;

        /// <summary>
        /// Triggers added through AddTrigger. On removal from the manager each one has its
        /// ParticleSystem set to null, and then the list is emptied.
        /// </summary>
        private List<ParticleTrigger> activeTriggers;
        /// <summary>
        /// Scratch list reused on each removal, so the detaching loop walks a snapshot rather than
        /// activeTriggers itself.
        /// </summary>
        private List<ParticleTrigger> toRemove = new List<ParticleTrigger>();
        /// <summary>
        /// Culling margin in world units for FastFrustumCheck. The parameterless constructor sets
        /// it to 10.
        /// </summary>
        private float boundingRadius;
        private List<ParticleEmitter> emitters;
        /// <summary>
        /// Last state passed to Update. It is null until the first Update, which makes Emit a
        /// no-op.
        /// </summary>
        private ISceneState sceneState;

        public bool Submitted { get; internal set; }

        /// <summary>
        /// Starts with an empty name, no emitters and a radius of 10.
        /// </summary>
        public ParticleSystem()
            : base("", true)
        {
            base.UpdateType = UpdateType.Always;
            this.emitters = new List<ParticleEmitter>();
            this.boundingRadius = 10f;
            activeTriggers = new List<ParticleTrigger>();
        }

        public ParticleSystem(string name, float boundingRadius)
            : base(name, true)
        {
            this.boundingRadius = boundingRadius;
            this.emitters = new List<ParticleEmitter>();
            base.UpdateType = UpdateType.Always;
            activeTriggers = new List<ParticleTrigger>();
        }

        public void AddTrigger(ParticleTrigger trigger)
        {
            activeTriggers.Add(trigger);
        }

        public void RemoveTrigger(ParticleTrigger trigger)
        {
            activeTriggers.Remove(trigger);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// AsEnumerable hands back the live list typed as a sequence, so callers see later adds and
        /// removes.
        /// </summary>
        public IEnumerable<ParticleEmitter> Emitters { get { return emitters.AsEnumerable(); } }

        private void LoadContent()
        {
        }

        public float BoundingRadius { get { return boundingRadius; } set { boundingRadius = value; } }

        /// <summary>
        /// Writes the radius and the emitter list under the keys that SetObjectData reads back.
        /// </summary>
        public void GetObjectData(SerializationData info)
        {
            base.GetObjectData(info);
            SerializationHelper.SerializeFieldOrEnum(ref this.boundingRadius, info, "BoundingRadius");
            SerializationHelper.SerializeFieldOrEnum(ref this.emitters, info, "Emitters");
        }

        /// <summary>
        /// Replaces the emitter list wholesale with the deserialized one. The key names must match
        /// those written in GetObjectData.
        /// </summary>
        public void SetObjectData(SerializationData info)
        {
            base.SetObjectData(info);
            this.boundingRadius = SerializationHelper.DeserializeField<float>(info, "BoundingRadius");
            this.emitters = SerializationHelper.DeserializeField<List<ParticleEmitter>>(info, "Emitters");
        }

        public void Save(Stream stream)
        {
            SerializationHelper.SaveToStream(this, stream);
        }

        public string SaveToXml()
        {
            return SerializationHelper.SaveToXml(this);
        }

        public static ParticleSystem LoadFromXml(string xml)
        {
            return SerializationHelper.LoadFromXml<ParticleSystem>(xml);
        }

        public int EmitterCount { get { return emitters.Count; } }

        /// <summary>
        /// Subscribers are notified synchronously, after the list has already changed.
        /// </summary>
        public void AddEmitter(ParticleEmitter emitter)
        {
            emitters.Add(emitter);
            if (EmitterCollectionModified != null)
            {
                EmitterCollectionModified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The event fires even when the emitter was not in the list and nothing was removed.
        /// </summary>
        public void RemoveEmitter(ParticleEmitter emitter)
        {
            emitters.Remove(emitter);
            if (EmitterCollectionModified != null)
            {
                EmitterCollectionModified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true at the first Sorted emitter. An empty list gives false.
        /// </summary>
        internal bool HasSortedEmitters()
        {
            foreach (var emitter in emitters)
            {
                if (emitter.Sorted) return true;
            }
            return false;
        }

        public void Emit(ref Matrix world, double currentTime, TriggerContext context)
        {
            if (sceneState == null) return;

            // Only the world translation is tested, so rotation and scale in world do not affect
            // culling.
            if (FastFrustumCheck(sceneState, world.Translation))
            {
                for (int i = 0; i < emitters.Count; i++)
                {
                    // Each emitter receives its index in the list as its first argument, so
                    // reordering the list changes the indices the emitters see.
                    emitters[i].EmitParticles(i, ref world, currentTime, context);
                }
            }
        }

        /// <summary>
        /// For each plane, D plus the dot product of the normal with the position gives the signed
        /// distance, which is positive on the side the normal faces. If that distance exceeds the
        /// radius, the whole sphere lies on that side and the check fails. Example with a radius of
        /// 10: a distance of 12 culls, while 8 or -30 passes to the next plane. The check returns
        /// true only when all six planes pass.
        /// </summary>
        private bool FastFrustumCheck(ISceneState sceneState, Vector3 position)
        {
            var normal = sceneState.ViewFrustum.Left.Normal;
            if (sceneState.ViewFrustum.Left.D + normal.X * position.X + normal.Y * position.Y + normal.Z * position.Z > boundingRadius)
                return false;
            normal = sceneState.ViewFrustum.Right.Normal;
            if (sceneState.ViewFrustum.Right.D + normal.X * position.X + normal.Y * position.Y + normal.Z * position.Z > boundingRadius)
                return false;
            normal = sceneState.ViewFrustum.Bottom.Normal;
            if (sceneState.ViewFrustum.Bottom.D + normal.X * position.X + normal.Y * position.Y + normal.Z * position.Z > boundingRadius)
                return false;
            normal = sceneState.ViewFrustum.Top.Normal;
            if (sceneState.ViewFrustum.Top.D + normal.X * position.X + normal.Y * position.Y + normal.Z * position.Z > boundingRadius)
                return false;
            normal = sceneState.ViewFrustum.Near.Normal;
            if (sceneState.ViewFrustum.Near.D + normal.X * position.X + normal.Y * position.Y + normal.Z * position.Z > boundingRadius)
                return false;
            normal = sceneState.ViewFrustum.Far.Normal;
            if (sceneState.ViewFrustum.Far.D + normal.X * position.X + normal.Y * position.Y + normal.Z * position.Z > boundingRadius)
                return false;
            return true;
        }

        public void Update(ISceneState sceneState)
        {
            // The state is stored before the emitters update, so an Emit made after this call
            // culls against the current frustum.
            this.sceneState = sceneState;
            if (emitters != null)
            {
                for (int i = 0; i < emitters.Count; i++)
                {
                    emitters[i].Update(sceneState);
                }
            }
        }

        public void Draw(Effect particleEffect)
        {
            if (emitters != null)
            {
                for (int i = 0; i < emitters.Count; i++)
                {
                    emitters[i].Draw(particleEffect);
                }
            }
        }

        /// <summary>
        /// Children are registered and content is loaded before Submit, so the manager never holds
        /// this system with unloaded emitters.
        /// </summary>
        public override void OnSubmittedToManager(IManagerService manager)
        {
            System.Diagnostics.Debug.WriteLine("ParticleSystem " + this.Name + " OnSubmittedToManager");
            var particleManager = ((IManager)manager).OwnerSceneInterface.GetManager<ParticleSystemManager>(true);
            base.OnSubmittedToManager(manager);
            if (emitters != null)
            {
                foreach (var emitter in emitters)
                {
                    emitter.LoadContent();
                    foreach (var childEmitter in emitter.Modifiers.OfType<ChildEmitter>())
                        childEmitter.OnSubmittedToManager(particleManager);
                }
            }
            particleManager.Submit(this);
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            System.Diagnostics.Debug.WriteLine("ParticleSystem " + this.Name + " OnRemovedFromManager");
            // unregistered first, so that the triggers' look up by name no longer finds this system
            ((IManager)manager).OwnerSceneInterface.GetManager<ParticleSystemManager>(true).Remove(this);
            base.OnRemovedFromManager(manager);
            // The snapshot is taken after unregistering. Clearing it first drops references kept
            // from an earlier removal.
            toRemove.Clear();
            foreach (var trigger in activeTriggers)
            {
                toRemove.Add(trigger);
            }
            foreach (var trigger in toRemove)
            {
                trigger.ParticleSystem = null;
            }
            // After this the system holds no triggers. Triggers must be added again if it is
            // resubmitted.
            activeTriggers.Clear();
        }

        public override void OnCreatedInEditor()
        {
            base.OnCreatedInEditor();
            // An entity created in the editor starts with one visible emitter: a point generator,
            // additive blending and spherical billboards. Its colour is white, its size is 1 and
            // each velocity component is drawn between -1 and 1.
            this.emitters.Add(new ParticleEmitter("Particles\\point", new PointGenerator(), 10f, 1f, BlendMode.Additive, BillboardStyle.Spherical, 200)
            {
                InitialColor = new ColorRange(Color.White),
                InitialSize = new FloatRange(1f),
                InitialVelocity = new Vector3Range(-Vector3.One, Vector3.One)
            });
        }
    }
}

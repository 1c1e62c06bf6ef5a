using System;
using System.Diagnostics;
using System.Linq;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Engine.Editor;
using BraveTo.SunBurn.Engine.Rendering;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;
using Enchilada.Particles.Extensions;

namespace Enchilada.Particles
{
    /// <summary>
    /// A specific instance of a <see cref="ParticleSystem"/> used to attach and emit particles.
    /// </summary>
    [EditorCreatedObject]
    public class ParticleTrigger : SceneEntity, IEditorCreatedObject<ISceneEntity>, IFullSerializable
    {
        private ParticleSystemManager particleSystemManager;

        private ParticleSystem particleSystem;
        private TriggerContext triggerContext;

        // serialized fields
        private string particleSystemName = "Default";
        private bool active = true;

        private static Random r = new Random();

        /// <summary>
        /// Constructs a <see cref="T:ParticleTrigger"/>.
        /// </summary>
        public ParticleTrigger()
        {
            // to update
            UpdateType = UpdateType.Dynamic;
        }

        /// <summary>
        /// Gets or sets the particle system this trigger emits into. When set to <c>null</c>,
        /// the system is looked up by name in the manager.
        /// </summary>
        public ParticleSystem ParticleSystem
        {
            get { return particleSystem; }
            set
            {
                // Detach from the previous system first so it stops holding this trigger and
                // raising its event into it.
                if (particleSystem != null)
                {
                    particleSystem.RemoveTrigger(this);
                    particleSystem.EmitterCollectionModified -= particleSystem_EmitterCollectionModified;
                }
                particleSystem = value;
                // Once a manager is known, assigning null re-resolves the system by the stored
                // name. Before submission, null simply detaches.
                if (particleSystem == null && particleSystemManager !=null)
                {
                    // look it up in the manager
                    particleSystem = particleSystemManager.Find(particleSystemName);
                }
                
                // make sure this trigger is added to the system, which will manage the triggers list
                // correctly when changed.
                if (particleSystem != null)
                {
                    particleSystem.AddTrigger(this);
                    // Keeps the serialized name in step with the attached system.
                    particleSystemName = particleSystem.Name;
                    particleSystem.EmitterCollectionModified += new EventHandler(particleSystem_EmitterCollectionModified);
                }
            }
        }

        void particleSystem_EmitterCollectionModified(object sender, EventArgs e)
        {
            // The emitter count changed, so the per-emitter context is rebuilt at the new size.
            triggerContext = new TriggerContext(particleSystem.EmitterCount);
        }

        public ParticleTrigger(ParticleSystem particleSystem)
        {
            UpdateType = UpdateType.Dynamic;
            // Only systems already submitted to a manager can be attached here; otherwise a plain
            // Exception is thrown.
            if (particleSystem.Submitted)
            {
                ParticleSystem = particleSystem;
            }
            else
            {
                throw new Exception("Cannot create a particle trigger until the particle system has been submitted.");
            }
        }

        /// <summary>
        /// This is called after all managers have been updated.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime) 
        {
            Matrix world = this.World;
            // Despite the name, this is total game time in seconds. It is an absolute time on the
            // same clock as ParticleSystemManager.CurrentTime.
            double elapsedSeconds = gameTime.TotalGameTime.TotalSeconds;
            if (particleSystem != null)
            {
                // An inactive trigger still advances its last trigger time below. Reactivating it
                // therefore does not emit for the whole inactive span.
                if (active)
                {
                    particleSystem.Emit(ref world, elapsedSeconds, triggerContext);
                }
                // signal so we dont try to create particles over the whole time of the last trigger the next time
                triggerContext.SetLastTriggerTime(elapsedSeconds);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// When active this trigger will emitt particles, otherwise nothing will happen.
        /// </summary>
        public bool Active { get { return active; } set { active = value; } }

        #region IFullSerializable

        /// <summary>
        /// Serialize this instance into a stream
        /// </summary>
        /// <param name="info"></param>
        public new void GetObjectData(SerializationData info)
        {
            // These methods hide the base ones. Because the class lists IFullSerializable again,
            // interface calls reach these versions, which call the base first.
            base.GetObjectData(info);

            SerializationHelper.SerializeFieldOrEnum(ref particleSystemName, info, "ParticleSystemName");
            SerializationHelper.SerializeFieldOrEnum(ref active, info, "Active");
        }

        /// <summary>
        /// Initialize this instance from a stream
        /// </summary>
        /// <param name="info"></param>
        public new void SetObjectData(SerializationData info)
        {
            base.SetObjectData(info);

            // The name is resolved to a system only when the trigger is submitted to a manager.
            particleSystemName = SerializationHelper.DeserializeField<string>(info, "ParticleSystemName");
            active = SerializationHelper.DeserializeField<bool>(info, "Active");
        }

        #endregion

        public override void OnSubmittedToManager(IManagerService manager)
        {
            Debug.WriteLine("ParticleTrigger " + Name + " OnSubmittedToManager");
            particleSystemManager = ((IManager)manager).OwnerSceneInterface.GetManager<ParticleSystemManager>(true);

            // A system attached earlier, for example through the constructor, is kept. Otherwise
            // the stored name is looked up.
            if (ParticleSystem == null)
            {
                this.ParticleSystem = particleSystemManager.Find(particleSystemName);
            }
            // needs the particle count. Might as well lazy create it here and not while
            // emitting.
            if (particleSystem != null)
            {
                triggerContext = new TriggerContext(particleSystem.EmitterCount);
                // Starts from the manager's current time so the first Update does not emit for all
                // the time since the game started.
                triggerContext.SetLastTriggerTime(particleSystemManager.CurrentTime);
            }

            base.OnSubmittedToManager(manager);
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            Debug.WriteLine("ParticleTrigger " + Name + " OnRemovedFromManager");
            if (ParticleSystem != null)
            {
                ParticleSystem.RemoveTrigger(this);
                ParticleSystem.EmitterCollectionModified -= particleSystem_EmitterCollectionModified;
            }
        }

        /// <summary>
        /// handled by editor constructor
        /// </summary>
        public override void OnCreatedInEditor()
        {
            base.OnCreatedInEditor();
        }

    }
}

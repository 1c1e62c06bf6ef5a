using BraveTo.SunBurn.Engine.Common;
using BraveTo.SunBurn.Engine.Components;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Enchilada.Particles
{
    /// <summary>
    /// Manages the physics part of particle systems, emitters and modifiers update on separate thread.
    /// </summary>
    public class ParticleSystemManager : IRenderableManager, IDisposable
    {
        /// <summary>
        /// Static, so every manager instance shares one database. It is created on first access to
        /// ContentDatabase.
        /// </summary>
        private static ContentDatabase contentDatabase; // cached
        private SceneInterface sceneInterface;
        private Effect particleEffect;
        private Dictionary<string, ParticleSystem> particleSystems;
        private double currentTime;
        private bool useMultithread;
        /// <summary>
        /// Per-frame handshake: BeginFrameRendering sets startUpdateEvent, the worker runs one pass
        /// over all systems and sets endUpdateEvent, and EndFrameRendering waits for it. Auto-reset
        /// means each Set releases exactly one pass.
        /// </summary>
        private AutoResetEvent startUpdateEvent = new AutoResetEvent(false);
        private AutoResetEvent endUpdateEvent = new AutoResetEvent(false);
        private ISceneState currentSceneState;
        private bool exit;
        /// <summary>
        /// Set by the worker when a pass throws. EndFrameRendering takes it and rethrows it on the
        /// rendering thread.
        /// </summary>
        private ExceptionDispatchInfo updateException;

        /// <summary>
        /// For <see cref="IManager"/> sorting order.
        /// </summary>
        private int managerProcessOrder = 2;

        /// <summary>
        /// Constructs a <see cref="T:ParticleSystemManager"/>.
        /// </summary>
        public ParticleSystemManager(SceneInterface sceneInterface, bool useMultithread = true)
        {
            this.sceneInterface = sceneInterface;
            this.particleSystems = new Dictionary<string, ParticleSystem>();
            this.useMultithread = useMultithread;
            this.exit = false;

            // Starts the background loop even when useMultithread is false. The loop then stays
            // blocked, since only the multithreaded BeginFrameRendering and Dispose signal it.
            LoadContent();
        }

        /// <summary>
        /// Required to cleanly shutdown the particle manager instance. Call this at the end of an editor session.
        /// </summary>
        public void Dispose()
        {
            // exit is set before waking the worker. The worker finishes one more pass, signals
            // endUpdateEvent, then sees exit and leaves the loop.
            exit = true;
            startUpdateEvent.Set();
        }

        /// <summary>
        /// The current time in seconds.
        /// </summary>
        public double CurrentTime { get { return currentTime; } }

        /// <summary>
        /// Gets the <see cref="IEnumerable"/> of all particle systems that are currently associated
        /// with this <see cref="ParticleSystemManager"/>.
        /// </summary>
        public IEnumerable<ParticleSystem> ParticleSystems
        {
            get
            {
                return particleSystems.Values;
            }
        }

        internal static ContentDatabase ContentDatabase
        {
            get
            {
                if (contentDatabase == null)
                {
                    contentDatabase = new ContentDatabase("GameContent");
                }
                return contentDatabase;
            }
        }

        private void LoadContent()
        {
            particleEffect = ContentDatabase.Load<Effect>("Effects/ParticleEffect");
            Platform.Instance.SystemDevice.RunBackgroundTask(delegate { this.Update(); }, false);            
        }

        #region IManagerService implementations

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public void Clear()
        {
            particleSystems.Clear();
        }

        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return sceneInterface; }
        }

        public void Unload()
        {
        }

        #endregion // end IManagerService implementation

        /// <summary>
        /// Searches for the specified particle system.
        /// </summary>
        /// <param name="name">The name of the particle system.</param>
        /// <returns>The <see cref="ParticleSystem"/> if found; otherwise <c>null</c>.</returns>
        public ParticleSystem Find(string name)
        {
            if (name == null) return null;
            if (particleSystems.ContainsKey(name))
            {
                return particleSystems[name];
            }
            return null;
        }

        /// <summary>
        /// Registers a particle system with this manager and marks it as submitted.
        /// A system whose name is already registered is ignored.
        /// </summary>
        /// <param name="particleSystem">The <see cref="ParticleSystem"/> to register.</param>
        internal void Submit(ParticleSystem particleSystem)
        {
            // no dupes allowed
            if (!particleSystems.ContainsKey(particleSystem.Name))
            {
                // The first system registered under a name wins. A later one with the same name is
                // not added, and its Submitted flag is left as it was.
                particleSystems.Add(particleSystem.Name, particleSystem);
                particleSystem.Submitted = true;
            }
        }

        /// <summary>
        /// Unregisters a particle system from this manager and marks it as not submitted.
        /// </summary>
        /// <param name="particleSystem">The <see cref="ParticleSystem"/> to unregister.</param>
        internal void Remove(ParticleSystem particleSystem)
        {
            // Only the exact registered instance is removed, so removing another system that
            // shares its name leaves the registered one in place.
            if (Find(particleSystem.Name) == particleSystem)
            {
                particleSystems.Remove(particleSystem.Name);
                particleSystem.Submitted = false;
            }
        }

        private void Update()
        {
            while (!exit) 
            {
                startUpdateEvent.WaitOne();

                try
                {
                    foreach (ParticleSystem particleSystem in particleSystems.Values)
                    {
                        particleSystem.Update(currentSceneState);
                    }
                }
                catch (Exception e)
                {
                    // handed to the rendering thread, which throws it as the single threaded update does
                    updateException = ExceptionDispatchInfo.Capture(e);
                }
                
                // Set even after a failed pass, so EndFrameRendering is never left waiting.
                endUpdateEvent.Set();
            }
        }

        #region IRenderableManager implementation

        /// <summary>
        /// Called when a new rendering frame has started. Updates all particle systems.
        /// This is run in parallel with the physics updates.
        /// </summary>
        /// <param name="sceneState"></param>
        public void BeginFrameRendering(ISceneState sceneState)
        {
            currentTime = sceneState.GameTime.TotalGameTime.TotalSeconds;
            if (useMultithread)
            {
                // Stored before the signal so the worker updates with this frame's state.
                currentSceneState = sceneState;
                startUpdateEvent.Set();
            }
            else
            {
                foreach (ParticleSystem particleSystem in particleSystems.Values)
                {
                    particleSystem.Update(sceneState);
                }
            }
        }

        /// <summary>
        /// Called when the frame has complete rendering. Aquires the update to the vertex
        /// data from the update thread and resubmits the vertex buffer.
        /// </summary>
        public void EndFrameRendering()
        {
            if (useMultithread)
            {
                // Drawing must wait until the worker's pass over the vertex data has finished.
                endUpdateEvent.WaitOne();
                // Exchange clears the slot, so each failure is thrown once rather than on every
                // later frame.
                ExceptionDispatchInfo failed = Interlocked.Exchange(ref updateException, null);
                if (failed != null)
                {
                    // Rethrows with the worker's original stack trace.
                    failed.Throw();
                }
            }

            foreach (ParticleSystem particleSystem in particleSystems.Values)
            {
                particleSystem.Draw(particleEffect);
            }
        }

        public int ManagerProcessOrder { get { return managerProcessOrder; } set { managerProcessOrder = value; } }
        public Type ManagerType { get { return typeof(ParticleSystemManager); } }

        #endregion
    }
}

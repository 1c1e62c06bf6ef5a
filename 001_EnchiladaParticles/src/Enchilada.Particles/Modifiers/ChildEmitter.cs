using System;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace Enchilada.Particles.Modifiers
{
    /// <summary>
    /// Creates a controlled cascade of particle systems. 
    /// 
    /// Example of complex behavior:
    /// System A has one emitter
    /// System B has one emitter that can be controlled by particle events, when particle events affect index n, it controls n'th emitter in B
    /// Attaching a ChildEmitter modifier to A with B as the system affects A in following way:
    /// For every A particle index, it triggers an event in adequate B emitter, B's emitter can trigger it's system on that event
    /// </summary>
    public class ChildEmitter : IParticleModifier, IRecieveEvents, IFullSerializable
    {
        private ParticleSystem particleSystem;
        private ParticleEvent eventType;
        private string particleSystemName;
        /// <summary>
        /// One context per parent particle slot. It is sized to MAX_PARTICLES rather than the
        /// parent's own maximum, so any slot index is in range.
        /// </summary>
        private TriggerContext[] particleTriggerContexts = new TriggerContext[ParticleEmitter.MAX_PARTICLES];

        public ChildEmitter()
        {
        }

        public ChildEmitter(ParticleSystem particleSystem, ParticleEvent eventType)
        {
            // Construction requires a submitted system whose emitters are unsorted; otherwise it
            // throws.
            if (!particleSystem.Submitted)
            {
                throw new Exception("Particle systems cannot be used as child emitters until they have been submitted");
            }
            if (particleSystem.HasSortedEmitters())
            {
                throw new Exception("Particle systems with sorted emitters cannot be used as child emitters");
            }
            this.particleSystem = particleSystem;
            this.eventType = eventType;
            // The name is what gets serialized. A loaded instance finds its system again through
            // it.
            this.particleSystemName = particleSystem.Name;

            CreateContexts();
        }

        /// <summary>
        /// Finds a loaded child emitter's system by name; called when the system holding it is submitted.
        /// </summary>
        internal void OnSubmittedToManager(ParticleSystemManager manager)
        {
            // Only a deserialized instance reaches here without a system, since SetObjectData
            // restores the name alone.
            if (particleSystem == null)
            {
                particleSystem = manager.Find(particleSystemName);
                CreateContexts();
            }
        }

        private void CreateContexts()
        {
            for (int i = 0; i < particleTriggerContexts.Length; ++i)
            {
                // Each context keeps one entry per emitter of the child system.
                particleTriggerContexts[i] = new TriggerContext(particleSystem.EmitterCount);
            }
        }

        public void Apply(int index, ref ParticleVertex vertex, float currentTime, float elapsed, float duration)
        {
            if (eventType == ParticleEvent.Update)
            {
                // We are always doing one particle
                if (index % 4 == 0)
                {
                    // Apply receives vertex indices, four per particle, so only the first vertex
                    // of each quad emits. Vertex 8 is particle 2.
                    int particleIndex = index / 4;
                    // A zero first trigger time is taken as a context not yet started, and it is
                    // reset to the current time before the first emit.
                    if (particleTriggerContexts[particleIndex].LastTriggerTimes[0] == 0)
                    {
                        particleTriggerContexts[particleIndex].Reset(currentTime);
                    }
                    var world = Matrix.CreateTranslation(vertex.Position);
                    particleSystem.Emit(ref world, currentTime, particleTriggerContexts[particleIndex]);
                    // Recording the time after emitting makes the next update count only the time
                    // since this emit.
                    particleTriggerContexts[particleIndex].SetLastTriggerTime(currentTime);
                }
            }
        }

        public void Create(int index, ref ParticleVertex vertex, float currentTime, float duration)
        {
            if (eventType == ParticleEvent.Create)
            {
                var world = Matrix.CreateTranslation(vertex.Position);
                // Create and Die receive particle indices, not vertex indices, so no division by
                // four is needed.
                particleSystem.Emit(ref world, currentTime, particleTriggerContexts[index]);
            } 
        }

        public void Die(int index, ref ParticleVertex vertex, float currentTime, float duration)
        {
            if (eventType == ParticleEvent.Die)
            {
                var world = Matrix.CreateTranslation(vertex.Position);
                particleSystem.Emit(ref world, currentTime, particleTriggerContexts[index]);
            }
            // Reset on every death, whatever the event type, so a reused slot starts with a fresh
            // context.
            particleTriggerContexts[index].Reset(currentTime);
        }

        public void GetObjectData(SerializationData info)
        {
            // The system reference is not stored; only its name and the event type are.
            SerializationHelper.SerializeFieldOrEnum(ref eventType, info, "EventType");
            SerializationHelper.SerializeFieldOrEnum(ref particleSystemName, info, "ParticleSystemName");
        }

        public void SetObjectData(SerializationData info)
        {
            eventType = SerializationHelper.DeserializeEnum<ParticleEvent>(info, "EventType");
            particleSystemName = SerializationHelper.DeserializeField<string>(info, "ParticleSystemName");
        }
    }
}

/*
 * Plugs the particle system into the engine. The editor overload only keeps the client. The scene
 * overload registers a ParticleSystemManager and submits a ready-made default particle system, so
 * the scene starts with one.
 */
using BraveTo.SunBurn;
using BraveTo.SunBurn.Engine;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Engine.Editor;
using BraveTo.SunBurn.Framework;
using BraveTo.SunBurn.Framework.Graphics.Effects;
using BraveTo.SunBurn.Framework.Primitives;
using Enchilada.Particles.Modifiers;
using Enchilada.Particles.Generators;

namespace Enchilada.Particles
{
    public class ParticlePlugin : IPlugin
    {
        SunBurnEditorClient editor;
        SceneInterface sceneInterface;
        public void Initialize(SunBurnEditorClient editor)
        {
            this.editor = editor;
        }
        public void Initialize(IManagerServiceProvider sceneInterface)
        {
            // The provider is cast directly to SceneInterface, so any other provider type throws
            // InvalidCastException here.
            var manager = new ParticleSystemManager((SceneInterface)sceneInterface, true);
            sceneInterface.AddManager(manager);
            this.sceneInterface = (SceneInterface)sceneInterface;
            (sceneInterface as SceneInterface).ObjectManager.Submit(CreateDefaultParticleSystem());
        }
        public void Unload()
        {
        }

        private ParticleSystem CreateDefaultParticleSystem()
        {
            var particleSystem = new ParticleSystem("Default", 200f);
            // Point-generated emitter with additive blending and spherical billboards. Every
            // particle starts white at size 0.1, with a velocity from -3 to 3 on X and Z and from
            // 0 to 3 on Y, so particles spread outward and upward.
            var emitter = new ParticleEmitter("Particles\\point", new PointGenerator(), 20f, 0.5f, BlendMode.Additive, BillboardStyle.Spherical, 2000)
            {
                InitialVelocity = new Vector3Range(new Vector3(-3f, 0f, -3f), new Vector3(3f, 3f, 3f)),
                InitialColor = new ColorRange(Color.White),
                InitialSize = new FloatRange(0.1f)
            };
            particleSystem.AddEmitter(emitter);
            return particleSystem;
        }
    }
}

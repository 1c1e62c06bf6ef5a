// Stand-in for the SunBurn engine (not rebuilt): the plug-in interface and the editor's side of it.
using System;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Primitives;
using BraveTo.SunBurn.Framework.System.Serialization;

namespace BraveTo.SunBurn.Engine.Editor
{
    /// <summary>
    /// An engine plug-in: the host hands it the editor (when one runs) and each scene interface.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Called once with the editor.
        /// </summary>
        void Initialize( SunBurnEditorClient editor );

        /// <summary>
        /// Called with a new scene interface, so the plug-in adds its managers and objects.
        /// </summary>
        void Initialize( IManagerServiceProvider sceneInterface );
    }

    /// <summary>
    /// Marks classes the editor can create.
    /// </summary>
    [AttributeUsage( AttributeTargets.Class )]
    public class EditorCreatedObjectAttribute : Attribute
    {
    }

    /// <summary>
    /// An object the editor creates, places and saves with the scene.
    /// </summary>
    public interface IEditorCreatedObject<T> : IFullSerializable
    {
        /// <summary>
        /// Called when the editor creates the object, before it is submitted.
        /// </summary>
        void OnCreatedInEditor();
    }

    /// <summary>
    /// The editor's side: creates objects into a scene interface as the editor does.
    /// </summary>
    public class SunBurnEditorClient
    {
        private readonly SceneInterface _SceneInterface;

        /// <summary>
        /// Creates the editor client of a scene interface.
        /// </summary>
        public SunBurnEditorClient( SceneInterface sceneInterface )
        {
            _SceneInterface = sceneInterface;
        }

        /// <summary>
        /// Creates an object, lets it set itself up, places it at the world transform and submits it.
        /// </summary>
        public T CreateObject<T>( Matrix world ) where T : ISceneEntity, IEditorCreatedObject<ISceneEntity>, new()
        {
            T entity = new T();
            entity.OnCreatedInEditor();
            entity.World = world;
            _SceneInterface.ObjectManager.Submit( entity );
            return entity;
        }
    }
}

// Stand-in for the SunBurn engine (not rebuilt): scene lights and the light manager's composite lighting.
using System.Collections.Generic;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Engine.Lights
{
    /// <summary>
    /// What the lighting is gathered for.
    /// </summary>
    public enum LightingType
    {
        /// <summary>
        /// Lighting of scene geometry.
        /// </summary>
        Geometry
    }

    /// <summary>
    /// A light lighting the whole scene evenly.
    /// </summary>
    public class AmbientLight
    {
        /// <summary>
        /// The light's colour.
        /// </summary>
        public Vector3 DiffuseColor { get; set; }
    }

    /// <summary>
    /// A light shining from one direction over the whole scene.
    /// </summary>
    public class DirectionalLight
    {
        /// <summary>
        /// The light's colour.
        /// </summary>
        public Vector3 DiffuseColor { get; set; }

        /// <summary>
        /// The direction the light shines in.
        /// </summary>
        public Vector3 Direction { get; set; }
    }

    /// <summary>
    /// The lights reaching an object folded into one ambient colour and one directional light.
    /// </summary>
    public class CompositeLighting
    {
        /// <summary>
        /// Sum of the ambient lights.
        /// </summary>
        public Vector3 AmbientColor { get; set; }

        /// <summary>
        /// Sum of the directional lights' colours.
        /// </summary>
        public Vector3 DiffuseColor { get; set; }

        /// <summary>
        /// The directional lights' directions weighted by their brightness, normalized.
        /// </summary>
        public Vector3 Direction { get; set; }
    }

    /// <summary>
    /// Holds the scene's lights and gathers them for the objects being drawn.
    /// </summary>
    public class LightManager : BaseManager
    {
        #region Fields

        private readonly List<AmbientLight> _AmbientLights = new List<AmbientLight>();
        private readonly List<DirectionalLight> _DirectionalLights = new List<DirectionalLight>();

        #endregion

        /// <summary>
        /// Creates the light manager of a scene interface.
        /// </summary>
        public LightManager( SceneInterface sceneInterface )
            : base( sceneInterface )
        {
        }

        #region Lights

        /// <summary>
        /// Adds an ambient light.
        /// </summary>
        public void Submit( AmbientLight light )
        {
            _AmbientLights.Add( light );
        }

        /// <summary>
        /// Adds a directional light.
        /// </summary>
        public void Submit( DirectionalLight light )
        {
            _DirectionalLights.Add( light );
        }

        /// <summary>
        /// Gathers the lights reaching the bounds: ambient and directional lights reach everywhere, so all of them,
        /// up to <paramref name="maxLights"/> directional lights (0: all).
        /// </summary>
        public CompositeLighting GetCompositeLighting( BoundingBox bounds, int maxLights, LightingType lightingType )
        {
            Vector3 ambient = Vector3.Zero;
            foreach ( AmbientLight light in _AmbientLights )
                ambient = ambient + light.DiffuseColor;

            Vector3 diffuse = Vector3.Zero;
            Vector3 direction = Vector3.Zero;
            for ( int i = 0; i < _DirectionalLights.Count && ( maxLights <= 0 || i < maxLights ); i++ )
            {
                DirectionalLight light = _DirectionalLights[i];
                Vector3 lightDirection = light.Direction;
                lightDirection.Normalize();
                diffuse = diffuse + light.DiffuseColor;
                direction = direction + lightDirection * light.DiffuseColor.Length();
            }
            if ( direction.Length() > 0f )
                direction.Normalize();

            CompositeLighting lighting = new CompositeLighting();
            lighting.AmbientColor = ambient;
            lighting.DiffuseColor = diffuse;
            lighting.Direction = direction;
            return lighting;
        }

        #endregion

        #region IManager

        /// <summary>
        /// Removes every light.
        /// </summary>
        public override void Clear()
        {
            _AmbientLights.Clear();
            _DirectionalLights.Clear();
        }

        #endregion
    }
}

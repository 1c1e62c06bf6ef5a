using BraveTo.SunBurn.Framework.Graphics;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Graphics.Textures;
using BraveTo.SunBurn.Framework.Primitives;

// ReSharper disable once CheckNamespace

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    /// <summary>
    /// Represents the basic rendering effect for SunBurn's unlit forward render pipelines focused
    /// on GI lighting and light mapping.
    /// </summary>
    public class DefaultEffect : Effect, IRenderableEffect, ITexture2DEffect, ISpriteEffect
    {
        #region Fields

        /// <summary>
        /// Starts false, so FogStart, FogEnd and FogColor have no visible effect until a fog
        /// technique is picked.
        /// </summary>
        bool fogEnabled;

        Vector3 fogColor;
        float fogEnd;
        float fogStart;

        /// <summary>
        /// Starts true so the first OnApply picks a technique. Any toggle or texture change that
        /// can alter the choice sets it again.
        /// </summary>
        bool parametersDirty = true;
        bool fogDirty;
        /// <summary>
        /// Starts true so the first OnApply builds worldView and WorldViewProjection. That same
        /// pass marks fog and the object-space light direction for recomputation.
        /// </summary>
        bool lightingDirty = true;
        bool materialDirty;
        bool ambientDirty;
        bool lightingDirectionDirty;

        Vector3 ambientLightColor = new Vector3();
        Vector3 directionalLightColor = new Vector3();
        Vector3 directionalLightDirection = new Vector3();
        Vector3 emissiveColor = new Vector3();

        bool directionalLightEnabled = false;

        float alpha = 1.0f;
        float alphaClipReference;
        Vector3 diffuseColor = new Vector3(1, 1, 1);

        Matrix world = SunBurn.Framework.Primitives.Matrix.Identity;
        /// <summary>
        /// Held as the inverse of world, either computed by the World setter or taken as given by
        /// SetWorldAndWorldToObject. OnApply uses it to bring the light direction into object
        /// space.
        /// </summary>
        Matrix inverseWorld;

        Matrix view = SunBurn.Framework.Primitives.Matrix.Identity;

        Matrix projection = SunBurn.Framework.Primitives.Matrix.Identity;

        /// <summary>
        /// Cached world * view from the last OnApply that had lightingDirty set. The fog vector
        /// reads its third column, so it must be current before the fog block runs.
        /// </summary>
        Matrix worldView;

        bool alphaClipEnabled;

        Texture2D texture;
        Texture2D lightmapTexture;
        
        /// <summary>
        /// Parameter handles are looked up once, by name, in the constructor. The names must match
        /// the embedded shader program.
        /// </summary>
        EffectParameter pWorldViewProjection;
        EffectParameter pMaterialColor;
        EffectParameter pAlphaClipReference;
        EffectParameter pFogColor;
        EffectParameter pFogMatrix;
        EffectParameter pAmbientLightColor;
        EffectParameter pDirectionalLightDirection_ObjectSpace;
        EffectParameter pDirectionalLightColor;
        EffectParameter pTexture1Texture;
        EffectParameter pTexture2Texture;

        /// <summary>
        /// One technique for each combination of texture count, alpha clip, lighting and fog. The
        /// untextured group has no alpha clip variants.
        /// </summary>
        EffectTechnique techniqueNoTextureLightingFog;
        EffectTechnique techniqueNoTextureNoLightingFog;
        EffectTechnique techniqueNoTextureLightingNoFog;
        EffectTechnique techniqueNoTextureNoLightingNoFog;

        EffectTechnique techniqueSingleTextureLightingFogAlphaClip;
        EffectTechnique techniqueSingleTextureNoLightingFogAlphaClip;
        EffectTechnique techniqueSingleTextureLightingNoFogAlphaClip;
        EffectTechnique techniqueSingleTextureNoLightingNoFogAlphaClip;
        EffectTechnique techniqueSingleTextureLightingFog;
        EffectTechnique techniqueSingleTextureNoLightingFog;
        EffectTechnique techniqueSingleTextureLightingNoFog;
        EffectTechnique techniqueSingleTextureNoLightingNoFog;
        
        EffectTechnique techniqueDualTextureLightingFogAlphaClip;
        EffectTechnique techniqueDualTextureNoLightingFogAlphaClip;
        EffectTechnique techniqueDualTextureLightingNoFogAlphaClip;
        EffectTechnique techniqueDualTextureNoLightingNoFogAlphaClip;
        EffectTechnique techniqueDualTextureLightingFog;
        EffectTechnique techniqueDualTextureNoLightingFog;
        EffectTechnique techniqueDualTextureLightingNoFog;
        EffectTechnique techniqueDualTextureNoLightingNoFog;
        #endregion

        #region Properties

        /// <summary>
        /// The effect's world matrix that transforms local space to world space.
        /// </summary>
        public Matrix World
        {
            get
            {
                return world;
            }

            set
            {
                world = value;

                // The inverse is computed once per change rather than on every apply.
                SunBurn.Framework.Primitives.Matrix.Invert(ref world, out inverseWorld);

                lightingDirty = true;
            }
        }

        /// <summary>
        /// The effect's view matrix that transforms world space to view space.
        /// </summary>
        public Matrix View
        {
            get
            {
                return view;
            }

            set
            {
                view = value;

                lightingDirty = true;
            }
        }

        /// <summary>
        /// The effect's projection matrix that transforms view space to clip space.
        /// </summary>
        public Matrix Projection
        {
            get
            {
                return projection;
            }

            set
            {
                projection = value;

                lightingDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets whether alpha clipping is enabled for the effect.
        /// </summary>
        public bool AlphaClipEnabled
        {
            get
            {
                return alphaClipEnabled;
            }
            set
            {
                alphaClipEnabled = value;

                // Affects the technique only when a texture is set; with Texture null,
                // SetTechnique ignores alpha clip.
                parametersDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets whether the effect operates with infinite directional lighting.
        /// </summary>
        public bool DirectionalLightEnabled
        {
            get { return directionalLightEnabled; }

            set
            {
                directionalLightEnabled = value;
                parametersDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets whether the effect applies fog.
        /// </summary>
        public bool FogEnabled
        {
            get
            {
                return fogEnabled;
            }
            set
            {
                fogEnabled = value;
                parametersDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the diffuse texture for the effect.
        /// I.E. The true color of an object when lit by standard lights.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                return texture;
            }
            set
            {
                texture = value;
                // Bound to the shader at once. Whether it is sampled depends on the technique
                // SetTechnique picks from the null check on texture.
                pTexture1Texture.SetValue(value);
                parametersDirty = true;
            }
        }

        public Texture2D LightingTexture
        {
            get { return lightmapTexture; }
            set
            {
                // A lightmap selects a DualTexture technique only when Texture is also set. With
                // Texture null, a NoTexture technique is chosen whatever this holds.
                lightmapTexture = value;
                pTexture2Texture.SetValue(value);
                parametersDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the alpha level for the effect.
        /// </summary>
        public float Alpha
        {
            get
            {
                return alpha;
            }

            set
            {
                alpha = value;
                // Alpha and DiffuseColor are packed together into MaterialColor as (r, g, b,
                // alpha) on the next apply.
                materialDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the alpha clip reference for the effect (0 to 1).
        /// </summary>
        public float AlphaClipReference
        {
            get
            {
                return alphaClipReference;
            }
            set
            {
                alphaClipReference = value;
                // Pushed straight to the shader rather than deferred to OnApply. It only matters
                // for the AlphaClip techniques.
                pAlphaClipReference.SetValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the diffuse color of the effect.
        /// </summary>
        public Vector3 DiffuseColor
        {
            get
            {
                return diffuseColor;
            }

            set
            {
                diffuseColor = value;
                materialDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the ambient light color of the effect.
        /// </summary>
        public Vector3 AmbientLightColor
        {
            get
            {
                return ambientLightColor;
            }
            set
            {
                ambientLightColor = value;
                ambientDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the directional color of the effect directional light.
        /// </summary>
        public Vector3 DirectionalLightColor
        {
            get
            {
                return directionalLightColor;
            }
            set
            {
                // Uploaded on set. No dirty flag tracks it, so OnApply never re-sends it.
                pDirectionalLightColor.SetValue(directionalLightColor = value);
            }
        }

        /// <summary>
        /// Gets or sets the directional direction of the effect directional light.
        /// </summary>
        public Vector3 DirectionalLightDirection
        {
            get
            {
                return directionalLightDirection;
            }
            set
            {
                directionalLightDirection = value;
                // Stored in world space. OnApply turns it into object space with the current
                // inverseWorld.
                lightingDirectionDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the emissive color of the effect.
        /// I.E. The color of the object when lit by itself and not affected by external lights.
        /// </summary>
        public Vector3 EmissiveColor
        {
            get
            {
                return emissiveColor;
            }

            set
            {
                emissiveColor = value;
                // Emissive and ambient are summed into the single AmbientLightColor parameter, so
                // changing either re-uploads the sum.
                ambientDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the fog color of the effect.
        /// </summary>
        public Vector3 FogColor
        {
            get
            {
                return fogColor;
            }

            set
            {
                // Uploaded on set, like DirectionalLightColor, outside the dirty-flag scheme.
                pFogColor.SetValue(fogColor = value);
            }
        }

        /// <summary>
        /// Gets or sets the fog start distance of the effect (only used when FogEnabled == true).
        /// </summary>
        public float FogStart
        {
            get
            {
                return fogStart;
            }
            set
            {
                fogStart = value;
                // Start and end feed the fog vector, which also depends on worldView; see OnApply.
                fogDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the fog end distance of the effect (only used when FogEnabled == true).
        /// </summary>
        public float FogEnd
        {
            get
            {
                return fogEnd;
            }
            set
            {
                fogEnd = value;
                fogDirty = true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new DefaultEffect.
        /// </summary>
        public DefaultEffect() : base(Embedded.GetEmbeddedEffectProgram("Shaders/DefaultEffect"))
        {
            // Every parameter and technique name below must exist in the embedded DefaultEffect
            // program.
            pWorldViewProjection = Parameters["WorldViewProjection"];
            pMaterialColor = Parameters["MaterialColor"];
            pAlphaClipReference = Parameters["AlphaClipReference"];
            pFogColor = Parameters["FogColor"];
            pFogMatrix = Parameters["FogMatrix"];
            pAmbientLightColor = Parameters["AmbientLightColor"];
            pDirectionalLightDirection_ObjectSpace = Parameters["DirectionalLightDirection_ObjectSpace"];
            pDirectionalLightColor = Parameters["DirectionalLightColor"];
            pTexture1Texture = Parameters["Texture1Texture"];
            pTexture2Texture = Parameters["Texture2Texture"];

            techniqueNoTextureLightingFog = Techniques["NoTexture_Lighting_Fog"];
            techniqueNoTextureNoLightingFog = Techniques["NoTexture_NoLighting_Fog"];
            techniqueNoTextureLightingNoFog = Techniques["NoTexture_Lighting_NoFog"];
            techniqueNoTextureNoLightingNoFog = Techniques["NoTexture_NoLighting_NoFog"];

            techniqueSingleTextureLightingFogAlphaClip = Techniques["SingleTexture_Lighting_Fog_AlphaClip"];
            techniqueSingleTextureNoLightingFogAlphaClip = Techniques["SingleTexture_NoLighting_Fog_AlphaClip"];
            techniqueSingleTextureLightingNoFogAlphaClip = Techniques["SingleTexture_Lighting_NoFog_AlphaClip"];
            techniqueSingleTextureNoLightingNoFogAlphaClip = Techniques["SingleTexture_NoLighting_NoFog_AlphaClip"];
            techniqueSingleTextureLightingFog = Techniques["SingleTexture_Lighting_Fog"];
            techniqueSingleTextureNoLightingFog = Techniques["SingleTexture_NoLighting_Fog"];
            techniqueSingleTextureLightingNoFog = Techniques["SingleTexture_Lighting_NoFog"];
            techniqueSingleTextureNoLightingNoFog = Techniques["SingleTexture_NoLighting_NoFog"];

            techniqueDualTextureLightingFogAlphaClip = Techniques["DualTexture_Lighting_Fog_AlphaClip"];
            techniqueDualTextureNoLightingFogAlphaClip = Techniques["DualTexture_NoLighting_Fog_AlphaClip"];
            techniqueDualTextureLightingNoFogAlphaClip = Techniques["DualTexture_Lighting_NoFog_AlphaClip"];
            techniqueDualTextureNoLightingNoFogAlphaClip = Techniques["DualTexture_NoLighting_NoFog_AlphaClip"];
            techniqueDualTextureLightingFog = Techniques["DualTexture_Lighting_Fog"];
            techniqueDualTextureNoLightingFog = Techniques["DualTexture_NoLighting_Fog"];
            techniqueDualTextureLightingNoFog = Techniques["DualTexture_Lighting_NoFog"];
            techniqueDualTextureNoLightingNoFog = Techniques["DualTexture_NoLighting_NoFog"];

            // Going through the setters raises materialDirty, ambientDirty and lightingDirty, so
            // the first OnApply uploads all of them.
            DiffuseColor = Vector3.One;
            AmbientLightColor = Vector3.One;
            Alpha = 1.0f;
            World = SunBurn.Framework.Primitives.Matrix.Identity;
            View = SunBurn.Framework.Primitives.Matrix.Identity;
            Projection = SunBurn.Framework.Primitives.Matrix.Identity;

            // Set again here because none of the setters above touches this flag.
            parametersDirty = true;
        }

        /// <summary>
        /// Sets the world matrix and the world-to-object matrix used by the effect.
        /// </summary>
        /// <param name="world">World matrix for this effect.</param>
        /// <param name="worldtoobj">World to object space matrix for this effect.</param>
        public void SetWorldAndWorldToObject(ref Matrix world, ref Matrix worldtoobj)
        {
            // worldtoobj is taken as the inverse of world without any check. This skips the Invert
            // that the World setter performs.
            this.world = world;
            inverseWorld = worldtoobj;

            lightingDirty = true;
        }

        /// <summary>
        /// Sets the world matrix and the world-to-object matrix used by the effect.
        /// </summary>
        /// <param name="world">World matrix for this effect.</param>
        /// <param name="worldtoobj">World to object space matrix for this effect.</param>
        public void SetWorldAndWorldToObject(Matrix world, Matrix worldtoobj)
        {
            this.world = world;
            inverseWorld = worldtoobj;

            lightingDirty = true;
        }

        /// <summary>
        /// Sets the view and projection matrices used by the effect.
        /// </summary>
        /// <param name="view">View matrix for this effect.</param>
        /// <param name="viewtoworld">View to world matrix for this effect.</param>
        /// <param name="projection">Projection matrix for this effect.</param>
        /// <param name="projectiontoview">Projection to view matrix for this effect.</param>
        public void SetViewAndProjection(ref Matrix view, ref Matrix viewtoworld, ref Matrix projection, ref Matrix projectiontoview)
        {
            // Changing either matrix makes the next OnApply rebuild worldView, the fog vector and
            // the object-space light direction.
            this.view = view;
            this.projection = projection;

            lightingDirty = true;
        }

        /// <summary>
        /// Sets the view and projection matrices used by the effect.
        /// </summary>
        /// <param name="view">View matrix for this effect.</param>
        /// <param name="viewtoworld">View to world matrix for this effect.</param>
        /// <param name="projection">Projection matrix for this effect.</param>
        /// <param name="projectiontoview">Projection to view matrix for this effect.</param>
        public void SetViewAndProjection(Matrix view, Matrix viewtoworld, Matrix projection, Matrix projectiontoview)
        {
            this.view = view;
            this.projection = projection;

            lightingDirty = true;
        }

        /// <summary>
        /// Chooses one of twenty techniques from texture, lightmap, alpha clip, fog and lighting.
        /// It runs only from OnApply when parametersDirty is set; subclasses may override the
        /// choice.
        /// </summary>
        protected virtual void SetTechnique()
        {
            if (texture == null)
            {
                if (fogEnabled)
                {
                    if (directionalLightEnabled)
                        SetTechnique(techniqueNoTextureLightingFog);
                    else
                        SetTechnique(techniqueNoTextureNoLightingFog);
                }
                else
                {
                    if (directionalLightEnabled)
                        SetTechnique(techniqueNoTextureLightingNoFog);
                    else
                        SetTechnique(techniqueNoTextureNoLightingNoFog);
                }
            }
            else
            {
                #region single texture

                if (lightmapTexture == null)
                {
                    if (AlphaClipEnabled)
                    {
                        if (fogEnabled)
                        {
                            if (directionalLightEnabled)
                            {
                                SetTechnique(techniqueSingleTextureLightingFogAlphaClip);
                            }
                            else
                            {
                                SetTechnique(techniqueSingleTextureNoLightingFogAlphaClip);
                            }
                        }
                        else
                        {
                            if (directionalLightEnabled)
                            {
                                SetTechnique(techniqueSingleTextureLightingNoFogAlphaClip);
                            }
                            else
                            {
                                SetTechnique(techniqueSingleTextureNoLightingNoFogAlphaClip);
                            }
                        }
                    }
                    else
                    {
                        if (fogEnabled)
                        {
                            if (directionalLightEnabled)
                            {
                                SetTechnique(techniqueSingleTextureLightingFog);
                            }
                            else
                            {
                                SetTechnique(techniqueSingleTextureNoLightingFog);
                            }
                        }
                        else
                        {
                            if (directionalLightEnabled)
                            {
                                SetTechnique(techniqueSingleTextureLightingNoFog);
                            }
                            else
                            {
                                SetTechnique(techniqueSingleTextureNoLightingNoFog);
                            }
                        }
                    }
                }
                #endregion

                #region dual texture
                else
                {
                    if (AlphaClipEnabled)
                    {
                        if (fogEnabled)
                        {
                            if (directionalLightEnabled)
                            {
                                SetTechnique(techniqueDualTextureLightingFogAlphaClip);
                            }
                            else
                            {
                                SetTechnique(techniqueDualTextureNoLightingFogAlphaClip);
                            }
                        }
                        else
                        {
                            if (directionalLightEnabled)
                            {
                                SetTechnique(techniqueDualTextureLightingNoFogAlphaClip);
                            }
                            else
                            {
                                SetTechnique(techniqueDualTextureNoLightingNoFogAlphaClip);
                            }
                        }
                    }
                    else
                    {
                        if (fogEnabled)
                        {
                            if (directionalLightEnabled)
                            {
                                SetTechnique(techniqueDualTextureLightingFog);
                            }
                            else
                            {
                                SetTechnique(techniqueDualTextureNoLightingFog);
                            }
                        }
                        else
                        {
                            if (directionalLightEnabled)
                            {
                                SetTechnique(techniqueDualTextureLightingNoFog);
                            }
                            else
                            {
                                SetTechnique(techniqueDualTextureNoLightingNoFog);
                            }
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Uploads only what changed since the last apply, then lets the base class apply the pass.
        /// </summary>
        public override void OnApply()
        {
            if (parametersDirty)
            {
                SetTechnique();

                parametersDirty = false;
            }

            // Must run before the light direction and fog blocks, because it refreshes worldView
            // and marks both of them dirty.
            if (lightingDirty)
            {
                SunBurn.Framework.Primitives.Matrix.Multiply(ref world, ref view, out worldView);
                
                // Row-vector order: world, then view, then projection.
                pWorldViewProjection.SetValue(worldView * projection);
                
                lightingDirty = false;

                // fog and object space light direction depend on the transforms
                fogDirty = true;
                lightingDirectionDirty = true;
            }

            if (materialDirty)
            {
                // set the material color
                pMaterialColor.SetValue(new Vector4(diffuseColor,alpha));

                materialDirty = false;
            }

            if (ambientDirty)
            {
                // The shader receives the sum. For example, ambient (0.2, 0.2, 0.2) plus emissive
                // (0.1, 0, 0) gives (0.3, 0.2, 0.2).
                pAmbientLightColor.SetValue(ambientLightColor+emissiveColor);

                ambientDirty = false;
            }

            if (lightingDirectionDirty)
            {
                // TransformNormal ignores translation, so only the rotation and scale of
                // inverseWorld act on the direction.
                pDirectionalLightDirection_ObjectSpace.SetValue(Vector3.TransformNormal(directionalLightDirection, inverseWorld));

                lightingDirectionDirty = false;
            }

            if (fogDirty)
            {
                // Equal start and end would divide by zero. (0, 0, 0, 1) instead yields a fog
                // factor of 1 for every position with w = 1.
                if (fogStart == fogEnd)
                {
                    pFogMatrix.SetValue(new Vector4(0f, 0f, 0f, 1f));
                }
                else
                {
                    // The vector dotted with the object-space position gives (zView + fogStart) /
                    // (fogStart - fogEnd). With start 10 and end 50 the multiplier is -1/40, so
                    // zView = -10 gives 0 and zView = -50 gives 1.
                    float multiplier = 1.0f / (fogStart - fogEnd);

                    Vector4 fogperspective = new Vector4();
                    // The third column of worldView maps an object-space position to its
                    // view-space z.
                    fogperspective.X = worldView.M13 * multiplier;
                    fogperspective.Y = worldView.M23 * multiplier;
                    fogperspective.Z = worldView.M33 * multiplier;
                    fogperspective.W = (worldView.M43 + fogStart) * multiplier;

                    pFogMatrix.SetValue(fogperspective);
                }

                fogDirty = false;
            }

            // Called last, so the pass applies with the technique and parameters chosen above.
            base.OnApply();
        }

        #endregion


    }
}

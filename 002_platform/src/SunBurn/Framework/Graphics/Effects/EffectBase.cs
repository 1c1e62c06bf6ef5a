using BraveTo.SunBurn.Framework.Primitives;

namespace BraveTo.SunBurn.Framework.Graphics.Effects {
    #region EffectParameterClass

    /// <summary>
    /// Defines the types of parameters that can be stored in an effect.
    /// </summary>
    public enum EffectParameterClass {
        /// <summary>
        /// The parameter is a scalar variable.
        /// </summary>
        Scalar = 0,

        /// <summary>
        /// The parameter is a vector.
        /// </summary>
        Vector = 1,

        /// <summary>
        /// The parameter is a matrix.
        /// </summary>
        Matrix = 2,

        /// <summary>
        /// The parameter is an object, such as a string or resource.
        /// </summary>
        Object = 3
    }

    #endregion EffectParameterClass

    /// <summary>
    /// Specifies how compiled effects are applied during the course of game.
    /// </summary>
    public enum EffectApplyMode {
        /// <summary>
        /// Indicates that effects are applied in a mode optimzed for performance.
        /// </summary>
        Performance,
        /// <summary>
        /// Indicates that effects are applied in a mode optimized for compatibility.
        /// </summary>
        Compatibility
    }

    #region IRenderableEffect

    /// <summary>
    /// Specifies the required support for an effect that can be rendered from a
    /// mesh object. 
    /// </summary>
    public interface IRenderableEffect {
        /// <summary>
        /// Gets or sets the current world transformation.
        /// </summary>
        Matrix World { get; set; }
        /// <summary>
        /// Gets or sets the current view transformation.
        /// </summary>
        Matrix View { get; set; }
        /// <summary>
        /// Gets or sets the current projection transformation.
        /// </summary>
        Matrix Projection { get; set; }

        /// <summary>
        /// Sets the world and world-to-object matrices in an effect.
        /// </summary>
        /// <param name="world">Object world transformation.</param>
        /// <param name="worldtoobj">Inverse transpose of the world transformation.</param>
        void SetWorldAndWorldToObject(ref Matrix world, ref Matrix worldtoobj);

        /// <summary>
        /// Sets the world and world-to-object matrices in an effect.
        /// </summary>
        /// <param name="world">Object world transformation.</param>
        /// <param name="worldtoobj">Inverse transpose of the world transformation.</param>
        void SetWorldAndWorldToObject(Matrix world, Matrix worldtoobj);

        /// <summary>
        /// Sets the view and projection matrices and parameters in an effect.
        /// </summary>
        /// <param name="view">View transformation.</param>
        /// <param name="viewtoworld">Inverse transpose of the view transformation.</param>
        /// <param name="projection">Projection transformation.</param>
        /// <param name="projectiontoview">Inverse transpose of the projection transformation.</param>
        void SetViewAndProjection(ref Matrix view, ref Matrix viewtoworld, ref Matrix projection, ref Matrix projectiontoview);

        /// <summary>
        /// Sets the view and projection matrices and parameters in an effect.
        /// </summary>
        /// <param name="view">View transformation.</param>
        /// <param name="viewtoworld">Inverse transpose of the view transformation.</param>
        /// <param name="projection">Projection transformation.</param>
        /// <param name="projectiontoview">Inverse transpose of the projection transformation.</param>
        void SetViewAndProjection(Matrix view, Matrix viewtoworld, Matrix projection, Matrix projectiontoview);
    }

    #endregion IRenderableEffect
}

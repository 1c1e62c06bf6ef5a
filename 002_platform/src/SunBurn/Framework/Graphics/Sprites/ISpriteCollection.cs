using System;

namespace BraveTo.SunBurn.Framework.Graphics.Sprites {
    #region SpriteSortMode

    /// <summary>
    /// Specifies the modes in which a collection of sprites can be sorted or not sorted.
    /// </summary>
    public enum SpriteSortMode {
        /// <summary>
        /// The sprites are not sorted. Rather, they are grouped based on their effect.
        /// </summary>
        None,
        /// <summary>
        /// The sprites are sorted by effect only.
        /// </summary>
        Effect,
        /// <summary>
        /// The sprites are sorted by depth value and then effect.
        /// </summary>
        DepthAndEffect,
        /// <summary>
        /// The sprites are not sorted; they are drawn in the order they were added.
        /// </summary>
        Deferred
    }

    #endregion SpriteSortMode

    #region ISpriteCollection

    /// <summary>
    /// Specifies the requirements of a collection of sprites.
    /// </summary>
    public interface ISpriteCollection {
        /// <summary>
        /// Gets the sprite at the given valid index in the collection.
        /// </summary>
        /// <param name="index">Index of the sprite.</param>
        /// <returns>The sprite at the index.</returns>
        Sprite this[int index] { get; }
        /// <summary>
        /// Gets the amount of sprites in the collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Sorts the collection based on the given sprite sort mode.
        /// </summary>
        /// <param name="mode">Sprite sort mode to use during sorting.</param>
        void Sort(SpriteSortMode mode);
    }

    #endregion ISpriteCollection
}

using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Misc;

namespace BraveTo.SunBurn.Framework.Graphics.Sprites
{
    /// <summary>
    /// Collection of sprites.
    /// </summary>
    public class SpriteCollection : ISpriteCollection
    {
        /// <summary>
        /// Capacity starts at 16 and doubles each time Add finds the array full, so it runs 16, 32,
        /// 64 and so on.
        /// </summary>
        private Sprite[] _Sprites = new Sprite[16];
        private int _Count;

        /// <summary>
        /// Gets the count of the sprites in the collection.
        /// </summary>
        public int Count
        {
            get { return _Count; }
        }

        /// <summary>
        /// Gets the sprite at the specified index.
        /// </summary>
        public Sprite this[int index]
        {
            get
            {
                if (index >= _Count)
                    throw new Exception("Index out of range.");
                return _Sprites[index];
            }
        }

        /// <summary>
        /// Clears all sprites from this collection.
        /// </summary>
        public virtual void Clear()
        {
            _Count = 0;
            // The whole array is cleared, not just the first _Count slots, because Remove can
            // leave references in slots past _Count.
            Array.Clear(_Sprites, 0, _Sprites.Length); //allow gc
        }

        /// <summary>
        /// Sorts the sprites according to the specified mode.
        /// </summary>
        public void Sort(SpriteSortMode mode)
        {
            if (mode == SpriteSortMode.Deferred)
                return;
            _DepthComparer.Mode = mode;
            // The comparer is static and shared, so Mode must be set right before each sort.
            // Array.Sort is not stable, so sprites with equal keys may change order.
            Array.Sort(_Sprites, 0, _Count, _DepthComparer);
        }

        /// <summary>
        /// Adds a sprite to this collection.
        /// </summary>
        public void Add(Sprite sprite)
        {
            if (_Count >= _Sprites.Length)
            {
                Sprite[] old = _Sprites;
                _Sprites = new Sprite[_Sprites.Length*2];
                Array.Copy(old, _Sprites, old.Length);
            }
            _Sprites[_Count] = sprite;
            ++_Count;
        }

        /// <summary>
        /// Removes a sprite from this collection.
        /// </summary>
        public void Remove(Sprite sprite)
        {
            for (int i = 0; i < _Count; i++)
            {
                if (_Sprites[i] == sprite)
                {
                    _Count--;
                    // The last sprite fills the hole, so order is not kept. i-- rechecks the moved
                    // sprite so every copy of the argument is removed.
                    _Sprites[i] = _Sprites[_Count];
                    i--;
                }
            }
        }

        /// <summary>
        /// Added to avoid allocation during Sprite sorting.
        /// </summary>
        public class SpriteDepthComparer : IComparer<Sprite>
        {
            public SpriteSortMode Mode = SpriteSortMode.DepthAndEffect;

            public int Compare(Sprite x, Sprite y)
            {
                if (Mode == SpriteSortMode.Deferred)
                    return 0;

                // Higher LayerDepth sorts first. Effect hash breaks ties here, and is the only key
                // in the other non-deferred modes.
                if (Mode == SpriteSortMode.DepthAndEffect)
                {
                    float diff = x.LayerDepth - y.LayerDepth;
                    if (diff > 0)
                        return -1;
                    if (diff < 0)
                        return 1;
                }
                int diff2 = x.EffectHashCode - y.EffectHashCode;
                if (diff2 > 0)
                    return 1;
                if (diff2 < 0)
                    return -1;
                return 0;
            }
        }

        /// <summary>
        /// Preallocated comparer.
        /// </summary>
        private static SpriteDepthComparer _DepthComparer = new SpriteDepthComparer();
    }
}

using BraveTo.SunBurn.Framework.Misc;

namespace BraveTo.SunBurn.Framework.Graphics.Sprites
{
    /// <summary>
    /// Represents a collection of sprites that uses object pooling to always be garbage-collector friendly.
    /// </summary>
    public class SpritePooledCollection : SpriteCollection
    {
        private readonly PooledObjectFactory<Sprite> _Factory = new PooledObjectFactory<Sprite>();

        /// <summary>
        /// Gets a new sprite from the pool and adds it to this collection.
        /// </summary>
        public Sprite AddNew()
        {
            // The factory does not reset popped objects, so a reused sprite may still hold state
            // from earlier use.
            Sprite newSprite = _Factory.New();
            Add(newSprite);
            return newSprite;
        }

        /// <summary>
        /// Clears all sprites from this collection, marking their memory as free.
        /// </summary>
        public override void Clear()
        {
            // Sprites leave the collection before they return to the pool, so none stays listed
            // while it is available for reuse.
            base.Clear();
            _Factory.FreeAll();
        }
    }
}

using BraveTo.SunBurn.Framework.Primitives;

namespace GameLibrary
{
    /// <summary>
    /// An item a player owns, held at one of the avatar's bones.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// The bone items are held at unless told otherwise (a hand of the avatar skeleton).
        /// </summary>
        public const int HandBone = 31;

        /// <summary>
        /// The item's name, also its key in the save data.
        /// </summary>
        public string name;

        /// <summary>
        /// Index of the avatar bone the item is attached to.
        /// </summary>
        public int bone = HandBone;

        /// <summary>
        /// The item's size in metres along x, y and z.
        /// </summary>
        public Vector3 size = new Vector3( 0.05f, 0.05f, 0.8f );

        /// <summary>
        /// Placement of the item relative to its bone.
        /// </summary>
        public Matrix offset = Matrix.Identity;

        public Item( string name )
        {
            this.name = name;
        }
    }
}

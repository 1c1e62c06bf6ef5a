using System.Collections.Generic;

namespace GameLibrary
{
    /// <summary>
    /// The items a player owns and the one held.
    /// </summary>
    public class ItemManager
    {
        /// <summary>
        /// Every item the player owns.
        /// </summary>
        public List<Item> items = new List<Item>();

        /// <summary>
        /// The item in the player's hand, drawn at its bone; null when empty-handed.
        /// </summary>
        public Item heldItem;

        /// <summary>
        /// Gives the player an item.
        /// </summary>
        public void AddItem( Item item )
        {
            items.Add( item );
        }

        /// <summary>
        /// Readies the items for a dungeon: the first item owned is held.
        /// </summary>
        public void Init()
        {
            heldItem = items.Count > 0 ? items[0] : null;
        }
    }
}

using System.Collections.Generic;

namespace GameLibrary
{
    /// <summary>
    /// What is saved of the player (XmlSerializer): the names of its items and skills.
    /// </summary>
    public class PlayerSaveData
    {
        /// <summary>
        /// Names of the items owned, in order.
        /// </summary>
        public List<string> items = new List<string>();

        /// <summary>
        /// Names of the skills learnt, in order.
        /// </summary>
        public List<string> skills = new List<string>();

        /// <summary>
        /// Copies the player's items into the save data.
        /// </summary>
        public void SetItemData()
        {
            items.Clear();
            foreach( Item item in BaseGameProgram.Instance.player.itemManager.items )
            {
                items.Add( item.name );
            }
        }

        /// <summary>
        /// Copies the player's skills into the save data.
        /// </summary>
        public void SetSkillData()
        {
            skills.Clear();
            skills.AddRange( BaseGameProgram.Instance.player.skills );
        }

        /// <summary>
        /// Gives the player the saved items, replacing those it had.
        /// </summary>
        public void SetItemSlots()
        {
            ItemManager itemManager = BaseGameProgram.Instance.player.itemManager;
            itemManager.items.Clear();
            itemManager.heldItem = null;
            foreach( string name in items )
            {
                itemManager.AddItem( new Item( name ) );
            }
        }

        /// <summary>
        /// Gives the player the saved skills, replacing those it had.
        /// </summary>
        public void SetSkillsFromSaveData()
        {
            List<string> playerSkills = BaseGameProgram.Instance.player.skills;
            playerSkills.Clear();
            playerSkills.AddRange( skills );
        }
    }
}

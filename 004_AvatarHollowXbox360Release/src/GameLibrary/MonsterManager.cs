using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Primitives;

namespace GameLibrary
{
    /// <summary>
    /// The monsters of the dungeon, in packs: one pack per room but the first.
    /// </summary>
    public class MonsterManager
    {
        /// <summary>
        /// Each pack's monster positions.
        /// </summary>
        public List<List<Vector3>> packs = new List<List<Vector3>>();

        /// <summary>
        /// Places a pack of one to three monsters around the centre of every room of the current dungeon
        /// except the player's starting room.
        /// </summary>
        public void GeneratePacks()
        {
            Random random = new Random();
            List<Vector3> rooms = BaseGameProgram.Instance.mainGameScreen.dungeon1.rooms;
            packs.Clear();
            for( int room = 1; room < rooms.Count; room++ )
            {
                List<Vector3> pack = new List<Vector3>();
                int size = random.Next( 1, 4 );
                for( int i = 0; i < size; i++ )
                {
                    pack.Add( rooms[room] + new Vector3( i * 1.5f - 1.5f, 0, 2f ) );
                }
                packs.Add( pack );
            }
        }
    }
}

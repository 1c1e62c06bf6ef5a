using System;
using System.Collections.Generic;
using BraveTo.SunBurn.Framework.Primitives;

namespace GameLibrary
{
    /// <summary>
    /// A dungeon: rooms on a grid, each next to the one before, the first at the origin.
    /// </summary>
    public class Dungeon
    {
        /// <summary>
        /// Number of rooms generated.
        /// </summary>
        public const int RoomCount = 8;

        /// <summary>
        /// Distance between neighbouring rooms' centres, in metres.
        /// </summary>
        public const float RoomSpacing = 10f;

        /// <summary>
        /// Centres of the rooms, in the order they are reached; the first is where the player starts.
        /// </summary>
        public List<Vector3> rooms = new List<Vector3>();

        /// <summary>
        /// Generates a new dungeon.
        /// </summary>
        public Dungeon()
        {
            Random random = new Random();
            int x = 0;
            int z = 0;
            rooms.Add( Vector3.Zero );
            while( rooms.Count < RoomCount )
            {
                switch( random.Next( 4 ) )
                {
                    case 0: x++; break;
                    case 1: x--; break;
                    case 2: z++; break;
                    default: z--; break;
                }

                Vector3 room = new Vector3( x * RoomSpacing, 0, z * RoomSpacing );
                if( !rooms.Contains( room ) )
                {
                    rooms.Add( room );
                }
            }
        }

        /// <summary>
        /// Where the player starts.
        /// </summary>
        public Vector3 StartPosition
        {
            get { return rooms[0]; }
        }
    }
}

/*
 * Models one dungeon grid cell as two 4-bit masks, one bit per direction index 0 to 3: Walls marks
 * closed sides and Doors marks sides with a door. Setting a door also sets that side's wall bit,
 * so a door is a wall with an opening; clearing a door leaves the wall in place. The shape queries
 * read both masks together.
 */
using UnityEngine;

namespace DungeonGenerator
{
    public class Cell
    {
        // common variables
        public bool Visited;
        public int  Walls;
        public int  Doors;

        // construct a fully enclosed cell
        public Cell()
        {
            Visited = false;
            // 15 sets bits 0 to 3, so all four sides start walled.
            Walls = 15;
            Doors = 0;
        }

        public bool HasAnyDoor
        {
            get
            {
                return ( Doors != 0 );
            }
        }

        public bool HasAnyWall
        {
            get
            {
                return ( Walls != 0 );
            }
        }

        public bool HasDoor( Direction dir )
        {
            int bit = ( 1 << (int) dir );
            return bit == ( Doors & bit );
        }

        public bool HasWall( Direction dir )
        {
            int bit = ( 1 << (int) dir );
            return bit == ( Walls & bit );
        }

        public void SetDoor( Direction dir )
        {
            SetWall( dir );
            Doors |= ( 1 << (int) dir );
        }

        public void ClearDoor( Direction dir )
        {
            Doors &= ~( 1 << (int) dir );
        }

        public void SetWall( Direction dir )
        {
            Walls |= ( 1 << (int)dir );
        }

        public void ClearWall( Direction dir )
        {
            Walls &= ~( 1 << (int)dir );
        }

        public bool IsSolid
        {
            get {
                return ( Doors == 0 && Walls == 15 );
            }
        }
        public bool IsEmpty
        {
            get {
                return ( Doors == 0 && Walls == 0 );
            }
        }

        public bool IsCorridor
        {
            get {
                return ( Walls != 15 );
            }
        }

        public bool IsDeadEnd
        {
            get {
                return ( GetDeadEnd() != -1 && Doors == 0 );
            }
        }

        /// <summary>
        /// Returns the index of the single open side when exactly three walls remain, else -1; for
        /// d = 2 the mask is ~4 &amp; 15 = 11, which means walls on 0, 1 and 3.
        /// </summary>
        public int GetDeadEnd()
        {
            for ( int d=0; d<4; d++ ) {
                int amask = (1 << d);
                if ( Walls == ( ~amask & 15 ) ) {
                    return d;
                }
            }

            return -1;
        }
    }
}

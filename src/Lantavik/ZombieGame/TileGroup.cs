/*
 * Holds one ordered line of board tiles and can produce a copy of it in the opposite order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantavik.ZombieGame
{
    [System.Serializable]
    public class TileGroup
    {
        public List<TileItem> tiles = new List<TileItem>();

        public void Add(TileItem tile)
        {
            tiles.Add(tile);
        }

        public TileGroup Reversed()
        {
            TileGroup reversedTileGroup = new TileGroup
            {
                tiles = new List<TileItem>(tiles)
            };
            
            // Only the copied list is reversed; the original keeps its order, and both groups
            // share the same tiles.
            reversedTileGroup.tiles.Reverse();
            
            return reversedTileGroup;
        }
    }
}

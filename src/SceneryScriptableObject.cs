/*
 * Holds a scenery's tile sprites and picks one at random for each tile.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Scenery", menuName = "ScriptableObject/Scenery", order = 1)]
public class SceneryScriptableObject : ScriptableObject
{

    [Header("Tiles")]
    public Sprite[] tilePieceItemSprites;
    public Sprite tileGhostSprite;

    public Sprite GetRandomTileSprite()
    {
        // The integer Random.Range excludes its upper bound, so every index is valid; an empty
        // array throws here.
        return tilePieceItemSprites[Random.Range(0, tilePieceItemSprites.Length)];
    }

}

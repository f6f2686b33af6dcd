/*
 * Configuration asset for one tile piece: its value, time multiplier, effect colours, score and
 * coin thresholds, and its two animation frame sequences.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "TilePieceItem", menuName = "ScriptableObject/TilePieceItem", order = 1)]
public class TilePieceItemScriptableObject : ScriptableObject
{
    public int value = 2;
    public float timeMultiplier = 1f;
    public bool isUpgradeable = true;
    public Color smokeParticlesPrimaryColor = Color.green;
    public Color smokeParticlesSecondaryColor = Color.black;
    public Color pointsFaceColor = Color.white;

    public int spawnRequiredScore;
    public bool availableInBoot;
    public int upgradeRequiredCoins;

    public bool allowFX = true;
    public Sprite[] sprites;
    public Sprite[] spritesEndMove;

    [ContextMenu("Sort Frames by Name")]
    void DoSortFrames()
    {
        // Sorting uses string.CompareTo, so "frame_10" comes before "frame_2"; frame numbers need
        // zero padding to sort in playback order.
        Array.Sort(sprites, delegate (Sprite a, Sprite b) {
            return a.name.CompareTo(b.name);
        });
        Array.Sort(spritesEndMove, delegate (Sprite a, Sprite b) {
            return a.name.CompareTo(b.name);
        });
    }
}

/*
 * Holds inspector-set configuration: the debug flag, ad settings, scoreboard names, store links
 * and stat keys. It also holds the catalogues of tile pieces and sceneries, with lookups over the
 * tile piece array. GameManager finds this component on its own object during Awake and passes
 * itself to Initialize. The next-piece and by-score lookups walk the array from the start, so
 * their results depend on its order.
 */
using System;
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace Lantavik.ZombieGame
{
    /// <summary>
    /// RequireComponent makes Unity add a GameManager alongside this component; the GameManager
    /// then looks this one up with GetComponent.
    /// </summary>
    [RequireComponent(typeof(GameManager))]
    public class GameConfig : MonoBehaviour {

        [Header("Debug....")]
        public bool debugMode;

        public TilePieceItemScriptableObject[] tilePieceItems;
        public SceneryScriptableObject[] sceneryItems;

        [HideInInspector]
        public GameManager gameManager;

        [Header("Settings ...")]
        public bool adsEnabled = true;
        /// <summary>
        /// FBAds.ShowInterstitialAd reads this as the period for its "show_ads" action check.
        /// </summary>
        public int adPeriod = 180;

        public string normalScoreboard = "modenormal";
        public string survivalScoreboard = "modesurvival";

        public string gameUrlPlayStore = "https://play.google.com/store/apps/details?id=com.lantavik.unoheroes";
        public string gameUrlAppStore = "https://itunes.apple.com/us/app/uno-heroes/id1435036238?mt=8";

        [Header("Lechuck stats ...")]


        [HideInInspector]
        public string lechuckStatGameStart = "start-game";
        [HideInInspector]
        public string lechuckStatPlayStart = "total-start-play";
        [HideInInspector]
        public string lechuckStatPlayStartNormal = "start-play-normal";
        [HideInInspector]
        public string lechuckStatPlayStartSurvival = "start-play-survival";
        [HideInInspector]
        public string lechuckStatPlaysTotal = "total-plays";
        [HideInInspector]
        public string lechuckStatPlaysNormal = "plays-normal";
        [HideInInspector]
        public string lechuckStatPlaysSurvival = "plays-survival";
        [HideInInspector]
        public string lechuckStatTotalEarnedCoins = "total-earned-coins";
        [HideInInspector]
        public string lechuckStatBestUnlockedAvatar = "best-unlocked-avatar";
        [HideInInspector]
        public string lechuckStatBestScoreNormal = "best-score-normal";
        [HideInInspector]
        public string lechuckStatBestScoreSurvival = "best-score-survival";


        public void Initialize(GameManager gameManager)
        {
            this.gameManager = gameManager;
        }

        public SceneryScriptableObject GetRandomScenery()
        {
            // Random.Range with int arguments excludes the upper bound, so every index it returns
            // is valid; an empty array throws.
            return sceneryItems[UnityEngine.Random.Range(0, sceneryItems.Length)];
        }

        public TilePieceItemScriptableObject GetRandomTilePieceItem()
        {
            return tilePieceItems[UnityEngine.Random.Range(0, tilePieceItems.Length)];
        }

        public TilePieceItemScriptableObject GetTilePieceItemForValue(int value)
        {
            foreach(TilePieceItemScriptableObject tilePiece in tilePieceItems)
            {
                // Returns the first piece with that value in array order, or null when none
                // matches.
                if (tilePiece.value == value) { return tilePiece; }
            }
            return null;
        }

        public TilePieceItemScriptableObject GetNextTilePieceItemForValue(int value)
        {
            bool found = false;
            foreach (TilePieceItemScriptableObject tilePiece in tilePieceItems)
            {
                // The flag is checked before the match, so the piece returned is the one after the
                // first match. With values 2, 4, 8, value 4 gives the 8 piece, while 8 or an
                // unknown value gives null.
                if (found) { return tilePiece; }
                if (tilePiece.value == value)
                {
                    found = true;
                }
            }
            return null;
        }

        public TilePieceItemScriptableObject[] GetBootPieces()
        {
            List<TilePieceItemScriptableObject> result = new List<TilePieceItemScriptableObject>();
            foreach (TilePieceItemScriptableObject tilePiece in tilePieceItems)
            {
                if (tilePiece.availableInBoot)
                {
                    result.Add(tilePiece);
                }
            }
            // Keeps array order and returns an empty array when no piece is flagged.
            return result.ToArray();
        }

        public TilePieceItemScriptableObject GetTilePieceItemForScore(int score)
        {
            TilePieceItemScriptableObject result = null;
            foreach (TilePieceItemScriptableObject tilePiece in tilePieceItems)
            {
                // Stops at the first piece that needs more score and returns the last one reached,
                // which assumes ascending spawnRequiredScore. With requirements 0, 100, 500 and
                // score 250, the 100 piece is returned; a score below the first requirement gives
                // null.
                if (tilePiece.spawnRequiredScore > score)
                {
                    break;
                }
                result = tilePiece;
            }
            return result;
        }
    }
}

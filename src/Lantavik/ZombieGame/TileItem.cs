/*
 * Represents one board cell. It links to its four neighbours, holds the piece sitting on it and a
 * list of pieces on their way to it, and creates new pieces from the manager's prefab.
 * InitializeGame has to run first, because nearly every other method reaches game state through
 * the stored TileManager. Placement passes through TileManager to the gameplay strategy, which
 * decides whether a piece may settle here. Entry runs in two steps, with StartGame hiding the tile
 * and StartGameReady scaling it back, and input arrives as clicks or as counted touch frames.
 */
using System.Collections.Generic;
using DG.Tweening;
using Lantavik.ZombieGame;
using RSG;
using UnityEngine;

namespace Lantavik.ZombieGame
{
    public class TileItem : MonoBehaviour
    {
        private TileManager tileManager;

        [Header("References ----------")]
        public SpriteRenderer tileBG;
        public GameObject currentPieceGameObject;

        [Header("Neighbours  ----------")]
        public TileItem neighbourTop;
        public TileItem neighbourBottom;
        public TileItem neighbourLeft;
        public TileItem neighbourRight;

        [Header("DoNotSet----------")]
        public TilePieceItem currentPieceItem;
        /// <summary>
        /// Pieces headed for this tile; while this list is not empty, TileManager.GetFreeTiles does
        /// not offer the tile for spawning.
        /// </summary>
        public List<TilePieceItem> futurePieceItem;

        /// <summary>
        /// Stays -1 until InitializeGame assigns the tile's position in TileManager.tiles.
        /// </summary>
        public int idx = -1;

        private Vector3 originalLocalScale;

        /// <summary>
        /// Touch frames left before a held touch acts as a click.
        /// </summary>
        private int touchCountdown;
        
        public void SetNeighbours(TileItem top, TileItem bottom, TileItem left, TileItem right)
        {
            neighbourTop = top;
            neighbourBottom = bottom;
            neighbourLeft = left;
            neighbourRight = right;
        }

        /// <summary>
        /// Returns null with a warning when no definition is given, when the game has not reached
        /// its started state, or when the tile already holds a piece. The tile's currentPieceItem
        /// is not assigned here; the new piece only receives this tile through Initialize.
        /// </summary>
        public TilePieceItem SpawnTilePieceItem(
                TilePieceItemScriptableObject tilePieceItemScriptableObject,
                bool isUpgrade = false
            )
        {
            if (tilePieceItemScriptableObject != null)
            {
                if (tileManager.gamePlayStrategy.gamePlayManager.gameStartedGO)
                {
                    if (currentPieceItem != null)
                    {
                        tileManager.gameManager.DebugWarn(
                                $"Tile {gameObject.name} already has a TilePieceItem"
                            );
                        return null;
                    }

                    TilePieceItem instantiatedTilePiece =
                            Instantiate(tileManager.tilePieceItemPrefab);

                    if (tileManager.debugTilePieceItems)
                    {
                        tileManager.gameManager.DebugLog(
                                $"TileItem: Created PieceItem {tilePieceItemScriptableObject.name} on {gameObject.name}@{idx}"
                            );
                    }

                    instantiatedTilePiece.Initialize(tileManager, this, tilePieceItemScriptableObject, isUpgrade);

                    return instantiatedTilePiece;
                }

                tileManager.gameManager.DebugWarn(
                        $"Game is not started, cannot spawn a TilePieceItem at tile {gameObject.name}"
                    );

                return null;
            }
            
            tileManager.gameManager.DebugWarn(
                    "No tilePieceItemScriptableObject provided"
                );

            return null;
        }
        public void SetPieceItem(TilePieceItem tilePieceItem)
        {
            if (tileManager.debugTilePieceItems)
            {
                tileManager.gameManager.DebugLog(
                        $"TileItem: Set PieceItem {tilePieceItem.settings.name} on {gameObject.name}@{idx}"
                    );
            }

            // The reservation is dropped before the strategy is asked, so the tile stops being
            // reserved even if the piece is refused.
            UnsetFuturePieceItem(tilePieceItem);
            
            if (tileManager.OnTileSetPieceItem(this, tilePieceItem))
            {
                // Only an accepted piece is parented under the tile and snapped to its position
                // with unit scale and no rotation.
                currentPieceItem = tilePieceItem;
                currentPieceItem.transform.SetParent(currentPieceGameObject.transform);
                currentPieceItem.gameObject.transform.position = this.transform.position;
                currentPieceItem.gameObject.transform.localScale = Vector3.one;
                currentPieceItem.gameObject.transform.rotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Drops the reference without destroying the piece; DestroyTilePieceItem is the path that
        /// also destroys it.
        /// </summary>
        public void UnsetPieceItem()
        {
            if (currentPieceItem != null)
            {
                currentPieceItem = null;
            }
        }

        public void SetFuturePieceItem(TilePieceItem tilePieceItem)
        {
            futurePieceItem.Add(tilePieceItem);
        }

        public void UnsetFuturePieceItem(TilePieceItem tilePieceItem)
        {
            if (futurePieceItem.Contains(tilePieceItem))
            {
                futurePieceItem.Remove(tilePieceItem);
            }

            ClearNullFuturePieceItems();
        }
        
        public void ClearNullFuturePieceItems()
        {
            for (int i = 0; i < futurePieceItem.Count; i++)
            {
                TilePieceItem tilePieceItem = futurePieceItem[i];
                
                if (tilePieceItem == null)
                {
                    futurePieceItem.Remove(tilePieceItem);
                    break;
                }
            }
        }

        public void DestroyTilePieceItem()
        {
            if (currentPieceItem != null)
            {
                if (tileManager.debugTilePieceItems)
                {
                    tileManager.gameManager.DebugLog(
                            $"TileItem: Destroy PieceItem {currentPieceItem.settings.name} on {gameObject.name}@{idx}"
                        );
                }

                currentPieceItem.DestroyPieceItem();
                currentPieceItem = null;
            }
            else
            {
                tileManager.gameManager.DebugWarn(
                        $"Tile {gameObject.name} doesn't have a TilePieceItem"
                    );
            }
        }
        
        /// <summary>
        /// Returns the neighbour in the move's direction, which is null wherever that link is
        /// unset, as on the first or last tile of a row or column.
        /// </summary>
        public TileItem GetNeighbourForMovement(Movement movement) {
            
            if (movement.type == Movement.Type.Top)
            {
                return neighbourTop;
            }
            else if (movement.type == Movement.Type.Bottom)
            {
                return neighbourBottom;
            }
            else if (movement.type == Movement.Type.Left)
            {
                return neighbourLeft;
            }
            else if (movement.type == Movement.Type.Right)
            {
                return neighbourRight;
            }            

            return null;
        }

        public void InitializeGame(TileManager tileManager, int idx)
        {
            // The manager is stored before any leftover piece is destroyed, because
            // DestroyTilePieceItem reads debug flags and logs through it.
            this.tileManager = tileManager;
            this.idx = idx;

            if (currentPieceItem != null)
            {
                DestroyTilePieceItem();
            }

            // A new list replaces the old one, so reservations from a previous round are
            // discarded.
            futurePieceItem = new List<TilePieceItem>();

            if (tileBG != null)
            {
                tileBG.sprite = tileManager.gamePlayStrategy
                    .gamePlayManager
                    .currentScenery
                    .tileGhostSprite;
            }
        }
        
        public void InitializeGamePost()
        {
        }

        public void StartGame()
        {
            // Must run before StartGameReady. The saved scale is the tween target, and if it was
            // never saved, the default zero vector would leave the tile invisible.
            originalLocalScale = transform.localScale;
            transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// The promise resolves when the scale tween starts, after its 0.02 s delay, rather than
        /// when it ends, so a chain of tiles starts each one shortly after the previous one. On
        /// start the tile also slides up into place from half a unit lower over 0.7 s.
        /// </summary>
        public IPromise StartGameReady()
        {
            return new Promise(
                    (resolve, reject) =>
                    {
                        transform.DOScale(originalLocalScale, .5f)
                            .SetEase(Ease.OutExpo)
                            .SetDelay(.02f)
                            .OnStart(() =>
                            {
                                resolve();

                                this.transform
                                    .DOLocalMoveY(this.transform.localPosition.y - .5f, .7f)
                                    .SetEase(Ease.OutExpo)
                                    .From();
                            });
                    }
                );
        }

        public void StartGameGO()
        {

        }

        public void EndGame()
        {
            
        }
        
        public void EndGamePost()
        {
        }

        public void OnClick()
        {
            // Clicks on an empty tile, or before the game has reached its started state, are
            // ignored.
            if (currentPieceItem != null && tileManager.gamePlayStrategy.gamePlayManager.gameStartedGO)
            {
                tileManager.gamePlayStrategy.OnClickOnPieceItem(this, currentPieceItem);
            }
        }

        /// <summary>
        /// Called on every frame a touch hits this tile. Outside upgrade mode the counter is
        /// reloaded to 15, so a held touch clicks on its 15th frame and then again every 15 frames.
        /// </summary>
        public void OnTouch()
        {
            touchCountdown--;

            if (touchCountdown <= 0)
            {
                OnClick();
                OnNoTouch();
            }
        }

        public void OnNoTouch()
        {
            if (tileManager.gamePlayStrategy.inUpgradeMode)
            {
                // Upgrade mode uses a shorter countdown, so held touches act three times as often.
                touchCountdown = 5;
            }
            else
            {
                touchCountdown = 15;
            }
        }
        
        public void UpgradeModeStart()
        {
            
        }
        
        public void UpgradeModeEnd()
        {
            
        }


    }
}

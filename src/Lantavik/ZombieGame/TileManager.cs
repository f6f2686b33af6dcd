/*
 * Owns the board. At Awake it collects every TileItem under the container and precomputes each row
 * and column in both scanning orders from the tiles' neighbour links. It forwards the round
 * lifecycle to every tile in array order, keeps lists of all live pieces and of pieces still
 * sliding, and relays piece and placement events to the current GamePlayStrategy. CanMove allows a
 * move only while no piece is sliding. On each unpaused frame it raycasts mouse presses or touches
 * and passes the hits to tiles as clicks or touch frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Lantavik.ZombieGame;
using RSG;
using UnityEngine;

namespace Lantavik.ZombieGame
{
    public class TileManager : MonoBehaviour
    {
        [Header("Settings --------")]
        public bool debugTilePieceItems;
        public bool debugTiles;

        [Header("References --------")]
        public TilePieceItem tilePieceItemPrefab;
        public Transform tilesContainerTransform;
        public Transform movingPiecesContainerTransform;
        
        [Header("Do not set --------")]
        public GamePlayStrategy gamePlayStrategy;
        public GameManager gameManager;
        public TileItem[] tiles;
        /// <summary>
        /// Rows read left to right, each starting at a tile with no left neighbour; rowTilesRight
        /// holds the same rows reversed, and the two column lists do the same from the top and from
        /// the bottom.
        /// </summary>
        public List<TileGroup> rowTilesLeft;
        public List<TileGroup> rowTilesRight;
        public List<TileGroup> columnTilesTop;
        public List<TileGroup> columnTilesBottom;
        /// <summary>
        /// Pieces currently sliding between tiles; CanMove is false while any are listed.
        /// </summary>
        public List<TilePieceItem> movingPieceItems;
        public List<TilePieceItem> allPieceItems;        
        private Color[] drawGizmosColors;
        private Vector3 originalLocalScale;
        private Tween originalLocalScaleTween;

        private void Awake()
        {
            // Passing true includes inactive tiles. This array order later sets each tile's idx
            // and the order of the entry animation.
            tiles = tilesContainerTransform.GetComponentsInChildren<TileItem>(true);
            GenerateRowColumnTiles();
        }

        /// <summary>
        /// Each tile without a left neighbour starts a row that is followed to the right until it
        /// ends, and each tile without a top neighbour starts a column that is followed downward; a
        /// 4 by 4 grid gives four rows and four columns of four tiles. The groups reflect the
        /// neighbour links present at Awake, and later SetNeighbours calls do not rebuild them.
        /// </summary>
        private void GenerateRowColumnTiles()
        {
            rowTilesLeft = new List<TileGroup>();
            rowTilesRight = new List<TileGroup>();
            
            columnTilesTop = new List<TileGroup>();
            columnTilesBottom = new List<TileGroup>();

            TileGroup tileGroup;
            TileItem currentTile;

            foreach (var tile in tiles)
            {
                if (tile.neighbourLeft == null)
                {
                    tileGroup = new TileGroup();
                    currentTile = tile;
                    tileGroup.Add(currentTile);

                    while (currentTile.neighbourRight != null)
                    {
                        currentTile = currentTile.neighbourRight;
                        tileGroup.Add(currentTile);
                    }

                    rowTilesLeft.Add(tileGroup);
                    rowTilesRight.Add(tileGroup.Reversed());
                }
            }
            
            foreach (var tile in tiles)
            {
                if (tile.neighbourTop == null)
                {
                    tileGroup = new TileGroup();
                    currentTile = tile;
                    tileGroup.Add(currentTile);

                    while (currentTile.neighbourBottom != null)
                    {
                        currentTile = currentTile.neighbourBottom;
                        tileGroup.Add(currentTile);
                    }

                    columnTilesTop.Add(tileGroup);
                    columnTilesBottom.Add(tileGroup.Reversed());
                }
            }
        }

        public void OnEnable()
        {
            drawGizmosColors = null;
        } 

        public void InitializeGame(GamePlayStrategy gamePlayStrategy)
        {
            this.gamePlayStrategy = gamePlayStrategy;
            gameManager = gamePlayStrategy.gamePlayManager.gameManager;

            // Tiles are numbered in array order from 0, and each stores this manager before any
            // other tile call needs it.
            int tileIndex = 0;

            foreach (var tile in tiles)
            {
                tile.InitializeGame(this, tileIndex);
                tileIndex++;
            }

            // Pieces still sliding from the last round are destroyed before both lists are
            // replaced with new empty ones; each removes itself from the list, hence the copy.
            if (movingPieceItems != null)
            {
                foreach (var movingPieceItem in movingPieceItems.ToArray())
                {
                    movingPieceItem.DestroyPieceItem();
                }
            }

            movingPieceItems = new List<TilePieceItem>();
            allPieceItems = new List<TilePieceItem>();

            // A pending container tween is forced to its end state and the reference is released.
            if (originalLocalScaleTween != null)
            {
                originalLocalScaleTween.Complete();
                originalLocalScaleTween = null;
            }
        }

        public void InitializeGamePost() 
        {   
            foreach (var tile in tiles)
            {
                tile.InitializeGamePost();
            }
        }

        public void StartGame()
        {
            // Must precede StartGameReady, which restores this saved scale; the container and
            // every tile start hidden at zero scale.
            originalLocalScale = tilesContainerTransform.localScale;
            tilesContainerTransform.localScale = Vector3.zero;

            foreach (var tile in tiles)
            {
                tile.StartGame();
            }
        }

        public IPromise StartGameReady()
        {
            tilesContainerTransform.localScale = originalLocalScale;
            
            // Each link in the chain starts the next tile only after the previous tile's tween has
            // begun, so tiles pop in one after another in array order, and the returned promise
            // resolves once the last tile starts. Because foreach gives each iteration its own
            // variable, every lambda captures its own tile.
            IPromise promise = new Promise((resolve, reject) =>
            {
                resolve();
            });

            foreach (var tileItem in tiles)
            {
                promise = promise.Then(() => tileItem.StartGameReady());
            }

            return promise;
        }

        public void StartGameGO()
        {
            foreach (var tile in tiles)
            {
                tile.StartGameGO();
            }
        }

        public void EndGame()
        {
            foreach (var tile in tiles)
            {
                tile.EndGame();
            }
        }

        public void EndGamePost()
        {
            foreach (var tile in tiles)
            {
                tile.EndGamePost();
            }
        }

        public List<TileItem> GetFreeTiles()
        {
            // A tile is free only if it has no piece and no piece on its way to it.
            return tiles.Where(tile => tile.currentPieceItem == null && tile.futurePieceItem.Count == 0).ToList();
        }
        
        public TileItem GetRandomFreeTile()
        {
            var freeTiles = GetFreeTiles();

            if (freeTiles.Count <= 0)
            {
                return null;
            }

            // The integer overload of Range excludes the upper bound, so any index from 0 to Count
            // - 1 can be chosen.
            return freeTiles[UnityEngine.Random.Range(0, freeTiles.Count)];
        }
        
        /// <summary>
        /// Returns null when no tile is free, when the config has no piece for the value, or when
        /// the chosen tile refuses to spawn.
        /// </summary>
        public TilePieceItem SpawnRandomPieceItem(int pieceItemValue)
        {
            TileItem tileItem = GetRandomFreeTile();

            if (tileItem != null)
            {
                TilePieceItemScriptableObject pieceItemScriptableObject =
                        gamePlayStrategy.gamePlayManager.gameManager.gameConfig.
                            GetTilePieceItemForValue(pieceItemValue);
                
                if (pieceItemScriptableObject != null)
                {
                    return tileItem.SpawnTilePieceItem(pieceItemScriptableObject);
                }
            }
            
            return null;           
        }

        public bool CanMove()
        {
            return movingPieceItems.Count == 0;
        }

        public void PieceItemSpawned(TilePieceItem tilePieceItem)
        {
            // The piece is recorded before the strategy is notified, so the strategy already finds
            // it in allPieceItems.
            allPieceItems.Add(tilePieceItem);
            
            gamePlayStrategy.OnPieceItemSpawned(tilePieceItem);            
        }

        public void PieceItemDestroyed(TilePieceItem tilePieceItem)
        {
            allPieceItems.Remove(tilePieceItem);

            gamePlayStrategy.OnPieceItemDestroyed(tilePieceItem);
        }

        public void SetMovingPieceItem(TilePieceItem tilePieceItem)
        {
            // Reparenting to the moving container detaches the piece from its tile during the
            // slide, and the list entry blocks CanMove until UnsetMovingPieceItem removes it.
            tilePieceItem.transform.SetParent(movingPiecesContainerTransform);
            movingPieceItems.Add(tilePieceItem);
        }
        
        public void UnsetMovingPieceItem(TilePieceItem tilePieceItem)
        {
            movingPieceItems.Remove(tilePieceItem);
        }

        public bool OnTileSetPieceItem(TileItem tileItem, TilePieceItem pieceItem)
        {
            // The strategy's answer decides whether TileItem.SetPieceItem attaches the piece to
            // the tile.
            return gamePlayStrategy.OnTileSetPieceItem(tileItem, pieceItem);
        }

        public void OnMoveTilePieceItemUpdate(TilePieceItem pieceItem, TileItem tileItem, float distanceToTile)
        {
            gamePlayStrategy.OnMoveTilePieceItemUpdate(pieceItem, tileItem, distanceToTile);
        }
        
        public void OnMoveTilePieceItemComplete(TilePieceItem pieceItem, TileItem tileItem)
        {
            gamePlayStrategy.OnMoveTilePieceItemComplete(pieceItem, tileItem);
        }
        
        /// <summary>
        /// Returns the stored lists themselves, not copies. For a Top move, each group begins at
        /// the top tile of its column; for a Right move, each row begins at its rightmost tile.
        /// </summary>
        public List<TileGroup> GetTileGroupsForMovement(Movement movement)
        {

            if (movement.type == Movement.Type.Top)
            {
                return columnTilesTop;
            }
            else if (movement.type == Movement.Type.Bottom)
            {
                return columnTilesBottom;
            }
            else if (movement.type == Movement.Type.Left)
            {
                return rowTilesLeft;
            }
            else if (movement.type == Movement.Type.Right)
            {
                return rowTilesRight;
            }
            return null;
        }

        public void UpgradeModeStart()
        {
            foreach (var tile in tiles)
            {
                tile.UpgradeModeStart();
            }
        }
        
        public void UpgradeModeEnd()
        {
            foreach (var tile in tiles)
            {
                tile.UpgradeModeEnd();
            }
        }
        
        private void Update()
        {
            // Nothing runs while time is paused. A mouse press is raycast first; a touch is
            // raycast only when there is no mouse press this frame and the swipe manager is not
            // mid-swipe, so a swipe does not count as a tile touch.
            if (Time.timeScale > 0)
            {
                if (Input.GetMouseButtonDown(0) || Input.touchCount > 0 )
                {
                    RaycastHit2D[] hits = null;
                    
                    if (Input.GetMouseButtonDown(0))
                    {
                        // A zero direction makes the cast a point query that returns every
                        // collider under the screen point converted to world space.
                        hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, float.PositiveInfinity);
                    }
                    else if (Input.touchCount > 0 && !gamePlayStrategy.normalSwipeManager.isSwipping)
                    {
                        hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.touches[0].position), Vector2.zero, float.PositiveInfinity);
                    }
                    if (hits != null)
                    {
                        if (hits.Length > 0)
                        {
                            foreach (var hit in hits)
                            {
                                TileItem tileItem = hit.collider.gameObject.GetComponent<TileItem>();
                        
                                if (tileItem != null)
                                {
                                    // The handler depends on whether any touch exists this frame,
                                    // not on which input produced the hits, and every tile hit is
                                    // notified.
                                    if (Input.touchCount > 0)
                                    {
                                        tileItem.OnTouch();
                                    }
                                    else
                                    {
                                        tileItem.OnClick();
                                    }
                                }
                            }
                        }
                    }
                    
                }

                // When no touch exists, every tile's countdown is reloaded, so lifting the finger
                // restarts the count toward a click.
                if (Input.touchCount <= 0)
                {
                    foreach (var tileItem in tiles)
                    {
                        tileItem.OnNoTouch();
                    }
                }

                
            }
        }
    }
}

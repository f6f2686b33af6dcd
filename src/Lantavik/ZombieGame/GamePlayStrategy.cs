/*
 * Runs one round of a sliding-tile merge game. It resets state and passes each lifecycle phase
 * (initialize, start, ready, go, end, post) on to the tile manager, streak panel, arrows and
 * panels held as inspector references. During play, Update reads the arrow keys and calls Move,
 * which slides pieces along tile groups and stores the result in currentMovement. On a later frame
 * UpdateDoCompleteMovement scores that movement, removes pieces below the score-based level and
 * spawns one new piece. CheckEndGameCoroutine then simulates every arrow's movement to decide
 * whether the round ends or the upgrade modal opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Lantavik.ZombieGame
{
	/// <summary>
	/// Several members are virtual, so score loading, end-panel content, spawning after a move,
	/// CanMove and move speed can be replaced in a derived class.
	/// </summary>
	public class GamePlayStrategy : MonoBehaviour
	{
		[Header("Debug -----------")]
		public bool debugDemoSpawn = false;

		/// <summary>
		/// debugDisableSpawn skips the new piece after each movement. debugDoRandomMoves makes
		/// Update issue random moves when no key is pressed, and it changes the extra arguments
		/// passed to MoveToTile.
		/// </summary>
		public bool debugDisableSpawn = false;
		public bool debugDoRandomMoves = false;

		[Header("Settings --------")]
		public GamePlayStrategyType strategyType;

		/// <summary>
		/// Selects which unlocked-avatar list OnPieceItemSpawned extends, and whether a first
		/// unlock gets the camera zoom (Normal only).
		/// </summary>
		[Serializable]
		public enum GamePlayStrategyType
		{
			Normal,
			Survival
		}

		[Header("References --------")]
		public TileManager tileManager;

		public Animator gamePlayAnimator;
		public NormalStreakPanel normalStreakPanel;
		public NormalSwipeManager normalSwipeManager;
		public NormalCameraManager normalCameraManager;
		public UpgradeModePanel upgradeModePanel;
		public UpgradeEndGameModal upgradeEndGameModal;

		public PlayerCoinsPanel playerCoinsPanel;
		[Header("UI References --------")]
		public Text scoreText;
		public Text bestScoreText;

		[Header("End game References --------")]
		public NormalEndGame normalEndGamePanel;
		public Arrow[] arrows;

		[Header("Do not set --------")]
		public GamePlayManager gamePlayManager;

		public GameManager gameManager;
		/// <summary>
		/// Changed only through UpgradeModeStart and UpgradeModeEnd, which pass the change to
		/// tileManager and mirror it into the animator bool.
		/// </summary>
		public bool inUpgradeMode = false;

		[Header("Do not set Score --------")]
		public int score = 0;

		public float playTime = 0;
		public int piecesSpawned = 0;
		public int movements = 0;
		
		/// <summary>
		/// LoadScores sets this together with playerBestScore. UpdateBestScore never reassigns it,
		/// so it still holds what was loaded when the round began.
		/// </summary>
		public PlayerScore playerBestScorePrevious = new PlayerScore();

		public PlayerScore playerBestScore = new PlayerScore();

		public PlayerScore playerCurrentScore = new PlayerScore();

		/// <summary>
		/// Both lists are cached in StartGame and read by the spawn methods, so StartGame must run
		/// before any piece spawns. OnPieceItemSpawned adds newly seen values and writes the list
		/// back to gamePlayerPrefs.
		/// </summary>
		private PlayerUnlockedAvatars playerUnlockedAvatars;
		private PlayerUnlockedAvatars playerUnlockedAvatarsSurvival;
		
		/// <summary>
		/// The delay applies only after a movement that scored points. It lets the points play
		/// before the next piece appears.
		/// </summary>
		public float newPieceSpawnWaitTime = 0.2f;
		public int newUpgradedPieceRandomSpawnPercent = 20;

		public int randomPieceBootPercent = 75;

		[Header("Do not set Stats --------")]
		public Dictionary<int, int> pieceItemStats = new Dictionary<int, int>();

		public bool playSpawnSound = true;
		public float tileMoveSpeed = 1;

		/// <summary>
		/// Move picks one of these by slide distance: 3 tiles uses the third, 2 uses the second,
		/// and any other distance uses the first.
		/// </summary>
		public string stoneSound1Tile = "stone1";
		public string stoneSound2Tiles = "stone2";
		public string stoneSound3Tiles = "stone3";
		public float stoneSound1Volume = 0.5f;
		public float stoneSound2Volume = 0.6f;
		public float stoneSound3Volume = 0.7f;

		/// <summary>
		/// A real Move that shifts pieces sets currentMovement, and UpdateDoCompleteMovement clears
		/// it. While either currentMovement is set or isCompletingMovement is true, Move refuses
		/// input, so each movement completes before the next begins.
		/// </summary>
		private Movement currentMovement = null;
		private Movement lastMovement = null;
		private bool isCompletingMovement = false;
		
		/// <summary>
		/// UpgradeModeEnd runs first so the tile manager leaves upgrade mode before the board
		/// resets. Counters and movement state are cleared, each component gets InitializeGame, and
		/// then the best score is loaded and shown.
		/// </summary>
		public virtual void InitializeGame(GamePlayManager gamePlayManager)
		{
			this.gamePlayManager = gamePlayManager;
			gameManager = gamePlayManager.gameManager;

			UpgradeModeEnd();

			score = 0;
			playTime = 0;
			piecesSpawned = 0;
			movements = 0;
			isCompletingMovement = false;
			currentMovement = null;

			pieceItemStats.Clear();
			if (tileManager == null)
				gamePlayManager.gameManager.DebugError("TileManager not present in GamePlayStrategy");
			if (gamePlayAnimator == null)
				gamePlayManager.gameManager.DebugError("GamePlayAnimator not present in GamePlayStrategy");

			// Clears an InitializeGamePost trigger left over from an earlier round, so it cannot
			// fire before this round's post phase.
			gamePlayAnimator.ResetTrigger("InitializeGamePost");
			gamePlayAnimator.SetTrigger("InitializeGame");
			
			gamePlayAnimator.SetBool("IsBestScore", false);
			
			tileManager.InitializeGame(this);
			normalStreakPanel.InitializeGame(this);
			normalSwipeManager.InitializeGame(this);
			normalCameraManager.InitializeGame(this);
			upgradeModePanel.InitializeGame(this);
			upgradeEndGameModal.InitializeGame(this);
			normalEndGamePanel.InitializeGame(this);

			// Each arrow receives its index in the arrows array.
			var i = 0;
			foreach (var arrow in arrows)
				arrow.InitializeGame(this, i++);

			LoadScores();

			bestScoreText.text = playerBestScore.score.ToString();
		}

		/// <summary>
		/// Both fields come from the Normal-mode best score; an override can load a different
		/// mode's record.
		/// </summary>
		protected virtual void LoadScores()
		{
			playerBestScore = gameManager.gamePlayerPrefs.playerBestScoreNormal;
			playerBestScorePrevious = gameManager.gamePlayerPrefs.playerBestScoreNormal;
		}

		public void InitializeGamePost()
		{
			tileManager.InitializeGamePost();
			normalStreakPanel.InitializeGamePost();
			foreach (var arrow in arrows)
				arrow.InitializeGamePost();
			gamePlayAnimator.SetTrigger("InitializeGamePost");
		}

		/// <summary>
		/// Starts a fresh PlayerScore and caches the unlock lists. The start triggers are reset so
		/// triggers left from a previous round do not fire early.
		/// </summary>
		public void StartGame()
		{
			playerCurrentScore = new PlayerScore();
			playerUnlockedAvatars = gameManager.gamePlayerPrefs.playerUnlockedAvatars;
			playerUnlockedAvatarsSurvival = gameManager.gamePlayerPrefs.playerUnlockedAvatarsSurvival;
			gamePlayAnimator.ResetTrigger("StartGameReady");
			gamePlayAnimator.ResetTrigger("StartGameGO");
			gamePlayAnimator.SetTrigger("StartGame");
			tileManager.StartGame();
			normalStreakPanel.StartGame();
			foreach (var arrow in arrows)
				arrow.StartGame();
			UpdateUI();
		}

		/// <summary>
		/// Returns the tile manager's promise, so callers can wait for the board to be ready.
		/// </summary>
		public IPromise StartGameReady()
		{
			gamePlayAnimator.SetTrigger("StartGameReady");
			foreach (var arrow in arrows)
				arrow.StartGameReady();
			normalStreakPanel.StartGameReady();
			return tileManager.StartGameReady();
		}

		/// <summary>
		/// The spawn coroutines are started by name so they can be stopped by name. Stopping first
		/// means a repeated call never runs two spawn loops at once.
		/// </summary>
		public void StartGameGO()
		{
			playerCurrentScore.startDateTime = System.DateTime.Now;
			if (debugDemoSpawn)
			{
				StopCoroutine("DemoSpawn");
				StartCoroutine("DemoSpawn");
			}
			else
			{
				StopCoroutine("StandardSpawn");
				StartCoroutine("StandardSpawn");
			}
		}

		protected virtual void StartGameGOTrigger()
		{
			lastMovement = null;
			gamePlayAnimator.SetTrigger("StartGameGO");
			tileManager.StartGameGO();
			normalStreakPanel.StartGameGO();
			upgradeModePanel.StartGameGO();
			foreach (var arrow in arrows)
				arrow.StartGameGO();

			StopCoroutine("CheckEndGameCoroutine");
			StartCoroutine("CheckEndGameCoroutine");
		}

		/// <summary>
		/// The GO phase of the components and the end-game check start only after the opening
		/// pieces are placed.
		/// </summary>
		protected IEnumerator StandardSpawn()
		{
			// Runs for i = 0 to 6 inclusive: seven boot pieces, 0.2 s apart.
			for (var i = 0; i <= 6; i++)
			{
				SpawnNewRandomPieceBoot();
				yield return new WaitForSeconds(0.2f);
			}

			StartGameGOTrigger();
		}

		private IEnumerator DemoSpawn()
		{
			// Fills 70% of the board, rounded up. For example, 16 tiles gives ceil(11.2) = 12
			// pieces.
			for (var i = 0; i < Mathf.CeilToInt(tileManager.tiles.Length * 0.7f); i++)
			{
				SpawnNewCustomPiece(gameManager.gameConfig.GetRandomTilePieceItem());
				yield return new WaitForSeconds(0.05f);
			}

			StartGameGOTrigger();
			yield return null;
		}

		/// <summary>
		/// UpdateScore runs first so playerCurrentScore holds the final values before they are
		/// checked and shown.
		/// </summary>
		public virtual void EndGame()
		{
			UpgradeModeEnd();
			
			UpdateScore();

			// A round that scored nothing restarts at once instead of playing the end sequence.
			if (playerCurrentScore.score <= 0)
			{
				gamePlayManager.RestartGame();
				return;
			}
			
			Debug.Log("StopCoroutine EndGame");
			StopCoroutine("CheckEndGameCoroutine");
			gamePlayAnimator.ResetTrigger("EndGamePost");
			gamePlayAnimator.SetTrigger("EndGame");
			tileManager.EndGame();
			normalStreakPanel.EndGame();
			foreach (var arrow in arrows)
				arrow.EndGame();
			SetEndPanelScore();
		}
		
		protected virtual void SetEndPanelScore()
		{
			// The Normal scoreboard configuration is passed; an override can supply another.
			normalEndGamePanel.Set(this.playerCurrentScore, this.playerBestScore, gameManager.gameConfig.normalScoreboard);
		}

		public void EndGamePost()
		{
			gamePlayAnimator.SetTrigger("EndGamePost");
			tileManager.EndGamePost();
			normalStreakPanel.EndGamePost();
			foreach (var arrow in arrows)
				arrow.EndGamePost();

			normalEndGamePanel.Show();
		}

		/// <summary>
		/// Play time counts only after GO and while not paused (timeScale &gt; 0), and it is stored
		/// in whole seconds.
		/// </summary>
		public void Update()
		{
			if (gamePlayManager.gameStartedGO && Time.timeScale > 0)
			{
				playTime += Time.deltaTime;
				playerCurrentScore.playTime = Mathf.FloorToInt(playTime);
			}

			if (CanMove(true))
			{
				// A pending movement takes priority over input, so no key is read on a frame where
				// a movement is waiting to complete. The isCompletingMovement guard keeps this
				// per-frame check to one coroutine per movement.
				if (currentMovement != null)
				{
					if (!isCompletingMovement)
					{
						StopCoroutine("UpdateDoCompleteMovement");
						isCompletingMovement = true;
						StartCoroutine("UpdateDoCompleteMovement");
					}
				}
				else if (Input.GetKeyDown(KeyCode.UpArrow))
					Move(Movement.Top());
				else if (Input.GetKeyDown(KeyCode.DownArrow))
					Move(Movement.Bottom());
				else if (Input.GetKeyDown(KeyCode.LeftArrow))
					Move(Movement.Left());
				else if (Input.GetKeyDown(KeyCode.RightArrow))
					Move(Movement.Right());
				else if (debugDoRandomMoves)
				{
					// A new threshold is drawn every frame, so the next random move comes between
					// 0.2 and 1 s after the last one completed.
					if (lastMovement == null || lastMovement.completedAt < Time.time - Random.Range(0.2f, 1f))
						Move(Movement.Random());
				}
			}
		}
		
		/// <summary>
		/// SpawnNewRandomPiece returns null when there is no free tile or no piece settings. That
		/// ends the game and returns false.
		/// </summary>
		protected virtual bool CompleteMovementSpawnPiece()
		{
			var spawned = SpawnNewRandomPiece();
			if (spawned == null)
			{
				gamePlayManager.EndGame();
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// The threshold is the piece level for the current score, and it is recomputed for each
		/// piece. Each destroyed piece raises the score, so the threshold can rise during the loop.
		/// </summary>
		protected void DestroyUnavailablePieces()
		{
			foreach (var pieceItem in tileManager.allPieceItems)
			{
				var highestPieceItem = gameManager.gameConfig.GetTilePieceItemForScore(GetScore());
				if (highestPieceItem.value > pieceItem.settings.value)
				{
					DestroyPieceItemWithPoints(pieceItem);
				}
			}
		}

		/// <summary>
		/// Order matters: the movement is completed and scored, then cleared, then low pieces are
		/// removed, then one new piece spawns; the next input is accepted once this has finished.
		/// </summary>
		private IEnumerator UpdateDoCompleteMovement()
		{
			currentMovement.Complete();
			// Simulated movements leave the streak and the score untouched.
			if (!currentMovement.simulated)
			{
				// A movement without any merge breaks the streak.
				if (currentMovement.streakIncrements <= 0)
					normalStreakPanel.StreakReset();
				UpdateScore();
			}
			
			lastMovement = currentMovement;
			currentMovement = null;
			
			DestroyUnavailablePieces();

			if (!debugDisableSpawn)
			{
				if (newPieceSpawnWaitTime > 0 && lastMovement.pointsScored > 0)
					yield return new WaitForSeconds(newPieceSpawnWaitTime);
				// When the spawn fails the game has already ended. yield break skips the new
				// end-game check and the reset of isCompletingMovement.
				if(!CompleteMovementSpawnPiece())
					yield break;
			}

			isCompletingMovement = false;
			StopCoroutine("CheckEndGameCoroutine");
			StartCoroutine("CheckEndGameCoroutine");
			yield return null;
		}

		public void DoEndGame()
		{
			gamePlayManager.EndGame();
		}

		/// <summary>
		/// Refreshes the arrows at once, waits 0.5 s, then checks once per second, up to 10 times.
		/// If the game has started and no direction moves, or the board cannot move, it opens the
		/// upgrade modal when one is available and otherwise ends the game. Each real move stops
		/// this coroutine, and completion, upgrades and leaving upgrade mode restart it.
		/// </summary>
		private IEnumerator CheckEndGameCoroutine()
		{
			UpdateMovementArrows();
			yield return new WaitForSeconds(0.5f);
			for (int i = 0; i < 10; i++)
			{
				yield return new WaitForSeconds(1);
				UpdateMovementArrows();
				if (GameStarted())
				{
					if (UpdateMovementArrows() <= 0 || !CanMove())
					{
						if (upgradeModePanel.available)
							upgradeEndGameModal.Open();
						else
							gamePlayManager.EndGame();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Simulates each arrow's own Movement object, which marks it simulated and writes
		/// piecesMoved into it. An arrow is enabled when its move would shift any piece. It is
		/// disabled only while CanMove is true; otherwise it keeps its current state. Returns the
		/// number of available directions.
		/// </summary>
		public int UpdateMovementArrows()
		{
			int count = 0;
			foreach (var arrow in arrows)
			{
				var piecesMoved = MoveSimulated(arrow.movement).piecesMoved;
				if (piecesMoved > 0)
				{
					arrow.SetAvailable(true);
					count++;
				}
				else if(CanMove())
					arrow.SetAvailable(false);
			}

			return count;
		}

		/// <summary>
		/// fromUpdate is ignored here; Update passes true for overrides that need to tell the calls
		/// apart.
		/// </summary>
		public virtual bool CanMove(bool fromUpdate = false)
		{
			return (GameStarted() && tileManager.CanMove());
		}

		public bool GameStarted()
		{
			return (gamePlayManager.gameStartedGO && Time.timeScale > 0);
		}

		public Movement MoveSimulated(Movement movement)
		{
			return Move(movement, true);
		}
		
		/// <summary>
		/// With simulationMode the board is only evaluated. No piece moves and no sound, counter or
		/// currentMovement changes, but piecesMoved is still reported. The condition parses as
		/// (CanMove &amp;&amp; no current or completing movement) || simulation, so simulation
		/// ignores the game state.
		/// </summary>
		public Movement Move(Movement movement, bool simulationMode = false)
		{
			if(simulationMode)
				movement.simulated = true;
			var piecesMoved = 0;
			var maxSlideDistance = 0;
			if (CanMove() && currentMovement == null && !isCompletingMovement || simulationMode)
			{
				if(!simulationMode)
					normalCameraManager.ClearTarget();
				// processedTiles starts empty for each group, so pieces never slide across groups.
				List<TileGroup> tilesGroupedForMovement = tileManager.GetTileGroupsForMovement(movement);
				foreach (var tilesGroup in tilesGroupedForMovement)
				{
					// Tiles are visited in group order. Each piece scans back through tiles
					// already processed, nearest first, and stops at the first one it cannot
					// enter. maxSlideDistance keeps the longest slide distance, which picks the
					// sound.
					var processedTiles = new List<TileItem>();
					foreach (var tile in tilesGroup.tiles)
					{
						if (tile.currentPieceItem != null)
						{
							TileItem toTile = null;
							// For example, in a group T0..T3 with T0 and T1 empty and a piece on
							// T2, processedTiles is [T0, T1] when T2 is reached. i=1 checks T1
							// (distance 1) and i=0 checks T0 (distance 2). Both are free, so
							// toTile is T0 and maxSlideDistance becomes 2.
							for (var i = processedTiles.Count - 1; i >= 0; i--)
							{
								var checkProcessedTile = processedTiles[i];
								if (CanPieceBeMoved(tile.currentPieceItem, checkProcessedTile))
								{
									toTile = checkProcessedTile;
									if (processedTiles.Count - i > maxSlideDistance)
										maxSlideDistance = processedTiles.Count - i;
								}
								else
								{
									break;
								}
							}

							if (toTile != null)
							{
								piecesMoved++;
								if(!simulationMode)
								{
									if (debugDoRandomMoves)
										tile.currentPieceItem.MoveToTile(toTile, false, true);
									else
										tile.currentPieceItem.MoveToTile(toTile);
									
								}
							}
						}

						processedTiles.Add(tile);
					}
				}

				if (piecesMoved > 0)
				{
					if (!simulationMode)
					{
						OnMove(piecesMoved);
						StopCoroutine("CheckEndGameCoroutine");
						if (maxSlideDistance == 3)
						{
							var sound3 = gameManager.audioManager.PlaySound(stoneSound3Tiles);
							if(sound3 != null)
								sound3.volume = stoneSound3Volume;
						}
						else if (maxSlideDistance == 2)
						{
							var sound2 = gameManager.audioManager.PlaySound(stoneSound2Tiles);
							if(sound2 != null)
								sound2.volume = stoneSound2Volume;
						}
						else
						{
							var sound1 = gameManager.audioManager.PlaySound(stoneSound1Tile);
							if(sound1 != null)
								sound1.volume = stoneSound1Volume;
						}
						movements++;
						// Update starts the completion on the next frame. Until then, merges and
						// points are counted on this movement.
						currentMovement = movement;

						foreach (var arrow in arrows)
						{
							if (arrow.movement.type == movement.type)
								arrow.DoPunch();
						}
					}

					// Set for both real and simulated moves, but only when at least one piece
					// moved.
					movement.processed = true;
				}
			}

			// Written even when the guard rejected the move, so callers read 0 in that case.
			movement.piecesMoved = piecesMoved;
			return movement;
		}

		protected virtual void OnMove(int piecesMoved)
		{
			
		}

		/// <summary>
		/// Allows a move into an empty tile with nothing incoming. It also allows a merge onto an
		/// equal-value piece with nothing incoming, or onto an empty tile with exactly one
		/// equal-value incoming piece; both merge cases need an upgradeable piece with a next value
		/// in the config. A piece can never move to its own tile.
		/// </summary>
		private bool CanPieceBeMoved(TilePieceItem pieceItem, TileItem toTile)
		{
			var canBeMoved = false;
			if (pieceItem.currentTile != null && pieceItem.currentTile == toTile)
				return false;
			if (toTile.currentPieceItem == null && toTile.futurePieceItem.Count == 0)
				canBeMoved = true;
			else if (toTile.currentPieceItem != null &&
					 pieceItem.settings.value == toTile.currentPieceItem.settings.value &&
					 toTile.futurePieceItem.Count == 0)
			{
				if (pieceItem.settings.isUpgradeable && gameManager.gameConfig.GetNextTilePieceItemForValue(pieceItem.settings.value) != null)
					canBeMoved = true;
			}
			else if (toTile.currentPieceItem == null && toTile.futurePieceItem.Count == 1 &&
					 pieceItem.settings.value == toTile.futurePieceItem[0].settings.value)
			{
				if (pieceItem.settings.isUpgradeable && gameManager.gameConfig.GetNextTilePieceItemForValue(pieceItem.settings.value) != null)
					canBeMoved = true;
			}

			return canBeMoved;
		}

		/// <summary>
		/// Returns true to keep the landing piece on an empty tile. On an equal value, both pieces
		/// are destroyed, the next-value piece spawns in their place, the streak grows, the merge
		/// is counted on currentMovement, and false is returned. Any other case logs an error and
		/// returns false.
		/// </summary>
		public bool OnTileSetPieceItem(TileItem tileItem, TilePieceItem pieceItem)
		{
			if (tileItem.currentPieceItem == null)
			{
				return true;
			}
			else if (tileItem.currentPieceItem != null && pieceItem.settings.value == tileItem.currentPieceItem.settings.value)
			{
				//Upgrade
				tileItem.DestroyTilePieceItem();
				pieceItem.DestroyPieceItem();
				normalStreakPanel.StreakIncrement();

				tileItem.SpawnTilePieceItem(gameManager.gameConfig.GetNextTilePieceItemForValue(pieceItem.settings.value), true);
				
				if (currentMovement != null)
				{
					currentMovement.piecesMerged ++;
					currentMovement.streakIncrements ++;
				}

				return false;
			}
			gamePlayManager.gameManager.DebugError("Unable to set the piece item " + pieceItem.gameObject.name + " on tile " + tileItem.gameObject.name);
			Destroy(pieceItem);
			return false;
		}

		/// <summary>
		/// Within one unit of the target, both pieces play their merge animations. This happens
		/// when the tile holds a piece, or when two or more pieces are incoming and this one is not
		/// the first.
		/// </summary>
		public void OnMoveTilePieceItemUpdate(TilePieceItem pieceItem, TileItem tileItem, float distanceToTile)
		{
			if (distanceToTile <= 1)
			{
				if (tileItem.currentPieceItem != null)
				{
					tileItem.currentPieceItem.PlayMergedBy();
					pieceItem.PlayMergedTo();
				}
				else if(tileItem.futurePieceItem.Count >= 2 && tileItem.futurePieceItem[0] != pieceItem)
				{
					tileItem.futurePieceItem[0].PlayMergedBy();
					pieceItem.PlayMergedTo();
				}
			}
		}

		/// <summary>
		/// After any piece arrives, every tile drops null entries from its incoming list.
		/// </summary>
		public void OnMoveTilePieceItemComplete(TilePieceItem pieceItem, TileItem tileItem)
		{
			foreach (var tile in tileManager.tiles)
				tile.ClearNullFuturePieceItems();
		}

		/// <summary>
		/// Starts from the score-based piece and may step up one or two values. Only the Normal
		/// unlock list is checked. Returns null when no tile is free or the config has no piece for
		/// the score.
		/// </summary>
		public TilePieceItem SpawnNewRandomPiece()
		{
			var tile = tileManager.GetRandomFreeTile();
			if (tile != null)
			{
				var pieceItemSettings = gameManager.gameConfig.GetTilePieceItemForScore(GetScore());
				if (pieceItemSettings != null)
				{
					var nextPieceItemSettings = gameManager.gameConfig.GetNextTilePieceItemForValue(pieceItemSettings.value);
					// Random.Range(0, 100) is 0 to 99, so "< 20" passes 20 times in 100. Each
					// step up also requires that value to be unlocked, so a two-step upgrade has
					// a 4% chance.
					if (nextPieceItemSettings != null &&
						Random.Range(0, 100) < newUpgradedPieceRandomSpawnPercent &&
						playerUnlockedAvatars.unlockedAvatars.Contains(nextPieceItemSettings.value))
					{
						var nextNextPieceItemSettings = gameManager.gameConfig.GetNextTilePieceItemForValue(nextPieceItemSettings.value);
						if (nextNextPieceItemSettings != null &&
						    Random.Range(0, 100) < newUpgradedPieceRandomSpawnPercent &&
						    playerUnlockedAvatars.unlockedAvatars.Contains(nextNextPieceItemSettings.value) )
							pieceItemSettings = nextNextPieceItemSettings;
						else
							pieceItemSettings = nextPieceItemSettings;
					}
					return tile.SpawnTilePieceItem(pieceItemSettings);
				}
			}

			return null;
		}
		
		public TilePieceItem SpawnNewRandomPieceBoot()
		{
			var tile = tileManager.GetRandomFreeTile();
			if (tile != null)
			{
				var pieceItemSettings = gameManager.gameConfig.GetTilePieceItemForScore(GetScore());
				var bootPieces = gameManager.gameConfig.GetBootPieces();
				// Boot pieces are walked in order. Each step continues with
				// randomPieceBootPercent in 100 chance and only while unlocked, so later boot
				// pieces are rarer.
				foreach (var bootPiece in bootPieces)
				{
					// With 75, the first boot piece replaces the score-based one 75% of the time,
					// and a second replaces it about 56% (0.75 × 0.75), provided both are
					// unlocked.
					if(Random.Range(0, 100) >= randomPieceBootPercent)
						break;
					if (playerUnlockedAvatars.unlockedAvatars.Contains(bootPiece.value))
					{
						pieceItemSettings = bootPiece;
					}
					else
						break;
				}
				return tile.SpawnTilePieceItem(pieceItemSettings);
			}

			return null;
		}

		/// <summary>
		/// Returns null when no tile is free or the settings are null.
		/// </summary>
		public TilePieceItem SpawnNewCustomPiece(TilePieceItemScriptableObject pieceItemSettings)
		{
			var tile = tileManager.GetRandomFreeTile();
			if (tile != null)
			{
				if (pieceItemSettings != null)
				{
					return tile.SpawnTilePieceItem(pieceItemSettings);
				}
			}

			return null;
		}

		/// <summary>
		/// Pieces already flagged isBeingDestroyed are skipped. Otherwise the score and
		/// pointsScored grow at once, while the piece itself is destroyed in the points callback
		/// after the animation.
		/// </summary>
		public void DestroyPieceItemWithPoints(TilePieceItem tilePieceItem)
		{
			if (!tilePieceItem.isBeingDestroyed)
			{
				tilePieceItem.DestroyPieceItemAnimation();
				tilePieceItem.PlayPoints(tilePieceItem.settings.value, delegate
				{
					tilePieceItem.DestroyPieceItem();
				});
				score += tilePieceItem.settings.value;

				if (currentMovement != null)
				{
					currentMovement.pointsScored += tilePieceItem.settings.value;
				}

				UpdateUI();
			}
		}

		/// <summary>
		/// Pieces flagged isUpgrade add their value as points. A value seen for the first time this
		/// round is unlocked in the mode's list and saved. FX and a 2× zoom for 2.5 s play only in
		/// Normal mode and only when the unlock is new.
		/// </summary>
		public void OnPieceItemSpawned(TilePieceItem tilePieceItem)
		{
			if (tilePieceItem.isUpgrade)
			{
				score += tilePieceItem.settings.value;
				if (currentMovement != null)
				{
					currentMovement.pointsScored += tilePieceItem.settings.value;
				}
				tilePieceItem.PlayPoints(tilePieceItem.settings.value);
			}
			piecesSpawned++;
			
			if (!pieceItemStats.ContainsKey(tilePieceItem.settings.value))
			{
				pieceItemStats[tilePieceItem.settings.value] = 1;
				var first = false;
				if (this.strategyType == GamePlayStrategyType.Normal)
				{
					if (!playerUnlockedAvatars.unlockedAvatars.Contains(tilePieceItem.settings.value))
					{
						playerUnlockedAvatars.unlockedAvatars.Add(tilePieceItem.settings.value);
						gameManager.gamePlayerPrefs.playerUnlockedAvatars = playerUnlockedAvatars;
						first = true;
					}
				}
				else
				{
					if (!playerUnlockedAvatarsSurvival.unlockedAvatars.Contains(tilePieceItem.settings.value))
					{
						playerUnlockedAvatarsSurvival.unlockedAvatars.Add(tilePieceItem.settings.value);
						gameManager.gamePlayerPrefs.playerUnlockedAvatarsSurvival = playerUnlockedAvatarsSurvival;
					}
				}
				
				tilePieceItem.PlaySound();
				if (tilePieceItem.settings.allowFX && first)
				{
					tilePieceItem.PlayFX();
					if (this.strategyType == GamePlayStrategyType.Normal)
						normalCameraManager.SetTargetForTime(tilePieceItem.transform, 2f, 2.5f);
				}
			}
			else
				pieceItemStats[tilePieceItem.settings.value]++;

			UpdateUI();
		}

		public void OnPieceItemDestroyed(TilePieceItem tilePieceItem)
		{
		}

		public int GetScore()
		{
			return score;
		}

		/// <summary>
		/// A tie also counts (&gt;=): the current score object becomes the best one and is saved as
		/// the Normal best. Returns true in that case.
		/// </summary>
		protected virtual bool UpdateBestScore()
		{
			if (playerCurrentScore.score >= playerBestScore.score)
			{
				playerBestScore = playerCurrentScore;
				gameManager.gamePlayerPrefs.playerBestScoreNormal = playerBestScore;
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Acts only when the score or the movement count grew. When Update never counted play
		/// time, it is taken from the start and end timestamps instead.
		/// </summary>
		private bool UpdateScore()
		{
			if (playerCurrentScore.score < score || playerCurrentScore.movements < movements)
			{
				playerCurrentScore.score = score;
				playerCurrentScore.movements = movements;
				playerCurrentScore.endDateTime = System.DateTime.Now;
				if (playTime == 0)
					playerCurrentScore.playTime = System.Convert.ToInt32((playerCurrentScore.endDateTime - playerCurrentScore.startDateTime).TotalSeconds);
				return UpdateBestScore();
			}

			return false;
		}

		private void UpdateUI()
		{
			StopCoroutine("UpdateUIScoreCoroutine");
			StartCoroutine("UpdateUIScoreCoroutine");
		}

		/// <summary>
		/// Starts from the number currently displayed. Each 0.1 s of real time it moves about a
		/// quarter of the remaining gap, and at least 1. For example, 0 toward 100 shows 25, then
		/// 43. Each step also updates the score record and the best-score flag.
		/// </summary>
		private IEnumerator UpdateUIScoreCoroutine()
		{
			var currentScore = int.Parse(scoreText.text);
			if (score == 0)
			{
				currentScore = 0;
				scoreText.text = currentScore.ToString();
			}

			while (currentScore != score)
			{
				var amount = score - Mathf.CeilToInt(Mathf.Lerp(score, currentScore, 0.25f));
				if (amount == 0 && currentScore < score)
					amount = 1;
				if (amount == 0 && currentScore > score)
					amount = -1;
				currentScore += amount;
				scoreText.text = currentScore.ToString();
				UpdateScore();
				if (playerBestScore.hash == playerCurrentScore.hash)
				{
					bestScoreText.text = scoreText.text;
					playerCurrentScore.isBestScore = true;
					gamePlayAnimator.SetBool("IsBestScore", true);
				}
				else
				{
					gamePlayAnimator.SetBool("IsBestScore", false);
				}
				yield return new WaitForSecondsRealtime(0.1f);	
			}
		}

		/// <summary>
		/// Repeated calls do not restart the tile manager's upgrade mode. The animator is updated
		/// only while it is active.
		/// </summary>
		public void UpgradeModeStart()
		{
			if (!inUpgradeMode)
			{
				inUpgradeMode = true;
				tileManager.UpgradeModeStart();
			}
			
			if(gamePlayAnimator.isActiveAndEnabled)
				gamePlayAnimator.SetBool("inUpgradeMode", inUpgradeMode);
		}

		public void UpgradeModeEnd()
		{
			// Leaving upgrade mode during play rearms the end-game check, because the board may
			// have changed.
			if (inUpgradeMode)
			{
				inUpgradeMode = false;
				tileManager.UpgradeModeEnd();
				if (GameStarted())
				{
					StopCoroutine("CheckEndGameCoroutine");
					StartCoroutine("CheckEndGameCoroutine");
				}
			}
			
			if(gamePlayAnimator.isActiveAndEnabled)
				gamePlayAnimator.SetBool("inUpgradeMode", inUpgradeMode);
		}

		public void OnClickOnPieceItem(TileItem tileItem, TilePieceItem currentPieceItem)
		{
			// Only upgradeable pieces react, and only after GO. The negative punch gives a brief
			// shrink, and SetUpdate(true) lets the tween run regardless of timeScale.
			if (currentPieceItem.settings.isUpgradeable && gamePlayManager.gameStartedGO)
			{
				tileItem.currentPieceItem.GetComponent<Transform>().DOPunchScale(Vector3.one * -0.25f, 0.5f, 10, 1)
					.SetUpdate(true);
				upgradeModePanel.upgradeModal.Open(tileItem, currentPieceItem, true);
			}
		}

		/// <summary>
		/// Deducts the coins from the player's prefs, replaces the piece with the chosen upgrade,
		/// grows the streak and rearms the end-game check.
		/// </summary>
		public void DoPieceUpgrade(TileItem tileItem, TilePieceItem currentPieceItem, TilePieceItemScriptableObject upgradedPieceItemSettings, int coins)
		{
			GameManager.instance.gamePlayerPrefs.playerCoins -= coins;
			tileItem.DestroyTilePieceItem();
			currentPieceItem.DestroyPieceItem();
			normalStreakPanel.StreakIncrement();
			tileItem.SpawnTilePieceItem(upgradedPieceItemSettings, true);
			StopCoroutine("CheckEndGameCoroutine");
			StartCoroutine("CheckEndGameCoroutine");
		}

		public virtual float GetTileMoveSpeed()
		{
			return this.tileMoveSpeed;
		}
	}
	
}

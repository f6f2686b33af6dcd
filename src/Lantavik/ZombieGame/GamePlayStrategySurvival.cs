/*
 * Runs the survival variant of the game, where the clock supplies pieces by calling
 * DoSpawnSurvivalPiece and the player may only move as many times as pieces have been spawned.
 * Each successful spawn banks one move and each move spends one. Every change to the count goes
 * through SetMovementsAllowed, so the animator and the heart always show the same number. The
 * optional clock and the required heart are initialized, started and ended together with the base
 * strategy. Best scores are read from and saved to the survival slot of the player prefs.
 */
using System.Collections;
using UnityEngine;

namespace Lantavik.ZombieGame
{
    public class GamePlayStrategySurvival : GamePlayStrategy {

        [Header("SURVIVAL MODE --------")]
        public SurvivalClock survivalClock;
        public SurvivalHeart survivalHeart;        
        /// <summary>
        /// Count of banked moves. It rises by one per survival spawn and falls by one per move, and
        /// it only acts as a gate when CanMove is called with fromUpdate true.
        /// </summary>
        public int movementsAllowed;

        [Header("DO NOT SET --------")]
        public float currentTileMoveSpeed = 1f;

        public override void InitializeGame(GamePlayManager gamePlayManager) {
            
            base.InitializeGame(gamePlayManager);            
            
            // Only the clock is null-checked, here and in the start and end steps. The heart has
            // no check and must be assigned.
            if(survivalClock != null) {
                survivalClock.InitializeGame(this);
            }
            
            survivalHeart.InitializeGame(this);   
        }

        protected override void StartGameGOTrigger() {
            base.StartGameGOTrigger();
            
            if(survivalClock != null) {
                survivalClock.StartGame();
            }            

            survivalHeart.StartGame();
                     
            // Each game starts with no banked moves, so input is refused until the first survival
            // spawn grants one.
            SetMovementsAllowed(0);            
        }
        
        public override void EndGame() {
            base.EndGame();

            if(survivalClock != null) {
                survivalClock.EndGame();
            }

            survivalHeart.EndGame();
        }

        /// <summary>
        /// Waits one frame, then half a second of scaled time, before firing the GO trigger.
        /// WaitForSeconds does not advance while Time.timeScale is zero.
        /// </summary>
        protected IEnumerator StandardSpawn() {
            
            yield return null;
            yield return new WaitForSeconds(0.5f);

            StartGameGOTrigger();
        }

        /// <summary>
        /// Reports success without spawning anything here, because in this mode pieces arrive
        /// through DoSpawnSurvivalPiece.
        /// </summary>
        protected override bool CompleteMovementSpawnPiece() {            
            return true;
        }

        public TilePieceItem DoSpawnSurvivalPiece() {
            TilePieceItem tilePiece = SpawnNewRandomPiece();
            
            // The pending end-game check is stopped before the result is handled. It is restarted
            // only after the move count has risen, so at most one check runs at a time and that
            // check sees the new piece and the new move.
            StopCoroutine("CheckEndGameCoroutine");

            // When no piece comes back, the game is ended, no move is granted and the end-game
            // check stays stopped.
            if(tilePiece == null) {
                gamePlayManager.EndGame();
                return null;
            }

            SetMovementsAllowed(movementsAllowed + 1);

            StartCoroutine("CheckEndGameCoroutine");
            UpdateMovementArrows();            

            return tilePiece;
        }

        public override float GetTileMoveSpeed() {
            // Averages the base speed with the base speed scaled by (1 + heart speed). For
            // example, tileMoveSpeed 4 with heart speed 0.5 gives (4 + 2) / 2 = 3. With heart
            // speed 1 the result equals tileMoveSpeed, and with heart speed 0 it is half of it.
            currentTileMoveSpeed = (tileMoveSpeed + (tileMoveSpeed * survivalHeart.speed)) / 2;
            return currentTileMoveSpeed;            
        }

        protected override void LoadScores() {
            playerBestScore = gameManager.gamePlayerPrefs.playerBestScoreSurvival;
            playerBestScorePrevious = gameManager.gamePlayerPrefs.playerBestScoreSurvival;
        }

        protected override bool UpdateBestScore() {
            // Uses >=, so tying the stored best also counts as a new best and is saved to the
            // prefs.
            if(playerCurrentScore.score >= playerBestScore.score) {
                playerBestScore = playerCurrentScore;                
                gameManager.gamePlayerPrefs.playerBestScoreSurvival = playerBestScore;                
                return true;
            }            
            return false;
        }

        protected override void SetEndPanelScore() {
            normalEndGamePanel.Set(playerCurrentScore, playerBestScore, gameManager.gameConfig.survivalScoreboard);
        }

        /// <summary>
        /// Only calls with fromUpdate true require a banked move; keys, arrows and swipes call with
        /// it, the heart and the clock without it.
        /// </summary>
        public override bool CanMove(bool fromUpdate = false) {
            if(fromUpdate) {
                return GameStarted() && tileManager.CanMove() && movementsAllowed > 0;    
            }
            else {
                return GameStarted() && tileManager.CanMove();    
            }            
        }

        protected override void OnMove(int piecesMoved) {
            // Each move uses up one granted move; moves need one (CanMove(true)), so the count
            // never goes below zero.
            SetMovementsAllowed(movementsAllowed - 1);            
        }

        protected void SetMovementsAllowed(int amount) {
            movementsAllowed = amount;
            // The same value goes to the animator parameter and to the heart, so both displays
            // follow the count.
            gamePlayAnimator.SetInteger("movementsAllowed", movementsAllowed);
            survivalHeart.SetMovementsAllowed(amount);
        }
    }
}

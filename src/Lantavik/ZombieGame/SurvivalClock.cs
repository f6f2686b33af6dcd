/*
 * Spawns survival pieces on a shrinking timer. While a game runs, Update counts down. When time is
 * up and the strategy allows moves, it shortens the interval by timeReductionPerIteration, no
 * lower than timeMin, and asks the strategy for a piece. The background bar shows the current
 * interval as a fraction of timeBase, and the front bar shows the time left within it. StartGame
 * resets the interval and EndGame stops the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lantavik.ZombieGame
{
    public class SurvivalClock : MonoBehaviour {

        [Header("References --------")]
        public RectTransform pendulo;
        public Image barBG;
        public Image bar;
        public Text textAmount;

        [Header("Do not set --------")]
        public GamePlayStrategySurvival gamePlayStrategy;
        public bool initialized = false;
        public bool awake = false;
        public bool gameStarted = false;
        public float currentTimeIteration;
        public float currentTimeRemaining;
        public int numIterations;
        public float iterationProgress;

        [Header("Debug --------")]

        [Header("Settings --------")]
        public float timeBase = 2f;
        public float timeMin = 0.5f;
        public float timeReductionPerIteration = 0.001f;

        public void Awake() {
            awake = true;
        }
        
        public void InitializeGame(GamePlayStrategySurvival gamePlayStrategy) {
            
            if(awake == false) {
                Awake();
            }

            this.gamePlayStrategy = gamePlayStrategy;
            
            initialized = true;

            gameStarted = false;
        }

        public void StartGame() {
            
            gameStarted = true;
            numIterations = 0;
            currentTimeIteration = timeBase;
            currentTimeRemaining = timeBase;
            iterationProgress = 0f;            
            UpdateUI();
        }
        
        public void EndGame() {
            gameStarted = false;
        }

        private void Update() {
            
            // Counts down only between StartGame and EndGame; spawning still waits for CanMove.
            if(initialized && gameStarted && isActiveAndEnabled) {
                currentTimeRemaining -= Time.deltaTime;

                // When time is up but CanMove is false, the timer stays at or below zero and the
                // spawn is retried every frame until moving is allowed.
                if(currentTimeRemaining <= 0f && gamePlayStrategy.CanMove()) {
                    numIterations++;
                    // With the defaults the interval goes 2, 1.999, 1.998 and so on, reaching 0.5
                    // after 1500 spawns and staying there.
                    currentTimeIteration = currentTimeIteration - timeReductionPerIteration;
                    if(currentTimeIteration < timeMin) {
                        currentTimeIteration = timeMin;
                    }
                    currentTimeRemaining = currentTimeIteration;
                    SpawnPiece();
                }
                
                // The fraction of the interval that has elapsed. While a spawn waits past zero it
                // can exceed 1; for example, -0.1 remaining of 2 gives 1.05.
                iterationProgress = (currentTimeIteration - currentTimeRemaining) / currentTimeIteration;                

                UpdateUI();
            }
        }

        private void UpdateUI() {                        
            // For example, an interval of 1 against a base of 2 gives a background of 0.49, and
            // halfway through that interval the bar shows 0.245. Negative fills are clamped to
            // zero.
            barBG.fillAmount = (currentTimeIteration / timeBase) * .98f;
            bar.fillAmount = (1f - iterationProgress) * barBG.fillAmount;

            if(barBG.fillAmount <= 0f) {
                barBG.fillAmount = 0f;
            }
            if(bar.fillAmount <= 0f) {
                bar.fillAmount = 0f;
            }
        }

        private bool SpawnPiece() {
            // Checks CanMove again before spawning, and returns whether the strategy produced a
            // piece.
            if(gamePlayStrategy.CanMove()) {
                TilePieceItem tilePiece = gamePlayStrategy.DoSpawnSurvivalPiece();
                return tilePiece != null;
            }

            return false;
        }
    }
}

/*
 * Drives the survival mode's spawn clock. While a game runs, a countdown ticks on each unpaused
 * frame; when it expires and the strategy allows a move, a new piece is spawned and the next
 * interval is made slightly shorter. InitializeGame must come before StartGame, since Update does
 * nothing until both have set their flags. The heartbeat animation restarts at each spawn with a
 * speed that matches the interval, and its animation events play heartbeat sounds pitched the same
 * way.
 */
using Lantavik.ZombieGame;
using UnityEngine;
using UnityEngine.UI;

namespace Lantavik.ZombieGame
{
    public class SurvivalHeart : MonoBehaviour
    {
        [Header("References --------")]
        public Animator animator;

        public Text movementsAllowed;

        [Header("Do not set --------")]
        public GamePlayStrategySurvival gamePlayStrategy;
        public bool initialized;
        public bool awake;
        public bool gameStarted;

        [Header("Debug --------")]
        [Header("Settings --------")]
        public float timeBase = 1;
        public float timeMin = .4f;
        public float timeReductionPerIteration = 0.005f;

        public float currentTimeIteration;
        public float currentTimeRemaining;
        public int numIterations;
        public float iterationProgress;
        public float speed;

        public void Awake()
        {
            awake = true;
        }

        public void InitializeGame(GamePlayStrategySurvival gamePlayStrategy)
        {
            if (!awake) Awake();
            this.gamePlayStrategy = gamePlayStrategy;
            initialized = true;
            gameStarted = false;
        }

        public void StartGame()
        {
            gameStarted = true;
            numIterations = 0;
            currentTimeIteration = timeBase;
            currentTimeRemaining = timeBase;
            iterationProgress = 0;
            UpdateUI();
        }

        public void EndGame()
        {
            gameStarted = false;
        }

        private void Update()
        {
            if (initialized && gameStarted && isActiveAndEnabled && Time.timeScale > 0)
            {
                currentTimeRemaining -= Time.deltaTime;

                // If the strategy refuses the move, the countdown stays at or below zero and the
                // check repeats on every later frame until a move is allowed.
                if (currentTimeRemaining <= 0)
                {
                    if (gamePlayStrategy.CanMove(false))
                    {
                        numIterations++;
                        // With the defaults 1, 0.005 and 0.4, the intervals run 0.995, 0.99 and so
                        // on, reaching the 0.4 floor after about 120 spawns, where speed is 2.5.
                        currentTimeIteration -= timeReductionPerIteration;

                        if (currentTimeIteration < timeMin) currentTimeIteration = timeMin;

                        currentTimeRemaining = currentTimeIteration;
                        speed = 1 / currentTimeRemaining;
                        SpawnPiece();
                    }
                }

                // Fraction of the current interval already elapsed; for example, an interval of
                // 0.8 with 0.2 left gives 0.75.
                iterationProgress = (currentTimeIteration - currentTimeRemaining) / currentTimeIteration;
                UpdateUI();
            }
        }

        private void UpdateUI()
        {
        }
        

        /// <summary>
        /// Called by named animation events. Each beat's sound takes the same pitch as the animator
        /// speed, so audio and animation keep the same tempo.
        /// </summary>
        public void AnimationEvent(string ev)
        {
            if (ev == "systole")
            {
                AudioSource heartbeatSound = GameManager.instance.audioManager
                    .PlaySound("heartbeat_systole");
                if (heartbeatSound != null) heartbeatSound.pitch = speed;
            }

            if (ev == "diastole")
            {
                AudioSource heartbeatSound = GameManager.instance.audioManager
                    .PlaySound("heartbeat_diastole");
                if (heartbeatSound != null) heartbeatSound.pitch = speed;
            }
        }

        private bool SpawnPiece()
        {
            animator.SetFloat("speed", speed);
            animator.Play("SurvivalHeartHeartbeat", 0, 0);

            if (gamePlayStrategy.CanMove(false))
            {
                var tilePieceItem = gamePlayStrategy.DoSpawnSurvivalPiece();

                return tilePieceItem != null;
            }

            return false;
        }

        public void SetMovementsAllowed(int amount)
        {
            animator.SetInteger("movementsAllowed", amount);
            movementsAllowed.text = $"{amount}";
        }
    }
}

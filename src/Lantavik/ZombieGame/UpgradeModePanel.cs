/*
 * Provides a button that toggles upgrade mode on the GamePlayStrategy and tells its Animator
 * whether any tile has an upgrade ready. While enabled, a coroutine checks every half second, once
 * the game has started. If the board can move, it sets available from the tiles' pieces. It also
 * ends upgrade mode when nothing is available. InitializeGame passes the strategy on to the
 * upgrade modal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace Lantavik.ZombieGame
{
    public class UpgradeModePanel : MonoBehaviour
    {
        [Header("Debug --------")]

        [Header("Settings --------")]

        [Header("References --------")]
        public RectTransform container;
        public UpgradeModeModal upgradeModal;

        [Header("Do not set --------")]
        public GameManager gameManager;
        public GamePlayStrategy gamePlayStrategy;
        Animator animator;
        public bool initialized;

        public bool available;

        public void Start()
        {
            animator = GetComponent<Animator>();

            if (!initialized)
            {
                gameManager = GameManager.instance;
                initialized = true;
            }
        }

        private void OnEnable()
        {
            // OnEnable runs before Start, so calling Start here sets the animator before Update
            // first uses it; the initialized flag limits the GameManager lookup to once.
            Start();

            StartCoroutine("CheckAvailableCoroutine");
        }

        public void InitializeGame(GamePlayStrategy gamePlayStrategy)
        {
            this.gamePlayStrategy = gamePlayStrategy;

            upgradeModal.InitializeGame(gamePlayStrategy, this);
        }

        public void StartGameGO()
        {
        }

        public void OnClick()
        {
            if (!gamePlayStrategy.inUpgradeMode && available)
            {
                // UpgradeModeStart can leave the mode off, so the punch-scale feedback plays only
                // if the mode actually turned on.
                gamePlayStrategy.UpgradeModeStart();

                if (gamePlayStrategy.inUpgradeMode)
                {
                    container.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10, 1f);
                }
            }
            else
            {
                // Any click while in upgrade mode, or while no upgrade is available, ends the
                // mode.
                gamePlayStrategy.UpgradeModeEnd();
            }
        }

        public void Update()
        {
            if (isActiveAndEnabled)
            {
                animator.SetBool("available", available);
                animator.SetBool("active", gamePlayStrategy.inUpgradeMode);
            }
        }

        private IEnumerator CheckAvailableCoroutine()
        {
            while(true)
            {
                if (initialized && gamePlayStrategy != null && gamePlayStrategy.gamePlayManager.gameStartedGO)
                {
                    // available is recomputed only when CanMove(false) is true; otherwise it keeps
                    // its last value.
                    if (gamePlayStrategy.CanMove(false))
                    {
                        bool automaticUpgradeAvailable = false;
                        foreach (TileItem tileItem in gamePlayStrategy.tileManager.tiles)
                        {
                            if (tileItem.currentPieceItem != null && tileItem.currentPieceItem.upgradeAvailable)
                            {
                                automaticUpgradeAvailable = true;
                                break;
                            }
                        }

                        available = automaticUpgradeAvailable;
                    }

                    // leave upgrade mode when no upgrade is available
                    if (gamePlayStrategy.inUpgradeMode && !available)
                    {
                        gamePlayStrategy.UpgradeModeEnd();
                    }
                }

                // Scaled-time wait, so the check is suspended while timeScale is 0.
                yield return new WaitForSeconds(0.5f); // half-second interval checks
            }
        }
    }
}

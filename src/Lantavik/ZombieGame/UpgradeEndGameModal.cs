/*
 * Shows a modal that freezes game time and offers two choices, starting upgrade mode or ending the
 * game, both forwarded to the GamePlayStrategy passed to InitializeGame. Open and Close drive
 * opposing Animator triggers. Both check initialized and isOpen, so a repeated call does nothing.
 * InitializeGame must run before Open, and it calls Awake itself if Unity has not done so yet.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lantavik.ZombieGame
{
    public class UpgradeEndGameModal : MonoBehaviour
    {
        [Header("Debug --------")]

        [Header("Settings --------")]

        [Header("References --------")]
        public RectTransform container;
        public RectTransform overlay;
        public Animator animator;

        [Header("Do not set --------")]
        public GamePlayStrategy gamePlayStrategy;
        public bool initialized;
        public bool awake;

        public bool isOpen;
        /// <summary>
        /// Time scale saved by Open and restored by Close.
        /// </summary>
        public float prevTimeScale;

        public void Awake()
        {
            awake = true;

            // initially not shown
            container.gameObject.SetActive(false);
            overlay.gameObject.SetActive(false);
        }

        public void InitializeGame(GamePlayStrategy gamePlayStrategy)
        {
            // Lets InitializeGame run before Unity's Awake while still hiding the panels first.
            if (!awake) Awake();

            this.gamePlayStrategy = gamePlayStrategy;
            initialized = true;

            // Does nothing on first initialisation, because isOpen starts false.
            Close();
        }

        public void Open()
        {
            if (initialized && !isOpen)
            {
                isOpen = true;

                prevTimeScale = Time.timeScale;
                Time.timeScale = 0f;

                // Clearing the opposite trigger keeps a pending Close from firing after this Open.
                animator.ResetTrigger("Close");
                animator.SetTrigger("Open");
            }
        }

        public void Close()
        {
            if (initialized && isOpen)
            {
                isOpen = false;

                animator.ResetTrigger("Open");
                animator.SetTrigger("Close");

                Time.timeScale = prevTimeScale;
            }
        }

        public void DoUpgrade()
        {
            if (initialized && isOpen)
            {
                // Close runs first, so time scale is restored before the strategy acts.
                Close();

                gamePlayStrategy.UpgradeModeStart();
            }
        }

        public void DoEndGame()
        {
            if (initialized && isOpen)
            {
                Close();

                gamePlayStrategy.DoEndGame();
            }
        }
    }
}

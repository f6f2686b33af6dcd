/*
 * Drives one tappable arrow on the play field. A GamePlayStrategy hands it an index and itself
 * through InitializeGame, and the arrow then mirrors each game phase (initialize, start, go, end)
 * as Animator triggers while tracking whether it is currently available. A tap released over its
 * collider asks the strategy whether a move is allowed and, if so, submits a new movement in the
 * arrow's direction. Each animator call is skipped while the object is inactive or disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Lantavik.ZombieGame
{
    public class Arrow : MonoBehaviour
    {
        [Header("References --------")]
        public Animator animator;
        public GameObject arrowSprite;

        [Header("Do not set --------")]

        public bool available = false;
        public GamePlayStrategy gamePlayStrategy;
        public GameManager gameManager;
        public int idx;

        [Header("Settings --------")]
        public Movement movement = Movement.Top();



        /// <summary>
        /// Availability is reset to false first. Any leftover InitializeGamePost and StartGameGO
        /// triggers are cleared before InitializeGame fires, so a trigger queued in a previous
        /// round cannot push the animator ahead.
        /// </summary>
        public void InitializeGame(GamePlayStrategy gamePlayStrategy, int idx)
        {
            this.gamePlayStrategy = gamePlayStrategy;
            this.gameManager = gamePlayStrategy.gamePlayManager.gameManager;
            this.idx = idx;
            available = false;

            SetAvailable(available);

            if (isActiveAndEnabled)
            {
                animator.ResetTrigger("InitializeGamePost");
                animator.ResetTrigger("StartGameGO");
                animator.SetTrigger("InitializeGame");
            }
        }

        public void InitializeGamePost()
        {
            if (isActiveAndEnabled)
            {
                animator.SetTrigger("InitializeGamePost");

            }
        }


        public void StartGame()
        {
            if (isActiveAndEnabled)
            {
                animator.ResetTrigger("InitializeGamePost");
                animator.ResetTrigger("StartGameGO");
                animator.SetTrigger("StartGame");
            }
        }

        public void StartGameReady()
        {
            
        }


        public void StartGameGO()
        {
            if (isActiveAndEnabled)
            {
                animator.SetTrigger("StartGameGO");
            }
        }



        public void EndGame()
        {
            if (isActiveAndEnabled)
            {
                animator.SetTrigger("EndGame");
            }
        }

        public void EndGamePost()
        {
            
        }

        /// <summary>
        /// The flag is stored even when the animator is missing or the object is inactive; only the
        /// animator bool is skipped then.
        /// </summary>
        public void SetAvailable(bool available)
        {
            this.available = available;
            if (animator != null && this.isActiveAndEnabled)
                animator.SetBool("available", available);
        }

        /// <summary>
        /// Unity calls this only when both the press and the release land on this object's
        /// collider.
        /// </summary>
        public void OnMouseUpAsButton()
        {

            if (gamePlayStrategy.CanMove(true))
            {
                // A fresh movement of the arrow's type: the arrow's own one is marked simulated by
                // the end-of-game checks and would keep the counters of earlier taps.
                Movement tapMovement = movement.type == Movement.Type.Top ? Movement.Top()
                    : movement.type == Movement.Type.Bottom ? Movement.Bottom()
                    : movement.type == Movement.Type.Left ? Movement.Left()
                    : Movement.Right();
                gamePlayStrategy.Move(tapMovement, false);
            }

        }

        public void DoPunch()
        {
            // Punches the sprite's scale by half its size over 0.2 seconds with two oscillations;
            // DOTween brings it back to its starting scale afterwards.
            arrowSprite.transform.DOPunchScale(Vector3.one * 0.5f, 0.2f, 2);
        }
    }

    
    
}

/*
 * Runs a popup that offers coins for a rewarded video and pauses the game while it is open.
 * Opening sets Time.timeScale to 0 and scales the popup in; closing sets it back to 1 and scales
 * it out. Both tweens run on unscaled time so they still play during the pause. Show and hide
 * calls are dropped while a scale tween is running or when the modal is already in the requested
 * state. When a video completes, the modal closes and asks the coins panel to grant its reward,
 * with the coins flying from the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lantavik.ZombieGame
{
    public class ModalVideo : MonoBehaviour
    {
        public PlayerCoinsPanel panelCoins;
        public Text videoCoinsText;

        /// <summary>
        /// Tracks open or closed; it is set before the scale tween starts, and the background
        /// object is kept in step with it.
        /// </summary>
        public bool isOpen;
        public bool closeOnEsc = true;

        [SerializeField] public GameObject bgImage;
        [SerializeField] public RectTransform popupRect;
        [SerializeField] public float time = 0.25f;

        public GameObject contentMobile;
        public GameObject contentWeb;

        public UnityEvent onShow;
        public UnityEvent onHide;

        [Header("Do not set --------")]

        public GameManager gameManager;

        private Tween scaleTween;

        private void Awake()
        {
            gameManager = GameManager.instance;
        }

        protected void Start()
        {
            if (videoCoinsText != null)
            {
                // string.Format fills a {0} placeholder in the label's own text with the panel's
                // reward amount.
                videoCoinsText.text = string.Format(videoCoinsText.text, panelCoins.getMoreCoinsAmount);
            }

            // The popup starts at zero scale, so ShowModal's tween grows it from nothing.
            popupRect.localScale = new Vector3(0, 0, 0);
            bgImage.SetActive(isOpen);
        }

        public void OpenModal()
        {
            // Opening from the menu always shows the mobile content and hides the web content.
            contentMobile.SetActive(true);
            contentWeb.SetActive(false);

            if (videoCoinsText != null)
            {
                videoCoinsText.text = string.Format(videoCoinsText.text, panelCoins.getMoreCoinsAmount);
            }

            ShowModal();
        }

        public void CloseModal()
        {
            gameManager.audioManager.PlaySoundButton();

            HideModal();
        }

        public void OnGetCoinsVideoClick()
        {
            gameManager.audioManager.PlaySoundButton();

            // With no video ready, the button just closes the popup and grants nothing.
            if (Ads.IsRewardedVideoAvailable())
            {
                Ads.ShowRewardedVideoAd(OnAddCoinsVideoToUserOK);
            }
            else
            {
                CloseModal();
            }
        }

        protected void OnAddCoinsVideoToUserOK()
        {
            CloseModal();

            // Every coin of this run flies from the popup; the panel resets the origin when the
            // run ends.
            panelCoins.SetCoinsOriginTransform(popupRect);
            panelCoins.DoAddMoreCoins();
        }

        private void ShowModal(bool invokeOnComplete = true)
        {
            // Calls made during a running scale tween, or while already open, are dropped and
            // leave the time scale as it is.
            if ((scaleTween != null && scaleTween.IsPlaying()) || isOpen)
            {
                return;
            }

            // Pauses scaled-time gameplay until HideModal sets the scale back to 1.
            Time.timeScale = 0;

            isOpen = true;
            bgImage.SetActive(isOpen);

            gameManager.audioManager.PlaySound("modalOpen");

            scaleTween = popupRect.DOScale(Vector3.one, time);
            // SetUpdate(true) runs the tween on unscaled time; under timeScale 0 it would
            // otherwise never progress, and onShow would never fire.
            scaleTween.OnComplete(() =>
            {
                if (invokeOnComplete)
                    onShow.Invoke();
            }).SetUpdate(true);
        }

        private void HideModal(bool invokeOnComplete = true)
        {
            if ((scaleTween != null && scaleTween.IsPlaying()) || !isOpen)
            {
                return;
            }

            // Restores normal time before the popup has finished scaling out.
            Time.timeScale = 1;

            isOpen = false;
            bgImage.SetActive(isOpen);
            scaleTween = popupRect.DOScale(Vector3.zero, time);
            scaleTween.OnComplete(() =>
            {
                if (invokeOnComplete)
                    onHide.Invoke();
            }).SetUpdate(true);
        }

		public void OnPlayStoreClick() {
			// Opens the store page URL held in the game config.
			CUtils.OpenUrl (gameManager.gameConfig.gameUrlPlayStore);
		}

		public void OnAppStoreClick() {
			CUtils.OpenUrl (gameManager.gameConfig.gameUrlAppStore);
		}
    }
}

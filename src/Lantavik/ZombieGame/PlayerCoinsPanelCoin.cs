/*
 * Animates one flying coin for the coins panel. Initialize stores the amount and type, sizes the
 * coin by amount, and destroys it at once when the amount is not positive. TravelTo moves it to a
 * destination on unscaled time, bending the path sideways and fading and scaling it in and out. It
 * reports the mid and almost points to the panel's callbacks, then calls the final callback and
 * destroys the coin. Start repeats the non-positive check one second after the coin is created.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lantavik.ZombieGame
{
    public class PlayerCoinsPanelCoin : MonoBehaviour
    {
        [Header("Debug --------")]

        [Header("Settings --------")]

        [Header("References --------")]

        public Image coinImage;

        public GameObject multiCoinImage;

        public Text coinText;

        public RectTransform container;

        [Header("Do not set --------")]

        public int type;

        public PlayerCoinsPanel coinsPanel;

        public int amount = 1;

        public void Start()
        {
            Invoke("DoDestroyIfNoAmount", 1f);
        }

        /// <summary>
        /// Returns true when the coin was destroyed, so Initialize skips its visual setup.
        /// </summary>
        public bool DoDestroyIfNoAmount()
        {
            if (amount <= 0)
            {
                DestroyImmediate(gameObject);
                return true;
            }

            return false;
        }

        public void Initialize(PlayerCoinsPanel coinsPanel, int type, int amount)
        {
            this.coinsPanel = coinsPanel;
            this.amount = amount;
            this.type = type;

            if (!DoDestroyIfNoAmount())
            {
                // Gives each coin a random tilt between −25 and 25 degrees.
                coinImage.transform.Rotate(Vector3.back * Random.Range(-25f, 25f));

                coinText.text = "+" + amount;

                if (amount == 1)
                {
                    // A single coin shows no "+1" label.
                    coinText.gameObject.SetActive(false);
                }

                // Scale grows with amount, e.g. 33 falls in the 25 bucket and gets 0.95; an amount
                // of 1 also hides the multi-coin image and gets 0.5.
                if (amount >= 150)
                {
                    container.transform.localScale = Vector3.one * 1.4f;
                }
                else if (amount >= 100)
                {
                    container.transform.localScale = Vector3.one * 1.2f;
                }
                else if (amount >= 50)
                {
                    container.transform.localScale = Vector3.one * 1f;
                }
                else if (amount >= 25)
                {
                    container.transform.localScale = Vector3.one * 0.95f;
                }
                else if (amount >= 10)
                {
                    container.transform.localScale = Vector3.one * 0.9f;
                }
                else if (amount >= 5)
                {
                    container.transform.localScale = Vector3.one * 0.75f;
                }
                else if (amount >= 2)
                {
                    container.transform.localScale = Vector3.one * 0.6f;
                }
                else
                {
                    multiCoinImage.SetActive(false);
                    container.transform.localScale = Vector3.one * 0.5f;
                }
            }
        }

        public void TravelTo(Vector3 destination, float duration, UnityAction<PlayerCoinsPanelCoin> almostCallback, UnityAction<PlayerCoinsPanelCoin> midCallback, UnityAction<PlayerCoinsPanelCoin> callback)
        {
            var moveTween = transform.DOMove(destination, duration).SetEase(Ease.OutSine).SetUpdate(true);

            var almostArrivedDone = false;
            var midArrivedDone = false;

            // Taken before the tween moves anything, so it spans the whole flight from start to
            // destination.
            Vector3 diff = destination - transform.position;

            float[] clockwiseAngles = { -90f };
            float[] perpendicularDistances = { 5f, 10f, 15f, 20f };

            // The angle array holds one value, so the flight vector is always turned −90° about z
            // into a sideways direction, scaled by a random 5, 10, 15 or 20.
            Quaternion rot = Quaternion.Euler(0, 0, clockwiseAngles[Random.Range(0, clockwiseAngles.Length)]);
            Vector3 perpendicular = rot * diff;
            float perpendicularDistance = perpendicularDistances[Random.Range(0, perpendicularDistances.Length)];

            moveTween.OnComplete(() =>
            {
                callback(this);
                Destroy(this.gameObject);
            });

            // The container's starting local position, which the sideways offset is measured from.
            var containerOriginalPosition = container.localPosition;

            moveTween.OnUpdate(() =>
            {
                float pct = moveTween.position / duration;

                // After the midpoint pct runs backward, so the offset swells and then shrinks:
                // Lerp clamps pct*2, so 25% and 75% both give half the offset.
                if (midArrivedDone) pct = 1 - pct;

                var newLocalPosition = Vector3.Lerp(containerOriginalPosition, perpendicular * perpendicularDistance + containerOriginalPosition, pct * 2);
                // Eases 10% of the way toward the target each update, which smooths the curve.
                container.localPosition = Vector3.Lerp(container.localPosition, newLocalPosition, 0.1f);

                // Each callback fires once: mid after half the flight, almost after 80%; position
                // is in seconds.
                if (moveTween.position / duration > 0.5f && !midArrivedDone)
                {
                    midArrivedDone = true;
                    midCallback(this);
                }

                if (moveTween.position / duration > 0.8f && !almostArrivedDone)
                {
                    almostArrivedDone = true;
                    almostCallback(this);
                }
            });

            // The first quarter grows the coin from half size and fades it in; the last two tweens
            // reverse this over the final quarter, e.g. starting 0.5625 s into a 0.75 s flight.
            transform.DOScale(transform.localScale / 2, duration / 4).SetEase(Ease.InOutSine).From().SetUpdate(true);
            GetComponent<CanvasGroup>().DOFade(0f, duration / 4).From().SetUpdate(true);
            GetComponent<CanvasGroup>().DOFade(0f, duration / 4).SetDelay(duration - duration / 4).SetUpdate(true);
            transform.DOScale(transform.localScale / 2, duration / 4).SetEase(Ease.InOutSine).SetDelay(duration - duration / 4).SetUpdate(true);

            // The coin image turns 30 degrees in a random direction over the whole flight.
            coinImage.GetComponent<RectTransform>().DORotate(Vector3.back * 30 * (Random.Range(0, 2) == 1 ? 1 : -1), duration).SetEase(Ease.InOutSine).SetUpdate(true);
        }
    }
}

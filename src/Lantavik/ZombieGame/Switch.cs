/*
 * A two-state UI toggle: each click plays the sound for the state being entered, swaps which of
 * two images is visible, and raises an optional callback. Awake finds the button and game manager,
 * then Start routes the click to this component. Initialize applies the current switchedOn value
 * without playing a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lantavik.ZombieGame
{
    public class Switch : MonoBehaviour
    {
        [Header("Components ------------")]
        public GameObject onImage;
        public GameObject offImage;
        public string switchOnSound;
        public string switchOffSound;

        [Header("DO NOT SET")]
        public Button button;
        public GameManager gameManager;

        public bool switchedOn;
        public bool prevSwitchedOn;

        public UnityAction onSwitchOn;
        public UnityAction onSwitchOff;

        private void Awake()
        {
            button = GetComponentInChildren<Button>();

            gameManager = GameManager.instance;
        }

        private void Start()
        {
            // Clearing first leaves this handler as the button's only click listener.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(onClick);
        }

        void onClick()
        {
            // Pressing while on plays switchOffSound, the sound of the state being entered.
            if(switchedOn)
            {
                gameManager.audioManager.PlaySound(switchOffSound, false);
                DoSwitchOff();
            }
            else
            {
                gameManager.audioManager.PlaySound(switchOnSound, false);
                DoSwitchOn();
            }
        }

        void DoSwitchOn()
        {
            switchedOn = true;
            prevSwitchedOn = true;
            onImage.SetActive(true);
            offImage.SetActive(false);

            // Callbacks are optional, so a switch with no subscribers still toggles.
            if(onSwitchOn != null)
            {
                onSwitchOn.Invoke();
            }
        }

        void DoSwitchOff()
        {
            switchedOn = false;
            prevSwitchedOn = false;
            offImage.SetActive(true);
            onImage.SetActive(false);

            if (onSwitchOff != null)
            {
                onSwitchOff.Invoke();
            }
        }

        /// <summary>
        /// Fires the matching callback too, so attach subscribers before calling.
        /// </summary>
        public void Initialize()
        {
            if (switchedOn)
            {
                DoSwitchOn();
            }
            else
            {
                DoSwitchOff();
            }
        }
    }
}

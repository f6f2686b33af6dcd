/*
 * Shows one achievement in a UI panel. SetAchievementInfo fills the icon and texts and marks the
 * display as set. Show reveals the content only once it is set. Hide conceals it and clears the
 * item, so a later Show does nothing until new info is given. Awake hides it, so the panel starts
 * empty.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Lantavik.ZombieGame
{
    public class AchievementDisplay : MonoBehaviour
    {
        public GameObject content;

        public Image icon;
        
        public Text title;
        
        public Text description;
        
        [Header("DO NOT SET")]
        public bool isSet = false;
        public AchievementItem currentAchItem;
        public bool isVisible = false;
        public string textLocked = string.Empty;

        private void Awake()
        {
            Hide();
        }

        public void Show()
        {
            if (isSet)
            {
                content.SetActive(true);
                isVisible = true;
            }
        }

        public void Hide()
        {
            content.SetActive(false);
            isVisible = false;
            currentAchItem = null;
            isSet = false;
        }

        void Start()
        {
        }

        public void SetAchievementInfo( AchievementItem achItem)
        {
            currentAchItem = achItem;
            isSet = true;
            // Completed items show their icon, title and description in upper case; locked ones
            // show the locked icon, textLocked as the title and no description.
            if (achItem.IsCompleted())
            {
                icon.sprite = achItem.icon;
                title.text = achItem.title.ToUpper();
                description.text = achItem.description.ToUpper();
            }
            else
            {
                icon.sprite = achItem.iconLocked;
                title.text = textLocked.ToUpper();
                description.text = string.Empty;
            }
        }

    }
}

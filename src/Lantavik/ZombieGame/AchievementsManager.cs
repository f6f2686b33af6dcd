/*
 * Holds the configured achievement assets and checks which locked ones now meet their stat rules.
 * Unlocked ones are recorded in PlayerPrefs under a key per uid. Awake restores each item's flag
 * from PlayerPrefs, so availableAchievements and GameManager.instance must be set before it runs.
 * Each unlock goes through UnlockAchievement, which updates the item, writes its key, raises
 * onAchievementUnlocked and sends an analytics event. The query methods filter the same array by
 * completed, enabled and stat name.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;

namespace Lantavik.ZombieGame
{
public class AchievementsManager : MonoBehaviour
{

    public bool debug = false;
    /// <summary>
    /// When set to true, the next Update writes every flag once and resets the toggle.
    /// </summary>
    public bool doPersistAllAchievements = false;
    [HideInInspector]
    public GameManager gameManager;
    public AchievementItem[] availableAchievements;
    /// <summary>
    /// Receives the unlocked item and whether the listener should show a notification for it.
    /// </summary>
    public UnityAction<AchievementItem,bool> onAchievementUnlocked;

    private void Awake()
    {
        this.gameManager = GameManager.instance;
        LoadUserAchievements();
    }

    private void Update()
    {
        if (this.doPersistAllAchievements)
        {
            doPersistAllAchievements = false;
            PersistAllAchievements();
        }
    }

    /// <summary>
    /// Only locked, enabled items that use statName are checked, so a change to one stat skips
    /// unrelated rules.
    /// </summary>
    public AchievementItem[] CheckAchievementsCompletionByStatName(string statName)
    {
        AchievementItem[] achList = this.GetLockedAchievements(statName);

        return this.CheckAchievementsCompletion(achList);
    }

    public AchievementItem[] CheckAllAchievementsCompletion()
    {
        AchievementItem[] achListEnabled = this.GetLockedAchievements();

        return this.CheckAchievementsCompletion(achListEnabled);
    }

    /// <summary>
    /// Returns only the items that came out true during this call, in array order.
    /// </summary>
    protected AchievementItem[] CheckAchievementsCompletion(AchievementItem[] achList)
    {
        List<AchievementItem> unlockedAchievements = new List<AchievementItem>();
        foreach (AchievementItem ach in achList)
        {
            bool result = this.UnlockAchievementAndNotify(ach);
            if (result)
            {
                unlockedAchievements.Add(ach);
                if (this.debug)
                {
                    Debug.Log("Achievement " + ach.uid + " unlocked");
                }
            }
        }

        return unlockedAchievements.ToArray();
    }

    protected bool UnlockAchievementAndNotify(AchievementItem achievementItem)
    {
        return this.UnlockAchievement(achievementItem, true, true);
    }

    protected bool UnlockAchievementWithoutNotifying(AchievementItem achievementItem)
    {
        return this.UnlockAchievement(achievementItem, true, false);
    }

    protected void UnlockAchievementWithoutCheck(AchievementItem achievementItem)
    {
        this.UnlockAchievement(achievementItem, false, true);
    }

    /// <summary>
    /// With check true the stat rule is evaluated. With check false completion is forced, and the
    /// result is true only if the item was not already complete.
    /// </summary>
    protected bool UnlockAchievement(AchievementItem achievementItem, bool check, bool notify)
    {
        bool result = false;
        if (check)
        {
            result = achievementItem.CheckCompletion();
        }
        else
        {
            result = achievementItem.CompleteWithoutCheck();
        }

        // Lists from GetLockedAchievements hold only incomplete items, so for them a true result
        // marks a new unlock.
        if (result)
        {
            // The key is written before the callback runs, so a listener that reads PlayerPrefs
            // already sees the unlock.
            this.PersistAchievement(achievementItem);
            if (onAchievementUnlocked != null)
            {
                onAchievementUnlocked(achievementItem, notify);
            }

            //analytics
            string customEventName = "ach-unlock";

            Dictionary<string, object> customEventData = new Dictionary<string, object>();
            customEventData.Add("ach-uid", achievementItem.uid);
            // One ach-unlock event carrying the uid is sent per unlock.
            Analytics.CustomEvent(customEventName, customEventData);
        }

        return result;
    }

    /// <summary>
    /// With enabled only enabled achievements are returned, so disabled ones never unlock; an
    /// empty statName means any stat.
    /// </summary>
    public AchievementItem[] GetLockedAchievements(string statName = "", bool enabled = true)
    {
        // Returns an empty array rather than null when nothing is configured.
        if(this.availableAchievements == null || this.availableAchievements.Length == 0)
        {
            return new List<AchievementItem>().ToArray();
        }

        // With statName "kills" and enabled true, an item is kept only if it is incomplete,
        // enabled and its stat equals "kills".
        AchievementItem[] achList = System.Array.FindAll(this.availableAchievements,
            ach => 
            (!ach.completed)
            && (enabled ? ach.enabled : true)
            && (statName != string.Empty ? ach.stat == statName : true)
            );

        return achList;
    }

    public AchievementItem[] GetUnlockedAchievements(string statName = "", bool enabled = true, bool randomize = false)
    {
        if (this.availableAchievements == null || this.availableAchievements.Length == 0)
        {
            return new List<AchievementItem>().ToArray();
        }

        AchievementItem[] achList = System.Array.FindAll(this.availableAchievements,
            ach =>
            (ach.completed)
            && (statName != string.Empty ? ach.stat == statName : true)
            );

        if (randomize)
        {
            // Each item gets a fresh random key, which shuffles the order; items with equal keys
            // keep their array order.
            achList = achList.OrderBy(ach => Random.Range(0, 9999)).ToArray();
        }

        return achList;
    }

    public AchievementItem[] GetAchievementsSorted()
    {
        if (this.availableAchievements == null || this.availableAchievements.Length == 0)
        {
            return new List<AchievementItem>().ToArray();
        }
        AchievementItem[] achList = System.Array.FindAll(this.availableAchievements,
            ach => 
             ach.enabled == true
        );

        // position sets the display order; items with equal positions keep their array order.
        return achList.OrderBy(ach => ach.position).ToArray();
    }

    public int GetTotalEnabledAchievements(bool onlyUnlocked = false)
    { 
        if (this.availableAchievements == null || this.availableAchievements.Length == 0)
        {
            return 0;
        }

        // With onlyUnlocked true this counts enabled completed items; otherwise it counts all
        // enabled ones.
        AchievementItem[] achList = System.Array.FindAll(this.availableAchievements,
            ach =>
            ach.enabled == true && (onlyUnlocked ? ach.completed == true : true)
        );

        return achList.Length;
    }

    public void PersistAchievement(AchievementItem achievementItem)
    {
        // The key is userAchievementKey followed by the uid, so two items with the same uid share
        // one key.
        string prefsKey = this.gameManager.gamePlayerPrefs.userAchievementKey + achievementItem.uid;
        // An incomplete item has its key deleted rather than set to 0; LoadUserAchievements treats
        // both the same.
        if (achievementItem.IsCompleted())
        {
            PlayerPrefs.SetInt(prefsKey, 1);
        }
        else if (PlayerPrefs.HasKey(prefsKey))
        {
            PlayerPrefs.DeleteKey(prefsKey);
        }
    }

    public void PersistAllAchievements()
    {
        foreach (AchievementItem achItem in this.availableAchievements)
        {
            this.PersistAchievement(achItem);
        }
    }

    public void ResetAllAchievements()
    {
        foreach (AchievementItem achItem in this.availableAchievements)
        {
            achItem.SetUncompleted();
            string prefsKey = this.gameManager.gamePlayerPrefs.userAchievementKey + achItem.uid;
            if (PlayerPrefs.HasKey(prefsKey))
            {
                PlayerPrefs.DeleteKey(prefsKey);
            }
        }
    }

    /// <summary>
    /// Each item's flag is overwritten from PlayerPrefs. A value of 1 means completed; any other
    /// value, or no key, means incomplete, whatever the asset held before.
    /// </summary>
    public void LoadUserAchievements()
    {
        foreach (AchievementItem achItem in this.availableAchievements)
        {
            string prefsKey = this.gameManager.gamePlayerPrefs.userAchievementKey + achItem.uid;
            if (PlayerPrefs.HasKey(prefsKey))
            {
                bool achValue = PlayerPrefs.GetInt(prefsKey) == 1;
                if (achValue)
                {
                    achItem.CompleteWithoutCheck();
                }
                else
                {
                    achItem.SetUncompleted();
                }
            }
            else
            {
                achItem.SetUncompleted();
            }
        }
    }

    public AchievementItem GetAchievementByUid(string uid)
    {
        // Returns the first item whose uid matches, or null if there is none.
        AchievementItem achItem = System.Array.Find(this.availableAchievements,
            ach => (ach.uid == uid)
        );
        return achItem;
    }

    public bool IsAchievementCompletedByUid(string uid)
    {
        AchievementItem achItem = this.GetAchievementByUid(uid);
        if(achItem != null)
        {
            return achItem.IsCompleted();
        }
        return false;
    }

    public bool IsArcadeModeAvailable()
    {
        // False when no item has this uid as well as when it is still locked.
        return IsAchievementCompletedByUid("unlock-arcade");
    }
}
}

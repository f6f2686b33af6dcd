/*
 * An achievement asset holds a completion flag and a rule that compares a named player stat with a
 * fixed value. CheckCompletion reads the stat by reflection from the game's player-prefs object
 * and sets completed once the rule holds. That method never clears the flag; only SetUncompleted
 * does. Saving the flag is left to the caller.
 */
using UnityEngine;
using System;

namespace Lantavik.ZombieGame
{
[System.Serializable]
[CreateAssetMenu(fileName = "AchievementItem", menuName = "ScriptableObject/New Achievement", order = 1)]
public class AchievementItem : ScriptableObject
{
    /// <summary>
    /// With none, CheckCompletion can never complete the item, because no switch case matches it.
    /// </summary>
    public enum Condition { none, more, more_eq, less, less_eq, eq};

    public bool completed;
    public int position;

    public Sprite icon;
    public Sprite iconLocked;
    public Sprite coffinIcon;

    [Header("Configuration ------------")]
    public string stat;
    public Condition condition;
    public int value;
    public bool enabled = true;
    public string uid = string.Empty;
    public string title = string.Empty;
    public string description = string.Empty;

    public bool IsCompleted()
    {
        return this.completed;
    }

    public bool CompleteWithoutCheck()
    {
        bool previousStatus = this.completed;
        this.completed = true;
        // True only on the change from incomplete to complete, so a second call reports false.
        return !previousStatus;
    }

    public void SetUncompleted()
    {
        this.completed = false;
    }

    public bool CheckCompletion()
    {
        // A completed item returns straight away and keeps its flag without the stat being read
        // again.
        if (IsCompleted())
        {
            return this.completed;
        }

        System.Type prefsType = GameManager.instance.gamePlayerPrefs.GetType();
        // The getter is found by the name stat; a stat of "kills" resolves get_kills. An unknown
        // stat gives null, and the item stays incomplete.
        System.Reflection.MethodInfo getMethod = prefsType.GetMethod("get_" + this.stat);
        if (getMethod != null)
        {
            // The cast expects the getter to return an int; any other return type throws here.
            int currentStatVal = (int)getMethod.Invoke(GameManager.instance.gamePlayerPrefs, null);
			switch (this.condition)
			{
				case Condition.eq:
					if (currentStatVal == this.value)
					{
						this.completed = true;
					}
					break;
				case Condition.more:
					if (currentStatVal > this.value)
					{
						this.completed = true;
					}
					break;
				case Condition.more_eq:
					// With value 10, a stat of 10 completes the item and 9 does not; with more, 10
					// would not.
					if (currentStatVal >= this.value)
					{
						this.completed = true;
					}
					break;
				case Condition.less:
					if (currentStatVal < this.value)
					{
						this.completed = true;
					}
					break;
				case Condition.less_eq:
					if (currentStatVal <= this.value)
					{
						this.completed = true;
					}
					break;
			}
        }
            
        return this.IsCompleted();
    }

}
}

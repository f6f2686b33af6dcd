/*
 * Persists player stats, best scores, unlocked avatars, player identity and settings in
 * PlayerPrefs, and each property reads or writes its key directly on every access. Most stat
 * setters then ask the achievements manager to recheck achievements for that stat, and schedule a
 * debounced onStatsUpdated event that Update fires once its deadline passes. Object-valued entries
 * are stored as JsonUtility JSON, so each getter returns a fresh copy, and changes persist only
 * when the object is assigned back. gameManager must be set, by Start or Initialize, before any of
 * those setters run.
 */
using LeChuckAPI.Api;
using UnityEngine;
using UnityEngine.Events;
using System; 
using System.Globalization;
using System.Collections.Generic;

namespace Lantavik.ZombieGame
{
	[Serializable]
	public class PlayerUnlockedAvatars
	{
		public List<int> unlockedAvatars = new List<int>();
	}

	[Serializable]
	public class Player
	{
		public bool initialized = false;
		public string hash = string.Empty;
		public string name = string.Empty;
		[NonSerialized]
		public UnityAction<Player> onSave;

		public string GetName()
		{
			if (name.Length <= 0)
			{
				return "unknown";
			}
			return name;
		}

		public void Initialize()
		{
			if (!initialized)
			{
				initialized = true;
				if (hash.Length <= 0)
				{
					// The hash joins the current tick count with an int from Range(1000, 9999),
					// which excludes the maximum, so the suffix is a four-digit number from 1000
					// to 9998.
					hash = DateTime.Now.Ticks.ToString() + "-" + UnityEngine.Random.Range(1000, 9999);
				}
			}
		}

		/// <summary>
		/// Save does something only for a Player obtained from GamePlayerPrefs.player, whose getter
		/// sets onSave to write the object back; onSave is NonSerialized, so a freshly parsed
		/// Player has none.
		/// </summary>
		public void Save()
		{
			if (onSave != null)
			{
				onSave.Invoke(this);
			}
		}
	}

	[Serializable]
	public class PlayerScore
	{
		public int score;
		public int movements;
		public int bestPiece;
		public int upgradesUsed;
		public int coinsSpent;
		public int playTime;
		public bool submittedToLeaderboard;
		public bool isBestScore;
		public string hash = string.Empty;
		[SerializeField]
		private string m_startDateTime = string.Empty;
		[SerializeField]
		private string m_endDateTime = string.Empty;
		public DateTime startDateTime
		{
			get
			{
				// An empty stored date reads as the current time; dates are stored in the
				// invariant culture's format, so a change of device culture still reads them.
				return this.m_startDateTime == string.Empty ? DateTime.Now : Convert.ToDateTime(this.m_startDateTime, CultureInfo.InvariantCulture);
			}
			set
			{
				this.m_startDateTime = value.ToString(CultureInfo.InvariantCulture);
			}
		}
		public DateTime endDateTime
		{
			get
			{
				return this.m_endDateTime == string.Empty ? DateTime.Now : Convert.ToDateTime(this.m_endDateTime, CultureInfo.InvariantCulture);
			}
			set
			{
				this.m_endDateTime = value.ToString(CultureInfo.InvariantCulture);
			}
		}
	}


	public class GamePlayerPrefs : MonoBehaviour
	{
		
		[Header("Debug -----------------")]
		public bool debugDeletePlayerPrefs;
		public bool debugPlayerPrefs;
		[HideInInspector] public GameManager gameManager;

		[HideInInspector] public string userAchievementKey = "userAch-";
		
		public UnityAction onStatsUpdated;

		/// <summary>
		/// Unscaled time at which the pending onStatsUpdated fires; 0 means nothing is pending.
		/// </summary>
		float flushStatsTime;
		void Awake()
		{
			ScheduleCheckAllAchievementsCompletion();
		}

		void Start()
		{
			gameManager = GameManager.instance;
		}

		void Update()
		{
			// Inspector toggle, consumed on the next frame: it wipes all PlayerPrefs and resets
			// achievements.
			if (debugDeletePlayerPrefs) 
			{
				debugDeletePlayerPrefs = false;
				DeleteAll();
				gameManager.achievementsManager.ResetAllAchievements();
			}
			
			
			// Fires onStatsUpdated once per pending deadline; for example, a stat written at
			// unscaled time 30 through OnStatsUpdatedDelayed flushes on the first frame after 40,
			// then flushStatsTime returns to 0.
			if (Time.unscaledTime > flushStatsTime && flushStatsTime > 0)
			{
				if (debugPlayerPrefs)
					Debug.Log("Flush updated stats");
				if (onStatsUpdated != null)
				{
					onStatsUpdated.Invoke();
				}
				flushStatsTime = 0;
			}
		}

		public void OnStatsUpdated()
		{
			// Schedules only when nothing is pending, so repeated updates don't push the deadline
			// back, and a pending 10 s deadline is not shortened by this 1 s one.
			if (flushStatsTime <= 0)
			{
				if (debugPlayerPrefs)
					Debug.Log("Stats updated");
				flushStatsTime = Time.unscaledTime + 1f;
			}
		}

		public void OnStatsUpdatedDelayed()
		{
			if (flushStatsTime <= 0)
			{
				if (debugPlayerPrefs)
					Debug.Log("Stats updated");
				flushStatsTime = Time.unscaledTime + 10f;
			}
		}
		
		public void DeleteAll() 
		{
			// Clears every PlayerPrefs key, not only the ones this class uses.
			PlayerPrefs.DeleteAll();
			if (debugPlayerPrefs) 
			{
				Debug.Log("Player prefs deleted");
			}
		}
		
		
		public void Initialize(GameManager gameManager)
		{
			this.gameManager = gameManager;
		}
		
		/// <summary>
		///  PlayerCoins
		/// </summary>
		public int playerCoins
		{
			get => PlayerPrefs.GetInt("playerCoins", 0);
			set
			{
				PlayerPrefs.SetInt("playerCoins", value);
				// Achievements are rechecked at once on every write, but listeners of
				// onStatsUpdated hear of it only after the 10 s delay.
				gameManager.achievementsManager.CheckAchievementsCompletionByStatName("playerCoins");
				OnStatsUpdatedDelayed();
			}
		}
    	public int totalPlayerCoinsLifetime
		{
			get => PlayerPrefs.GetInt("totalPlayerCoinsLifetime", 0);
			set
			{
				PlayerPrefs.SetInt("totalPlayerCoinsLifetime", value);
				gameManager.achievementsManager.CheckAchievementsCompletionByStatName("totalPlayerCoinsLifetime");
				OnStatsUpdatedDelayed();
			}
		}
        
	    public int totalMergesNormalLifetime
	    {
		    get => PlayerPrefs.GetInt("totalMergesNormalLifetime", 0);
		    set
		    {
			    PlayerPrefs.SetInt("totalMergesNormalLifetime", value);
			    gameManager.achievementsManager.CheckAchievementsCompletionByStatName("totalMergesNormalLifetime");
			    OnStatsUpdatedDelayed();
		    }
	    }
	    public int totalMergesSurvivalLifetime
	    {
		    get => PlayerPrefs.GetInt("totalMergesSurvivalLifetime", 0);
		    set
		    {
			    PlayerPrefs.SetInt("totalMergesSurvivalLifetime", value);
			    gameManager.achievementsManager.CheckAchievementsCompletionByStatName("totalMergesSurvivalLifetime");
			    OnStatsUpdatedDelayed();
		    }
	    }
	    
	    public int totalSpawnsNormalLifetime
	    {
		    get => PlayerPrefs.GetInt("totalSpawnsNormalLifetime", 0);
		    set
		    {
			    PlayerPrefs.SetInt("totalSpawnsNormalLifetime", value);
			    gameManager.achievementsManager.CheckAchievementsCompletionByStatName("totalSpawnsNormalLifetime");
			    OnStatsUpdatedDelayed();
		    }
	    }
	    public int totalSpawnsSurvivalLifetime
	    {
		    get => PlayerPrefs.GetInt("totalSpawnsSurvivalLifetime", 0);
		    set
		    {
			    PlayerPrefs.SetInt("totalSpawnsSurvivalLifetime", value);
			    gameManager.achievementsManager.CheckAchievementsCompletionByStatName("totalSpawnsSurvivalLifetime");
			    OnStatsUpdatedDelayed();
		    }
	    }

	    /// <summary>
	    /// PlayerBestScoreNormal
	    /// </summary>
		public PlayerScore playerBestScoreNormal
		{
			// When parsing gives null, a new zeroed PlayerScore stands in.
			get => (JsonUtility.FromJson<PlayerScore>(PlayerPrefs.GetString("playerBestScoreNormal_v2")) ?? new PlayerScore());
			set
			{
				// Stamps the passed object's hash with the current tick count before saving, so
				// the caller's instance changes too.
				value.hash = DateTime.Now.Ticks.ToString();
				PlayerPrefs.SetString("playerBestScoreNormal_v2", JsonUtility.ToJson(value));
				if (debugPlayerPrefs)
				{
					gameManager.DebugLog("PlayerPrefs playerBestScoreNormal write " + value.hash);
				}
				// Achievements are rechecked under the name playerBestPointsNormal, the derived
				// property below, not under the storage key.
				gameManager.achievementsManager.CheckAchievementsCompletionByStatName("playerBestPointsNormal");
				OnStatsUpdatedDelayed();
			}
		}
		
		public int playerBestPointsNormal
		{
			get => playerBestScoreNormal.score;
		}

		
		

		/// <summary>
		/// PlayerBestScoreSurvival
		/// </summary>
		public PlayerScore playerBestScoreSurvival
		{
			get => (JsonUtility.FromJson<PlayerScore>(PlayerPrefs.GetString("playerBestScoreSurvival_v2")) ?? new PlayerScore());
			set
			{
				value.hash = DateTime.Now.Ticks.ToString();
				PlayerPrefs.SetString("playerBestScoreSurvival_v2", JsonUtility.ToJson(value));
				if (debugPlayerPrefs)
				{
					gameManager.DebugLog("PlayerPrefs playerBestScoreSurvival write " + value.hash);
				}
				gameManager.achievementsManager.CheckAchievementsCompletionByStatName("playerBestPointsSurvival");
				OnStatsUpdatedDelayed();
			}
		}
		
		public int playerBestPointsSurvival
		{
			get => playerBestScoreSurvival.score;
		}

		/// <summary>
		///  Player
		/// </summary>
		public PlayerUnlockedAvatars playerUnlockedAvatars
		{
			get =>
				(JsonUtility.FromJson<PlayerUnlockedAvatars>(PlayerPrefs.GetString("playerUnlockedAvatars")) ??
				 new PlayerUnlockedAvatars());
			set
			{
				PlayerPrefs.SetString("playerUnlockedAvatars", JsonUtility.ToJson(value));
				if (debugPlayerPrefs)
				{
					gameManager.DebugLog("PlayerPrefs playerUnlockedAvatars write " + JsonUtility.ToJson(value));
				}
				// Only during a Normal-mode gameplay session does a write recheck avatar
				// achievements, schedule a stat flush and, when the LeChuck API is ready, push
				// playerBestUnlockedAvatar as a remote stat with an empty callback; otherwise the
				// list is only saved.
				if (gameManager.gameplayManager != null && 
				    gameManager.gameplayManager.strategy.strategyType == GamePlayStrategy.GamePlayStrategyType.Normal)
				{
					gameManager.achievementsManager.CheckAchievementsCompletionByStatName("playerBestUnlockedAvatar");
				
					OnStatsUpdatedDelayed();
					
					// update leaderboard score
					if (gameManager.IsLechuckApiReady())
					{
						gameManager.lechuck.api.putStat((StatPut put) => {
							}, gameManager.gameConfig.lechuckStatBestUnlockedAvatar
							, playerBestUnlockedAvatar, true);
					}
				}
			}
		}
		
		public PlayerUnlockedAvatars playerUnlockedAvatarsSurvival
		{
			get =>
				(JsonUtility.FromJson<PlayerUnlockedAvatars>(PlayerPrefs.GetString("playerUnlockedAvatarsSurvival")) ??
				 new PlayerUnlockedAvatars());
			set
			{
				// The survival avatar list is only stored; it triggers no achievement check or
				// stat flush.
				PlayerPrefs.SetString("playerUnlockedAvatarsSurvival", JsonUtility.ToJson(value));
				if (debugPlayerPrefs)
				{
					gameManager.DebugLog("PlayerPrefs Survival write " + JsonUtility.ToJson(value));
				}
			}
		}
		
		public  Player player {
			get {
				// Each read parses a new Player and attaches onSave, so calling Save writes it
				// back through this setter.
				Player data = JsonUtility.FromJson<Player>(PlayerPrefs.GetString("player")) ?? new Player();
				data.onSave = (savedPlayer) => {
					player = savedPlayer;
				};
				// A Player that was never initialized gets its hash generated here and is written
				// at once, so later reads return the same hash.
				if (!data.initialized) {
					data.Initialize();
					player = data;
				}
				return data;
			}
			set {
				PlayerPrefs.SetString("player", JsonUtility.ToJson(value));
				if (debugPlayerPrefs) {
					gameManager.DebugLog("PlayerPrefs player write " + value.hash);
				}
			}
		}

		public int playerBestUnlockedAvatar
		{
			get
			{
				// The best avatar is the highest number in the Normal-mode unlocked list.
				return Mathf.Max(playerUnlockedAvatars.unlockedAvatars.ToArray());
			}
		}

		/// <summary>
		/// Keeps overlapping schedule requests from stacking Invoke calls; cleared when the
		/// scheduled check runs.
		/// </summary>
		bool checkAllAchievementsCompletionScheduled = false;
		public void ScheduleCheckAllAchievementsCompletion()
		{
			if (!checkAllAchievementsCompletionScheduled)
			{
				checkAllAchievementsCompletionScheduled = true;
				// Awake calls this before Start sets gameManager, and the check runs 2 s later;
				// the delay counts scaled time, so it waits while Time.timeScale is 0.
				Invoke("CheckAllAchievementsCompletion", 2f);
			}
		}

		public void CheckAllAchievementsCompletion()
		{
			checkAllAchievementsCompletionScheduled = false;
			gameManager.achievementsManager.CheckAllAchievementsCompletion();
		}
		

		
		
		
		
		/// <summary>
		/// Music Setup
		/// </summary>
		public bool musicSetting
		{
			// Settings read as on when never written; any stored value other than 1 reads as off.
			get => PlayerPrefs.GetInt("musicSetting", 1) == 1;
			set => PlayerPrefs.SetInt("musicSetting", value ? 1 : 0);
		}
		
		/// <summary>
		/// Sounds Setup
		/// </summary>
		public bool soundsSetting
		{
			get => PlayerPrefs.GetInt("soundsSetting", 1) == 1;
			set => PlayerPrefs.SetInt("soundsSetting", value ? 1 : 0);
		}



		public bool vibrationSetting
		{
			get => PlayerPrefs.GetInt("vibrationSetting", 1) == 1;
			set => PlayerPrefs.SetInt("vibrationSetting", value ? 1 : 0);
		}

		/// <summary>
		/// Reward Chest countdown
		/// </summary>
		public DateTime? rewardChestCountdownEndTime
		{
			get
			{
				// An absent key reads as null; the stored text is parsed with the invariant
				// culture, matching how the setter writes it.
				if (PlayerPrefs.HasKey("rewardChestCountdownEndTime"))
				{
					var stringDate = PlayerPrefs.GetString("rewardChestCountdownEndTime");
					return DateTime.Parse(stringDate, CultureInfo.InvariantCulture);
				}
				else
				{
					return null;
				}
			}
			set
			{
				// Assigning null deletes the key, so the getter reads null again.
				if (!value.HasValue)
				{
					PlayerPrefs.DeleteKey("rewardChestCountdownEndTime");
					return;
				}
				var stringDate = value.Value.ToString(CultureInfo.InvariantCulture);
				PlayerPrefs.SetString("rewardChestCountdownEndTime", stringDate);
				
			}
		}
    }

}

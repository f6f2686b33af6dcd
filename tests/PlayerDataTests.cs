/*
 * Drives the booted game through scripted commands and direct calls to check several things:
 * achievements unlock from stats and are kept, settings switches and the audio manager follow
 * saved settings, ads keep their period and the disabled flag, player data and dates survive a
 * restart and a culture change, and the connectivity check flips at its intervals. Each test calls
 * Start to boot, then Run to send commands such as wait, click, set and call. It reads results
 * through Get, through Count over the logged lines, or through the GameManager singleton. Writing
 * PrefsPath before Start seeds saved values, and a second Start shows what a restart keeps.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using Lantavik.ZombieGame;
using UnityEngine;
using Xunit;
using C = Lantavik.ZombieGame.AchievementItem.Condition;

namespace Tests
{
    /// <summary>
    /// Achievements, settings, audio, ads, player data and the connectivity check.
    /// </summary>
    public class PlayerDataTests : HostTest
    {
        /// <summary>
        /// With 100 coins and a survival best of 250 already met at boot, two achievements unlock
        /// and are announced one per notification, three seconds apart, each with its own sound.
        /// </summary>
        [Fact]
        public void StatsUnlockAchievementsShownOneAtATimeAndOnTheWallAfterARestart()
        {
            // The survival best is itself a JSON string inside the prefs JSON, hence the escaped
            // inner quotes.
            File.WriteAllText(PrefsPath, "{\"playerCoins\": 100, \"playerBestScoreSurvival_v2\": \"{\\\"score\\\":250}\"}");
            Start();
            Run("wait 3");
            Assert.Equal("GRAVE ROBBER", Get("NotificationTitle.Text.text"));
            Run("wait 3");
            Assert.Equal("SURVIVOR", Get("NotificationTitle.Text.text"));
            Assert.Equal(2, Count("[audio] play newAchievement"));

            // After the restart the analytics unlock count is still two, so the reboot reads the
            // unlocks back instead of announcing them again.
            Start();
            Run("wait 3", "click DoorAchievements", "wait 1.5");

            Assert.Equal(2, Lines.Count(l => l.StartsWith("[analytics] ach-unlock")));
            var items = GameManager.instance.achievementsMenu.visualAchievementsParent.GetComponentsInChildren<AchievementVisualItem>();
            Assert.Equal(new[] { "coins-50", "avatar-spider", "best-normal-500", "best-survival-200" }, items.Select(i => i.achItem.uid));
            // isRight alternates by position, starting on the right side with the first item.
            Assert.Equal(new[] { true, false, true, false }, items.Select(i => i.isRight));
            // The coffin is active on exactly the two met items, coins-50 and best-survival-200,
            // and hidden on the two locked ones.
            Assert.Equal(new[] { true, false, false, true }, items.Select(i => i.coffinImage.gameObject.activeSelf));
            // Clicking the first item opens its detail with its title, and a second click on the
            // same item closes it.
            Run("click AchievementItem(Clone)");
            Assert.Equal("True|GRAVE ROBBER", Get("AchievementDisplayContent.activeSelf") + "|" + Get("AchievementTitle.Text.text"));
            Run("click AchievementItem(Clone)");
            Assert.Equal("False", Get("AchievementDisplayContent.activeSelf"));
        }

        /// <summary>
        /// Each case becomes one achievement, and the flag says whether the comparison of 50 coins
        /// against its value holds. For example, more with 49 unlocks because 50 &gt; 49, while
        /// more with 50 does not. A none condition never unlocks, a stat the prefs lack stays
        /// locked even at more_eq 0, and the last case is met but stays locked.
        /// </summary>
        [Fact]
        public void EachConditionComparesTheStatAndAnUnknownStatStaysLocked()
        {
            Start();
            var cases = new (string stat, C condition, int value, bool unlocks)[]
            {
                ("playerCoins", C.more, 49, true), ("playerCoins", C.more, 50, false),
                ("playerCoins", C.more_eq, 50, true), ("playerCoins", C.more_eq, 51, false),
                ("playerCoins", C.less, 51, true), ("playerCoins", C.less, 50, false),
                ("playerCoins", C.less_eq, 50, true), ("playerCoins", C.less_eq, 49, false),
                ("playerCoins", C.eq, 50, true), ("playerCoins", C.eq, 51, false),
                ("playerCoins", C.none, 50, false), ("playerGold", C.more_eq, 0, false), ("playerCoins", C.eq, 50, false),
            };
            AchievementsManager manager = GameManager.instance.achievementsManager;
            // Replacing the whole array means only these cases are checked, and their uids "case0"
            // onward become the PlayerPrefs key suffixes read below.
            manager.availableAchievements = cases.Select((c, i) =>
            {
                AchievementItem item = ScriptableObject.CreateInstance<AchievementItem>();
                (item.uid, item.stat, item.condition, item.value) = ("case" + i, c.stat, c.condition, c.value);
                return item;
            }).ToArray();
            manager.availableAchievements[^1].enabled = false; // the last case: met, but disabled

            GameManager.instance.gamePlayerPrefs.playerCoins = 50;
            manager.CheckAllAchievementsCompletion();

            Assert.Equal(cases.Select(c => c.unlocks), manager.availableAchievements.Select(a => a.completed));
            // An unlocked achievement is stored as 1 under userAch- plus its uid; a locked one
            // reads 0, the GetInt default for a missing key.
            Assert.Equal(cases.Select(c => c.unlocks ? 1 : 0), manager.availableAchievements.Select(a => PlayerPrefs.GetInt("userAch-" + a.uid)));
        }

        /// <summary>
        /// Sounds and vibration are saved off while music is absent from the prefs, and the
        /// switches show music on with the other two off.
        /// </summary>
        [Fact]
        public void SettingsSwitchesStartFromTheSavedSettingsAndApplyEachClick()
        {
            File.WriteAllText(PrefsPath, "{\"soundsSetting\": 0, \"vibrationSetting\": 0}");
            Start();
            Run("wait 3", "click DoorSettings", "wait 1.5");
            Assert.Equal("True False False", Get("MusicSwitch.Switch.switchedOn") + " " + Get("SoundSwitch.Switch.switchedOn") + " " + Get("VibrationSwitch.Switch.switchedOn"));
            // With sounds off, walking through the settings door plays no door sound.
            Assert.Equal(0, Count("[audio] play door1"));

            // The first vibrate runs with vibration on, and the second runs after vibration is
            // switched off again, so only one device vibration is expected.
            Run("click SoundSwitchButton", "click VibrationSwitchButton", "call GameManager.VibrationManager.Vibrate", "wait 3.5");
            // The image rests away from zero after the first shake, and this position shows that
            // the second vibrate, with vibration off, leaves the image unmoved.
            Vector3 shaken = GameHost.Find("VibrationImage").transform.localPosition;
            Run("click VibrationSwitchButton", "call GameManager.VibrationManager.Vibrate", "wait 1");

            Assert.Equal(1, Count("[audio] play switch_on"));
            Assert.Equal(1, Count("[audio] play switch_off"));
            Assert.Equal(1, Count("[device] vibrate"));
            Assert.NotEqual(Vector3.zero, shaken);
            Assert.Equal(shaken, GameHost.Find("VibrationImage").transform.localPosition);
            // The final saved state is sound on and vibration off.
            Assert.Equal((1, 0), (PlayerPrefs.GetInt("soundsSetting"), PlayerPrefs.GetInt("vibrationSetting")));
        }

        /// <summary>
        /// Switching music off stops the dungeon theme and silences its source. Switching it on
        /// plays the theme again, making two plays with the boot one, and saves musicSetting as 1.
        /// </summary>
        [Fact]
        public void TheMusicSwitchStopsTheThemesAndStartsTheMainMusic()
        {
            Start();
            Run("wait 3", "click DoorSettings", "wait 1.5", "click MusicSwitchButton", "wait 2.5");
            Assert.Equal(1, Count("[audio] stop dungeon_music"));
            Assert.False(GameManager.instance.audioManager.GetTheme("dungeon_music").source.isPlaying);

            Run("click MusicSwitchButton");

            Assert.Equal(2, Count("[audio] play dungeon_music"));
            Assert.Equal(1, PlayerPrefs.GetInt("musicSetting"));
        }

        /// <summary>
        /// The boot theme must have run for a while before a channel change is checked.
        /// </summary>
        [Fact]
        public void AThemeFadesOutTheChannelsThemeAndSoundsFollowTheSetting()
        {
            Start();
            Run("wait 3");
            AudioManager audio = GameManager.instance.audioManager;
            audio.PlayThemeInChannel("music_loose_best");
            // One second after the request the new theme has not started yet.
            Run("wait 1");
            Assert.Equal(0, Count("[audio] play music_loose_best"));
            Run("wait 1.5");
            audio.PlayThemeInChannel("music_loose_best");
            // By the second request the dungeon theme has been stopped once, the new theme has
            // played once, and the stopped theme's volume is back at 1.
            Assert.Equal(1, Count("[audio] stop dungeon_music"));
            Assert.Equal(1, Count("[audio] play music_loose_best"));
            Assert.Equal(1f, audio.GetTheme("dungeon_music").source.volume);

            // With sounds off, neither PlaySound nor PlaySoundOneShot plays, so each stone clip is
            // counted only from the second pair. TempMute(true) drops the listener to 0 and
            // TempMute(false) with sounds on restores 1, but TempMute(false) with sounds off keeps
            // it at 0.
            audio.SetSounds(false);
            audio.PlaySound("stone1");
            audio.PlaySoundOneShot("stone2");
            audio.TempMute(false);
            Assert.Equal(0f, AudioListener.volume);
            audio.SetSounds(true);
            audio.PlaySound("stone1");
            audio.PlaySoundOneShot("stone2");
            audio.TempMute(true);
            Assert.Equal(0f, AudioListener.volume);
            audio.TempMute(false);

            Assert.Equal(1f, AudioListener.volume);
            Assert.Equal(1, Count("[audio] play stone1"));
            Assert.Equal(1, Count("[audio] play stone2"));
        }

        /// <summary>
        /// In the editor, watching the video grants 50 coins at once and reports the total-earned
        /// stat a single time.
        /// </summary>
        [Fact]
        public void AdsKeepThePeriodGrantTheEditorRewardAndStayOffWhenDisabled()
        {
            Start();
            Run("wait 5", "click GetMoreCoins", "wait 1", "click WatchVideo", "wait 4");
            Assert.Equal("50", Get("CoinsText.Text.text"));
            Assert.Equal(1, Count("[lechuck] stat total-earned-coins 50"));

            // Before any stamp the period is open, so the first interstitial takes the not-loaded
            // path. Once show_ads is stamped, the second is skipped by the period. Both still run
            // their callback, and the banner stays unloaded.
            int callbacks = 0;
            Ads.ShowInterstitialAd(false, () => callbacks++);
            CUtils.SetActionTime("show_ads");
            Ads.ShowInterstitialAd(false, () => callbacks++);
            Ads.LoadBannerAd();
            Ads.ShowBannerAd();
            Assert.Equal(2, callbacks);
            Assert.Equal(1, Count("[log] Callback from not loaded"));
            Assert.Equal(1, Count("[log] FB: AD PERIOD skipped"));
            Assert.False(Ads.IsBannerAdLoaded());

            // With ads disabled only the +1 callbacks run, one each from the rewarded show, the
            // interstitial load's second callback and the interstitial show, taking the count from
            // 2 to 5. No +10 callback may run, and no rewarded video is reported as available.
            Run("set GameManager.GameConfig.adsEnabled false");
            Ads.LoadRewardedVideoAd(() => callbacks += 10, true);
            Ads.ShowRewardedVideoAd(() => callbacks++);
            Ads.LoadInterstitialAd(() => callbacks += 10, () => callbacks++);
            Ads.ShowInterstitialAd(true, () => callbacks++);
            Assert.Equal(5, callbacks);
            Assert.False(Ads.IsRewardedVideoAvailable());
        }

        /// <summary>
        /// An action never stamped is available, unless the third argument is false. After a stamp,
        /// a 180-second period blocks it and a zero period does not. A stamp stored as Unix seconds
        /// exactly 180 back passes the 180 check again.
        /// </summary>
        [Fact]
        public void AnActionWaitsItsPeriodAfterItsStamp()
        {
            Start();
            Assert.True(CUtils.IsActionAvailable("show_ads", 180));
            Assert.False(CUtils.IsActionAvailable("show_ads", 180, false));
            CUtils.SetActionTime("show_ads");
            Assert.False(CUtils.IsActionAvailable("show_ads", 180));
            Assert.True(CUtils.IsActionAvailable("show_ads", 0));
            PlayerPrefs.SetString("action_time_show_ads", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 180).ToString());
            Assert.True(CUtils.IsActionAvailable("show_ads", 180));
        }

        [Fact]
        public void PlayerDataIsReadBackAfterARestart()
        {
            Start();
            // The coins panel flag adds 50 and the chest claim another 50, giving the 100 checked
            // after the restart, and the sound switch saves sounds off.
            Run("wait 3", "set CoinsPanel.PlayerCoinsPanel.debugGive50Coins true", "click Chest", "wait 3", "click DoorSettings", "wait 1.5", "click SoundSwitchButton");
            GamePlayerPrefs prefs = GameManager.instance.gamePlayerPrefs;
            prefs.playerBestScoreNormal = new PlayerScore { score = 700 };
            prefs.playerBestScoreSurvival = new PlayerScore { score = 300 };
            prefs.playerUnlockedAvatars = new PlayerUnlockedAvatars { unlockedAvatars = { 2, 4, 8 } };
            Player player = prefs.player;
            player.name = "MORTIMER";
            // Save stores the renamed player, whose hash must come back unchanged after the
            // restart.
            player.Save();
            DateTime? chestEnd = prefs.rewardChestCountdownEndTime;

            Start();
            Run("wait 3");

            prefs = GameManager.instance.gamePlayerPrefs;
            Assert.Equal("100", Get("CoinsText.Text.text"));
            Assert.Equal((700, 300), (prefs.playerBestPointsNormal, prefs.playerBestPointsSurvival));
            Assert.Equal(new[] { 2, 4, 8 }, prefs.playerUnlockedAvatars.unlockedAvatars);
            // With avatars 2, 4 and 8 unlocked, the best unlocked avatar is read back as 8.
            Assert.Equal(8, prefs.playerBestUnlockedAvatar);
            Assert.Equal(("MORTIMER", player.hash), (prefs.player.name, prefs.player.hash));
            Assert.False(prefs.soundsSetting);
            Assert.NotNull(chestEnd);
            Assert.Equal(chestEnd, prefs.rewardChestCountdownEndTime);
            // The chest end kept from the first boot still shows just under five hours left.
            Assert.StartsWith("04 : 59 : 5", Get("ChestTime.Text.text"));
        }

        /// <summary>
        /// Values are written under en-US and read under de-DE, whose number and date formats
        /// differ, so the score's dates and the chest end must come back unchanged. Every score
        /// field returns, a hash is filled in, and the unset survival best reads 0.
        /// </summary>
        [Fact]
        public void ABestScoreAndTheChestEndKeepTheirDatesThroughThePlayerPrefsInAnotherCulture()
        {
            Start();
            GamePlayerPrefs prefs = GameManager.instance.gamePlayerPrefs;
            var start = new DateTime(2024, 3, 9, 21, 5, 7);
            CultureInfo culture = CultureInfo.CurrentCulture;
            PlayerScore read;
            DateTime? chestEnd;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                prefs.playerBestScoreNormal = new PlayerScore
                {
                    score = 1234, movements = 56, bestPiece = 128, upgradesUsed = 2, coinsSpent = 30, playTime = 95,
                    submittedToLeaderboard = true, isBestScore = true, startDateTime = start, endDateTime = start.AddMinutes(3)
                };
                prefs.rewardChestCountdownEndTime = start;

                CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // the device's language changed since
                read = prefs.playerBestScoreNormal;
                chestEnd = prefs.rewardChestCountdownEndTime;
            }
            finally
            {
                // Restoring the culture in finally keeps later code in the same process on the
                // original culture even if an assignment throws.
                CultureInfo.CurrentCulture = culture;
            }

            Assert.Equal((1234, 56, 128, 2, 30, 95, true, true), (read.score, read.movements, read.bestPiece, read.upgradesUsed, read.coinsSpent, read.playTime, read.submittedToLeaderboard, read.isBestScore));
            Assert.Equal((start, start.AddMinutes(3), start), (read.startDateTime, read.endDateTime, chestEnd));
            Assert.NotEqual(string.Empty, read.hash);
            Assert.Equal(0, prefs.playerBestScoreSurvival.score);

            // Setting the chest end to null stores no date, and it reads back as null.
            prefs.rewardChestCountdownEndTime = null;
            Assert.Null(prefs.rewardChestCountdownEndTime);
        }

        /// <summary>
        /// With a failing URL set one second after boot, the status is still connected at 59.5
        /// seconds and disconnected by 61, so the next check falls in that window. After the URL is
        /// restored, connection is seen again within four seconds.
        /// </summary>
        [Fact]
        public void TheConnectionIsCheckedAtItsIntervals()
        {
            Start();
            Run("wait 1");
            Assert.Equal("True", Get("GameManager.GameManager.isNetworkConnected"));
            string url = Get("GameManager.GameManager.checkConnectionUrl");

            Run("set GameManager.GameManager.checkConnectionUrl file:///nonexistent/crossdomain.xml", "wait 58.5");
            Assert.Equal("True", Get("GameManager.GameManager.isNetworkConnected"));
            Run("wait 1.5");
            Assert.Equal("False", Get("GameManager.GameManager.isNetworkConnected"));
            Run("set GameManager.GameManager.checkConnectionUrl " + url, "wait 1");
            Assert.Equal("False", Get("GameManager.GameManager.isNetworkConnected"));
            Run("wait 3");
            Assert.Equal("True", Get("GameManager.GameManager.isNetworkConnected"));
        }
    }
}

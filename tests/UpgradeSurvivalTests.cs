/*
 * Plays rounds through the round helpers to check the upgrade flow, survival beats and moves, the
 * pause menu, the video coins reward and the chest. Play enters a mode through its door, and Lay
 * places piece values by tile index. Value, Pieces and Tiles read the board back, while Run sends
 * taps, holds, keys, swipes and clicks, and Get reads component fields. The static properties
 * below resolve through GameManager each time they are read, so they follow the current round. An
 * open modal holds Time.timeScale at 0, so many checks pair the scale with a modal's state.
 */
using System.IO;
using System.Linq;
using Host;
using Lantavik.ZombieGame;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UpgradeSurvivalTests : RoundTest
    {
        /// <summary>
        /// The cast holds only for a round entered through the survival door.
        /// </summary>
        static GamePlayStrategySurvival Survival => (GamePlayStrategySurvival)Strategy;

        static UpgradeModeModal Modal => Strategy.upgradeModePanel.upgradeModal;

        static GamePlayerPrefs Prefs => GameManager.instance.gamePlayerPrefs;

        /// <summary>
        /// Tapping the 2 with 50 coins opens the upgrade modal and pauses. Paying turns the 2 into
        /// a 4, adds 4 to the score and leaves 40 coins, so a 2 costs 10. Holding the 4 shows a
        /// price of 15, and closing without paying keeps both the piece and the coins. A full board
        /// with no merges then offers the upgrade instead of ending at once.
        /// </summary>
        [Fact]
        public void ATappedOrHeldPieceIsPaidIntoTheNextTierAndWithNoMoveLeftTheUpgradeIsOffered()
        {
            Play("DoorNormal");
            Lay(2, 0, 0, 0, 0, 4);
            Run("set CoinsPanel.PlayerCoinsPanel.debugGive50Coins true", "wait 1", "tap Tile00", "wait 0.5");

            Assert.True(Strategy.upgradeModePanel.available);
            Assert.Equal((0f, "Open", true), (Time.timeScale, Get("UpgradeModal.Animator.currentState"), Modal.isOpen));
            // Before the first upgrade the modal also offers a close button, which the paid
            // upgrade no longer shows.
            Assert.Contains("UpgradePanel, Upgrade, UpgradeClose", Show());

            Run("click Upgrade", "wait 1");
            Assert.Equal((4, 4, 40, 1f), (Value(0), Strategy.score, Prefs.playerCoins, Time.timeScale));
            Assert.DoesNotContain("UpgradeClose", Show());

            Run("hold Tile11 15", "wait 0.5");
            Assert.Equal(("15", 0f), (Get("UpgradeCoins.Text.text"), Time.timeScale));
            Run("click UpgradeClose");
            Assert.Equal((4, 40, 1f), (Value(5), Prefs.playerCoins, Time.timeScale));

            Lay(2, 4, 2, 4, 4, 2, 4, 2, 2, 4, 2, 4, 4, 2, 4, 2);
            // Paused at once: the laid pieces take in the coins on real time before the scaled checks look.
            Run("click Pause", "wait 0.5", "click Resume", "wait 2");
            Assert.Equal((0f, "Open"), (Time.timeScale, Get("UpgradeEndGameModal.Animator.currentState")));
            Run("click UpgradeEndUpgrade", "wait 0.5");
            Assert.True(Strategy.inUpgradeMode);

            // Ending from the upgrade offer shows the submit panel with the score of 4 earned by
            // the earlier upgrade.
            Run("click UpgradePanel", "wait 2", "click UpgradeEndEnd", "wait 1");
            Assert.Equal(("ShowSubmit", "4"), (Get("EndPanel.Animator.currentState"), Get("EndScore.Text.text")));
        }

        /// <summary>
        /// A 2048 is the last tier, so tapping it opens nothing, a direct Open on it is refused as
        /// well, and time keeps running. With 9 coins, one short of the 10 a 2 needs, the modal
        /// shows not-enough and get-coins. The video adds 50 for 59, and the upgrade button appears
        /// while the modal stays open. At exactly 10 coins the upgrade is offered directly.
        /// </summary>
        [Fact]
        public void TheUpgradeModalOffersTheUpgradeFromTheRequiredCoinsElseTheVideoAndNothingForTheLastTier()
        {
            Play("DoorNormal");
            Lay(2, 2048);
            Prefs.playerCoins = 9;
            Run("tap Tile01", "wait 0.5");
            Modal.Open(Tiles[1], Tiles[1].currentPieceItem);
            Assert.Equal((false, false, 1f), (Modal.opening, Modal.isOpen, Time.timeScale));

            Run("tap Tile00", "wait 0.5");
            Assert.Equal((false, true, true), (Modal.upgradePieceButton.activeSelf, Modal.notEnoughCoins.activeSelf, Modal.getCoinsButton.activeSelf));

            Run("click GetCoins", "wait 1");
            Assert.Equal((59, true, 0f), (Prefs.playerCoins, Modal.upgradePieceButton.activeSelf, Time.timeScale));

            Run("click UpgradeClose");
            Prefs.playerCoins = 10;
            Run("tap Tile00", "wait 0.5");
            Assert.Equal((true, false), (Modal.upgradePieceButton.activeSelf, Modal.notEnoughCoins.activeSelf));
        }

        /// <summary>
        /// Two 2s merge left into a 4, and the heart's interval drops below its base as it
        /// quickens. Twenty more seconds of beats fill all 16 tiles and end the round. The score of
        /// 4 is then submitted, topped on the survival leaderboard and kept as the survival best.
        /// </summary>
        [Fact]
        public void SurvivalBeatsSpawnPiecesAndQuickenUntilTheFullBoardEndsTheRoundOnTheSurvivalBoard()
        {
            Play("DoorSurvival");
            SurvivalHeart heart = Survival.survivalHeart;
            Assert.Equal(GamePlayStrategy.GamePlayStrategyType.Survival, Strategy.strategyType);
            Lay(2, 2);
            // No move is granted until a beat, so frames are stepped until one arrives; a key sent
            // before that would not move the board.
            while (Survival.movementsAllowed == 0)
            {
                Host.Frame();
            }
            Run("key left", "wait 2");
            Assert.Equal(4, Value(0));
            Assert.True(heart.currentTimeIteration < heart.timeBase);
            Assert.True(Count("[audio] play heartbeat_systole") >= 2 && Count("[audio] play heartbeat_diastole") >= 2);

            Run("wait 20", "type NameField night shift", "click Submit", "wait 3", "click Leaderboard", "wait 1");
            Assert.Equal(16, Pieces());
            Assert.Equal(("4", "4"), (Get("EndScore.Text.text"), Get("TopRowPoints.Text.text")));
            // The typed name is shown upper-cased on the leaderboard.
            Assert.Equal(("NIGHT SHIFT", "showSurvival"), (Get("TopRowName.Text.text"), Get("Leaders.Animator.currentState")));
            Assert.Equal(4, Prefs.playerBestPointsSurvival);
        }

        /// <summary>
        /// Beats both spawn pieces and grant moves, so granted moves track the piece count. With
        /// none granted, the key, the swipe and the arrow all leave the 2 at index 1 and count no
        /// movement.
        /// </summary>
        [Fact]
        public void ASurvivalKeyMovesOnlyWithAMoveGrantedAndEachBeatGrantsOne()
        {
            Play("DoorSurvival", "wait 1.5");
            Assert.Equal(Pieces(), Survival.movementsAllowed);
            Prefs.soundsSetting = false; // the heartbeat's clip events then get no sound back
            Lay(2, 2);
            Run("key left", "swipe -60 60", "tap ArrowLeft", "wait 0.5");
            Assert.Equal((0, 2, 0), (Survival.movementsAllowed, Value(1), Strategy.movements));

            // Moves come from both heart and clock iterations, so both are summed.
            int beats = Survival.survivalHeart.numIterations + Survival.survivalClock.numIterations;
            Run("wait 3");
            int granted = Survival.survivalHeart.numIterations + Survival.survivalClock.numIterations - beats;
            Assert.True(granted >= 3);
            // Each beat adds one piece to the two laid ones and one allowed move, and the counter
            // text shows the same number.
            Assert.Equal((granted, 2 + granted), (Survival.movementsAllowed, Pieces()));
            Assert.Equal(granted.ToString(), Get("SurvivalMoves.Text.text"));

            Run("key left", "wait 0.5");
            // One key uses exactly one granted move and counts one movement.
            Assert.Equal((granted - 1, 1), (Survival.movementsAllowed, Strategy.movements));
        }

        /// <summary>
        /// Vibration is saved off so that switching it from the pause settings turns it on and
        /// visibly shakes the image.
        /// </summary>
        [Fact]
        public void ThePauseMenuFreezesTimeComesBackFromItsMenusShowsTheModesLeaderboardAndGoesHome()
        {
            File.WriteAllText(PrefsPath, "{\"vibrationSetting\": 0}");
            Play("DoorSurvival");
            Run("click Pause");
            int beats = Survival.survivalHeart.numIterations;
            Run("wait 2");
            // While paused the heart does not beat, so its iteration count stays where it was.
            Assert.Equal((0f, "True", beats), (Time.timeScale, Get("PauseContent.activeSelf"), Survival.survivalHeart.numIterations));

            Run("click PauseSettings", "wait 0.5", "click VibrationSwitchButton", "wait 3.5");
            Assert.NotEqual(Vector3.zero, GameHost.Find("VibrationImage").transform.localPosition);
            Run("click SettingsClose", "click PauseAchievements", "wait 0.5", "click AchievementsClose",
                "click PauseLeaderboard", "wait 1");
            // The closed menus rest in their hide state, and the leaderboard opens on the survival
            // board.
            Assert.Equal(("hide", "hide", "showSurvival"), (Get("Settings.Animator.currentState"), Get("AchievementsMenu.Animator.currentState"), Get("Leaders.Animator.currentState")));
            Run("click LeaderboardClose");
            Assert.Equal((0f, "True"), (Time.timeScale, Get("PauseContent.activeSelf")));

            Run("click Resume");
            Assert.Equal((1f, "False"), (Time.timeScale, Get("PauseContent.activeSelf")));
            // Leaving through Menu loads the main menu with the time scale restored to 1.
            Run("click Pause", "click Menu", "wait 4");
            Assert.Contains("scene MainMenuScene, time", Show());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheVideoRewardFliesInAsCoinsWhileTheCountClimbsToTheStoredCoins()
        {
            Play("DoorNormal");
            Run("click GetMoreCoins", "wait 0.5", "click ModalClose", "click GetMoreCoins");
            Assert.Equal((false, 1f), (Get("ModalVideo.ModalVideo.isOpen") == "True", Time.timeScale)); // reopened while closing: dropped

            Run("wait 0.5", "click GetMoreCoins", "wait 0.5");
            Assert.Equal((true, 0f), (Get("ModalVideo.ModalVideo.isOpen") == "True", Time.timeScale));

            // The 50 coins are stored at once, while the shown count climbs from 1 to 49 as coins
            // fly in from the modal popup.
            Run("click WatchVideo", "wait 0.8");
            Assert.Equal((false, 1f, 50), (Get("ModalVideo.ModalVideo.isOpen") == "True", Time.timeScale, Prefs.playerCoins));
            Assert.InRange(int.Parse(Get("CoinsText.Text.text")), 1, 49);
            Assert.Equal(("Coin(Clone)", "ModalPopup"), (Get("Coin(Clone)"), Get("CoinsPanel.PlayerCoinsPanel.coinsOriginTransform")));

            Run("wait 3");
            // Once the animation is done the count reaches the stored 50, the coin origin returns
            // to CoinsOrigin and the flying coins are gone.
            Assert.Equal(("50", "CoinsOrigin"), (Get("CoinsText.Text.text"), Get("CoinsPanel.PlayerCoinsPanel.coinsOriginTransform")));
            Assert.Equal("null", Get("Coin(Clone)"));
            Assert.Equal(1, Count("[lechuck] stat total-earned-coins 50"));
        }

        /// <summary>
        /// At first boot the chest is ready at 00 : 00 : 00. The first click claims 50 coins with
        /// one open sound and the second closes it. The countdown then starts just under five
        /// hours.
        /// </summary>
        [Fact]
        public void TheChestIsClaimedOnceForFiftyCoinsThenCountsDownFiveHours()
        {
            Start();
            Run("wait 3");
            Assert.Equal(("00 : 00 : 00", "countdownEnd"), (Get("ChestTime.Text.text"), Get("Chest.Animator.currentState")));

            Run("click Chest", "wait 3", "click Chest", "wait 3");
            Assert.Equal((1, 1, 1), (Count("[audio] play chest_open"), Count("[audio] play chest_close"), Count("[analytics] chestReward {coins=50}")));
            Assert.Equal(("50", 50), (Get("CoinsText.Text.text"), Prefs.playerCoins));
            Assert.StartsWith("04 : 59 : 5", Get("ChestTime.Text.text"));
        }

        /// <summary>
        /// A countdown of 27 hours and 3 minutes, minus the moments since the restart, shows 27 :
        /// 02 : 5x, with the hours not wrapped into days.
        /// </summary>
        [Fact]
        public void AChestCountdownOverADayFoldsTheDaysIntoTheHours()
        {
            Start();
            Run("wait 3", "set Chest.ChestReward.timeDiffHours 27", "set Chest.ChestReward.timeDiffMin 3", "set Chest.ChestReward.debugRestartCountdown true", "wait 0.1");
            Assert.Matches("^27 : 02 : 5[0-9]$", Get("ChestTime.Text.text"));
        }
    }
}

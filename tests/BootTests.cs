/*
 * Boots the game through the host and checks the configured tier lookups, the timed move from the
 * Boot scene to the main menu, and how the main-menu doors open their menus. Each test starts
 * fresh with Start and advances simulated time with wait commands before reading the printed show
 * or member values.
 */
using System.Linq;
using Lantavik.ZombieGame;
using Xunit;

namespace Tests
{
    public class BootTests : HostTest
    {
        [Fact]
        public void TierLookupsFollowTheConfiguredTiers()
        {
            Start();
            GameConfig config = GameManager.instance.gameConfig;

            // The tier after 2 is 4, there is none after 2048, and 3 or 5, which are no tier's
            // value, give null.
            Assert.Equal(4, config.GetNextTilePieceItemForValue(2).value);
            Assert.Null(config.GetNextTilePieceItemForValue(2048));
            Assert.Null(config.GetNextTilePieceItemForValue(3));
            Assert.Null(config.GetTilePieceItemForValue(5));
            // By score, 0 falls in the first tier and 150 already in the second, while a negative
            // score matches none.
            Assert.Equal(2, config.GetTilePieceItemForScore(0).value);
            Assert.Equal(4, config.GetTilePieceItemForScore(150).value);
            Assert.Null(config.GetTilePieceItemForScore(-1));
            Assert.Equal(new[] { 2, 4, 8 }, config.GetBootPieces().Select(p => p.value));
        }

        [Fact]
        public void BootReachesTheMainMenuWithItsMusic()
        {
            Start();
            Run("wait 0.5");
            Assert.Contains("scene Boot", Show());

            Run("wait 2");

            Assert.Contains("scene MainMenuScene", Show());
            Assert.Equal("False", Get("LoaderContent.activeSelf"));
            Assert.Equal(1, Count("[audio] play dungeon_music"));
        }

        [Fact]
        public void ADoorOpensItsMenuAndClicksDuringTheZoomAreIgnored()
        {
            Start();
            // The second door is clicked while the first door's zoom is still running, so the test
            // expects its menu's animator to have no state at all.
            Run("wait 2.5", "click DoorSettings", "wait 0.5", "click DoorAchievements", "wait 1");

            Assert.Equal(2, Count("[audio] play door1"));
            Assert.Equal("show", Get("Settings.Animator.currentState"));
            Assert.Equal(string.Empty, Get("AchievementsMenu.Animator.currentState"));

            // The 2.5-second wait lets the settings close finish before the next door is clicked.
            Run("click SettingsClose", "wait 2.5", "click DoorLeaderboard", "wait 1");

            Assert.Equal("hide", Get("Settings.Animator.currentState"));
            Assert.Equal("show", Get("LeaderboardMenu.Animator.currentState"));
        }

        [Fact]
        public void AClosedMenuIsOffTheScreenUntilItsShowClip()
        {
            Start();
            Run("wait 3", "click MusicSwitchButton");
            // Before Settings is opened, its switch button isn't active, so the host refuses the
            // click and leaves the button out of the show.
            Assert.Equal(1, Count("[host] no active button MusicSwitchButton"));
            Assert.DoesNotContain("MusicSwitchButton", Show());

            Run("click DoorSettings", "wait 1.5", "click MusicSwitchButton");
            Assert.Equal(1, Count("[audio] play switch_off"));
        }
    }
}

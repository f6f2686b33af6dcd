/*
 * Plays normal-mode rounds through the host and checks sliding, merging, scoring, spawning, the
 * streak panel, the end panel and the leaderboard name check. Most tests reach a round with Play,
 * lay a known board with Lay, then drive input as host commands and read state through Strategy,
 * Tiles and Get paths. Private GamePlayStrategy methods are reached by reflection, and
 * UnityEngine.Random is reseeded so that spawns are predictable.
 */
using System.Linq;
using System.Reflection;
using Lantavik.ZombieGame;
using Xunit;

namespace Tests
{
    public class NormalRoundTests : RoundTest
    {
        [Fact]
        public void KeysArrowsAndSwipesSlideMergeScoreAndSpawn()
        {
            Play();
            Assert.Equal(7, Pieces());

            // Row one is 2, 2, 4, 4 and tile 7 holds a 2. Sliding left gives 4 and 8 at tiles 0
            // and 1, moves the 2 to tile 4 and spawns one piece, making four pieces. The score and
            // the best become 4 + 8 = 12.
            Lay(2, 2, 4, 4, 0, 0, 0, 2);
            Run("key left", "wait 2");

            Assert.Equal(new[] { 4, 8, 2 }, new[] { Value(0), Value(1), Value(4) });
            Assert.Equal(4, Pieces());
            Assert.Equal("12", Get("Score.Text.text"));
            Assert.Equal("12", Get("BestScore.Text.text"));

            Run("tap ArrowRight", "wait 1.5");
            Assert.Equal(new[] { 4, 8 }, new[] { Value(1), Value(2) });

            // The third move's merge adds 4, for 16, which is also saved as the normal-mode best.
            Run("swipe -100 -100", "wait 2");
            Assert.Equal(new[] { 8, 4 }, new[] { Value(14), Value(15) });
            Assert.Equal(3, Strategy.movements);
            Assert.Equal("16", Get("Score.Text.text"));
            Assert.Equal(16, GameManager.instance.gamePlayerPrefs.playerBestPointsNormal);
        }

        [Fact]
        public void ANewMoveWaitsUntilTheLastMergeHasSpawnedItsPiece()
        {
            Play();
            Lay(2, 2);
            Run("key left");
            // Frames are stepped one at a time until the merged 4 appears. Both right presses then
            // come straight after, and the test expects neither to count.
            while (Value(0) != 4)
            {
                Host.Frame();
            }
            Run("key right", "key right", "wait 2");

            Assert.Equal((1, 4), (Strategy.movements, Value(0)));
        }

        [Fact]
        public void APieceSlidingWhenTheRoundRestartsIsGoneFromTheNewRound()
        {
            Play();
            Lay(2);
            // Pause, End and Play come while the piece is still sliding. After the new opening,
            // the board and the manager's list both hold exactly seven pieces.
            Run("key right", "click Pause", "click End", "click Play", "wait 3");

            Assert.Equal((7, 7), (Pieces(), Strategy.tileManager.allPieceItems.Count));
        }

        [Fact]
        public void TheZoomOnANewTierLastsItsTimeAfterAnEarlierZoom()
        {
            Play("DoorNormal", "wait 6");
            NormalCameraManager camera = Strategy.normalCameraManager;
            float size = camera.targetSize;
            Lay(2, 2);
            Run("key left", "wait 1");
            Lay(4, 4);
            // The 4 + 4 merge reaches a new tier one second after the 2 + 2 zoom. The camera still
            // targets half size 2.7 s later and is back a second after that, so this zoom runs its
            // own length.
            Run("key left", "wait 2.7");

            Assert.Equal(size / 2, camera.targetSize);
            Run("wait 1");
            Assert.Equal(size, camera.targetSize);
        }

        [Fact]
        public void AnUpgradedOrLaterOpeningPieceComesOnlyWhenItsDrawIsBelowThePercent()
        {
            Play();
            Lay(4, 8);
            Lay();
            // A spawn draws its tile of the 16, then a number in 0..99 per step; a percent equal to
            // a step's draw must stop there.
            int[] Draws(int seed)
            {
                UnityEngine.Random.InitState(seed);
                return new[] { UnityEngine.Random.Range(0, 16), UnityEngine.Random.Range(0, 100), UnityEngine.Random.Range(0, 100) };
            }
            // Draws(1) repeats the draws that seed 1 gives. Setting the upgrade percent to the
            // first step's draw and then reseeding with 1 makes the spawn meet exactly that draw.
            Strategy.newUpgradedPieceRandomSpawnPercent = Draws(1)[1];
            UnityEngine.Random.InitState(1);
            Assert.Equal(2, Strategy.SpawnNewRandomPiece().settings.value);

            Lay();
            // This takes the first seed whose first step's draw is below its second. With the boot
            // percent at the second draw, the first step passes and the second stops.
            int seed = Enumerable.Range(0, 100).First(s => Draws(s)[1] < Draws(s)[2]);
            Strategy.randomPieceBootPercent = Draws(seed)[2];
            UnityEngine.Random.InitState(seed);
            Assert.Equal(2, Strategy.SpawnNewRandomPieceBoot().settings.value);
        }

        [Fact]
        public void AMergeStreakUnlocksMarksAndANonMergingMovePaysTheReachedMark()
        {
            Play();
            // Two merges in one move make a streak of 2, which unlocks the first of the four
            // marks.
            Lay(2, 2, 4, 4);
            Run("key left", "wait 2");

            NormalStreakPanel streak = Strategy.normalStreakPanel;
            Assert.Equal(2, streak.currentAmount);
            Assert.Equal(new[] { true, false, false, false }, streak.marks.Select(m => m.unlocked));
            Assert.True(streak.barFill.fillAmount > 0.2f);
            Assert.Equal(1, Count("[audio] play streak_unlock"));
            Assert.Equal(new[] { "5", "10", "20", "40" }, streak.marks.Select(m => m.text.text));

            // A right move with no merge resets the streak and pays the reached mark's 5 coins,
            // and the mark locks again.
            Run("tap ArrowRight", "wait 2");
            Assert.Equal(0, streak.currentAmount);
            Assert.Equal(5, GameManager.instance.gamePlayerPrefs.playerCoins);
            Assert.Equal(1, Count("[audio] play streak_collect"));
            Assert.False(streak.marks[0].unlocked);
            Assert.Equal("5", Get("CoinsText.Text.text"));
        }

        [Fact]
        public void EndFromThePauseMenuOrAFullBoardShowsTheScoreThenRestartAndHome()
        {
            Play();
            Lay(2, 2);
            Run("key left", "wait 2", "click Pause", "click End", "wait 1");

            Assert.Equal("ShowSubmit", Get("EndPanel.Animator.currentState"));
            Assert.Equal("4", Get("EndScore.Text.text"));

            Run("click Restart", "wait 1");
            Assert.Equal(0, Pieces());
            Assert.Equal("Close", Get("EndPanel.Animator.currentState"));

            Run("click Play", "wait 3");
            Assert.Equal(7, Pieces());
            // This full board alternates 2 and 4 in every row and column, so no neighbours match
            // and no move is left. With the score set to 40, the round ends on its own.
            Lay(2, 4, 2, 4, 4, 2, 4, 2, 2, 4, 2, 4, 4, 2, 4, 2);
            Run("set GamePlay.GamePlayStrategy.score 40", "wait 2");

            Assert.Equal("ShowMenu", Get("EndPanel.Animator.currentState"));
            Assert.Equal("40", Get("EndScore.Text.text"));

            Run("click Home", "wait 4");
            Assert.Contains("scene MainMenuScene", Show());
        }

        [Fact]
        public void TheStreakStepAndEndInspectorTogglesActOnceAndClearThemselves()
        {
            Play();
            Lay(2, 2);
            // The single merge leaves a streak of 1. The debug toggle adds one step and clears
            // itself.
            Run("key left", "wait 2", "set StreakPanel.NormalStreakPanel.debugIncrement true", "wait 0.1");
            Assert.Equal((2, "False"), (Strategy.normalStreakPanel.currentAmount, Get("StreakPanel.NormalStreakPanel.debugIncrement")));

            Run("set GamePlay.GamePlayManager.debugTriggerEndGame true", "wait 1");
            Assert.Equal(("ShowSubmit", "4", "False"), (Get("EndPanel.Animator.currentState"), Get("EndScore.Text.text"), Get("GamePlay.GamePlayManager.debugTriggerEndGame")));
        }

        [Fact]
        public void ANameIsCheckedThenABestSubmittedUnderItShowsInTheLeaderboardWithItsRank()
        {
            Play();
            Lay(2, 2, 4, 4);
            // Three letters fail the name check: the field is cleared and the panel stays on
            // submit.
            Run("key left", "wait 2", "click Pause", "click End", "wait 1", "type NameField abc", "click Submit");

            Assert.Equal("", Get("NameField.InputField.text"));
            Assert.Equal("4 LETTERS MIN", Get("NamePlaceholder.Text.text"));
            Assert.Equal("ShowSubmit", Get("EndPanel.Animator.currentState"));

            // The accepted name is upper-cased and cut to 15 characters. The best of 12 from the
            // two merges then heads the leaderboard.
            Run("type NameField graveyard shift crew", "click Submit", "wait 3");
            Assert.Equal("GRAVEYARD SHIFT", Get("NameField.InputField.text"));
            Assert.Equal("ShowMenu", Get("EndPanel.Animator.currentState"));
            Assert.True(GameManager.instance.gamePlayerPrefs.playerBestScoreNormal.submittedToLeaderboard);

            Run("click Leaderboard", "wait 1");
            Assert.Equal(new[] { "1", "GRAVEYARD SHIFT", "12" }, new[] { Get("TopRowPosition.Text.text"), Get("TopRowName.Text.text"), Get("TopRowPoints.Text.text") });
            Assert.Equal("1", Get("MyRankNormalPosition.Text.text"));
        }

        [Fact]
        public void OfflineASubmitOnlyShowsSubmittedAndSendsNothing()
        {
            Play();
            Lay(2, 2);
            // With checkConnectionUrl pointing at a missing file, the test expects the game to
            // count itself offline within the minute of waiting.
            Run("set GameManager.GameManager.checkConnectionUrl file:///nonexistent", "key left", "wait 60");
            Assert.False(GameManager.instance.isNetworkConnected);

            // An empty name gets a generated one of 7 to 14 capitals. Offline, the panel only
            // shows submitted and the best stays unsubmitted.
            Run("click Pause", "click End", "wait 1", "type NameField ", "click Submit", "wait 1");
            Assert.Matches("^[A-Z]{7,14}$", Get("NameField.InputField.text"));
            Assert.Equal("ShowSubmitted", Get("EndPanel.Animator.currentState"));

            Run("wait 2", "click Leaderboard", "wait 1");
            Assert.Equal("ShowMenu", Get("EndPanel.Animator.currentState"));
            Assert.False(GameManager.instance.gamePlayerPrefs.playerBestScoreNormal.submittedToLeaderboard);
            Assert.DoesNotContain("TopRowName", Show());
        }

        [Fact]
        public void APieceEntersAnEmptyTileOrOneEqualUpgradeablePieceOnly()
        {
            Play();
            Lay(2, 2, 4, 0, 2048, 2048, 0, 0, 2);
            // CanPieceBeMoved is private, so it is called by reflection with a piece and a target
            // tile.
            MethodInfo can = typeof(GamePlayStrategy).GetMethod("CanPieceBeMoved", BindingFlags.Instance | BindingFlags.NonPublic);
            bool Can(int from, int to) => (bool)can.Invoke(Strategy, new object[] { Tiles[from].currentPieceItem, Tiles[to] });

            // Tiles 0 to 2 hold 2, 2 and 4, tile 3 is empty, tiles 4 and 5 hold 2048 and tile 8
            // holds a 2. Two 2048s cannot merge.
            Assert.True(Can(2, 3));
            Assert.True(Can(1, 0));
            Assert.False(Can(2, 1));
            Assert.False(Can(5, 4));

            // With tile 1's 2 booked for tiles 0 and 3, tile 0 refuses a second 2. The empty tile
            // 3 takes an equal 2 but not the 4.
            Tiles[0].futurePieceItem.Add(Tiles[1].currentPieceItem);
            Tiles[3].futurePieceItem.Add(Tiles[1].currentPieceItem);
            Assert.False(Can(8, 0));
            Assert.True(Can(8, 3));
            Assert.False(Can(2, 3));
        }

        [Fact]
        public void APieceDestroyedOnItsWayLeavesItsTileFree()
        {
            Play();
            Lay(2);
            TilePieceItem piece = Tiles[0].currentPieceItem;
            // The piece is booked for tile 5, then destroyed. The short wait lets the destruction
            // take effect before the null entry is cleared.
            Tiles[5].SetFuturePieceItem(piece);
            piece.DestroyPieceItem();
            Run("wait 0.1");

            Tiles[5].ClearNullFuturePieceItems();

            Assert.Contains(Tiles[5], Strategy.tileManager.GetFreeTiles());
        }

        [Fact]
        public void PiecesBelowTheTierForTheScoreAreRemovedWithTheirPointsShownAgain()
        {
            Play();
            Lay(2, 0, 8);
            Tiles[1].SpawnTilePieceItem(GameManager.instance.gameConfig.GetTilePieceItemForValue(4), true);
            Run("wait 2");
            Strategy.score = 398;
            // At a score of 398, the 2 and the 4 are removed and their values are added: 398 + 2 +
            // 4 = 404. The 8 stays.
            typeof(GamePlayStrategy).GetMethod("DestroyUnavailablePieces", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Strategy, null);

            Assert.Equal(404, Strategy.score);
            Run("wait 0.3");
            Assert.Equal("+4", Tiles[1].currentPieceItem.pointsTMPro.text);
            Assert.True(Tiles[1].currentPieceItem.pointsTMPro.color.a > 0.5f);
            Run("wait 2");
            Assert.Equal(new[] { 0, 0, 8 }, new[] { Value(0), Value(1), Value(2) });
        }

        [Fact]
        public void TheEndPanelOffersAnUnsubmittedBestInPlaceOfALowerScore()
        {
            Play();
            NormalEndGame panel = Strategy.normalEndGamePanel;

            // Set shows a higher unsubmitted best, the round's own score once that best is
            // submitted, and a new best as itself.
            panel.Set(new PlayerScore { score = 10 }, new PlayerScore { score = 500 }, "modenormal");
            Assert.Equal("500", Get("EndScore.Text.text"));
            panel.Set(new PlayerScore { score = 10 }, new PlayerScore { score = 500, submittedToLeaderboard = true }, "modenormal");
            Assert.Equal("10", Get("EndScore.Text.text"));
            panel.Set(new PlayerScore { score = 600, isBestScore = true }, new PlayerScore { score = 500 }, "modenormal");
            Assert.Equal("600", Get("EndScore.Text.text"));
        }
    }
}

/*
 * Drives the start program's scene through a Session to check the edge cases the jobs depend on:
 * an unreadable save, a reset that pays nothing, the offline cap, and stories and tutorials across
 * a restart. A test that restarts gives both sessions one data directory, so the second session
 * reads what the first saved on pause.
 */
using System;
using System.IO;
using com.RalleVel.RabbitsVsMutants;
using Xunit;

namespace Tests
{
    /// <summary>The branches and error paths the jobs rest on, through the start program.</summary>
    public class BranchTests
    {
        /// <summary>
        /// Returns a new path under the temp folder on every call, so no two tests share a save;
        /// the directory is not created here.
        /// </summary>
        static string NewData() => Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        [Fact]
        public void AnUnreadableSaveIsReportedTheGameStartsFreshAndItsNextSaveResumes()
        {
            var data = NewData();
            Directory.CreateDirectory(data);
            // Writes garbage where the save belongs. The first session must report an error and
            // still start at level 1.
            File.WriteAllText(data + PersistanceManager.FILENAME, "not a save");
            using (var first = new Session(data))
            {
                Assert.Contains("Error: ", first.Output);
                Assert.Contains("CurrentLevel: 1" + Environment.NewLine, first.Run("wait 2", "look"));
                // The pause after a failed load must write a readable save. The second session
                // proves this by loading it without error at level 2.
                Assert.DoesNotContain("Error: ", first.Run("pause"));
                first.ReachLevel(2);
                first.Run("pause");
            }
            using var game = new Session(data);
            Assert.DoesNotContain("Error: ", game.Output);
            Assert.Contains("CurrentLevel: 2" + Environment.NewLine, game.Run("wait 2", "look"));
        }

        [Fact]
        public void ResetIsRefusedBelowItsLevelAndDrawsNoTreasureWithoutUnlockedHelpers()
        {
            using var game = new Session();
            var locked = game.Run("click Treasures", "wait 1", "look");
            Assert.Contains("[TimeTravel (off)]", locked);
            Assert.Contains("ResetButton: Unlock at | Level 3", locked);
            game.Run("click CloseMenu", "wait 1");
            game.ReachLevel(3);
            // Level 3 is reached with no helper bought, so the reset draws no treasure but still
            // offers Continue.
            var reset = game.Run("click Treasures", "wait 1", "click TimeTravel", "wait 1", "click Reset", "wait 1", "look");
            Assert.Contains("TreasureInfo: <b>No treasure earned!</b> | You must unlock new bunnies!", reset);
            Assert.DoesNotContain("[TreasureInfo]", reset);
            Assert.Contains("[Continue]", reset);
        }

        [Fact]
        public void OfflineEarningsStopAtTheMaximumTime()
        {
            var data = Session.AwayWithAHelper(TimeSpan.FromHours(5));

            using var game = new Session(data);
            var offer = game.Look();
            // Five hours away against a two-hour cap: the info line shows both times and the
            // slider reads 1.
            Assert.Contains("RewardSliderInfo: Time offline: 5h (max: 2h)", offer);
            Assert.Contains("RewardSlider: 1" + Environment.NewLine, offer);
        }

        [Fact]
        public void AStoryOpenWhileTheLevelRisesIsShownOnceAndTheNextOpensAsItCloses()
        {
            var data = NewData();
            using (var first = new Session(data))
            {
                first.ReachLevel(2);
                // Saves one second after level 2 is reached, while that level's story is still
                // open.
                first.Run("wait 1", "pause");
            }
            using var game = new Session(data);
            game.ReachLevel(5);
            // Two Next clicks finish the dialogue carried over from the save, and then the Scout
            // story opens.
            var next = game.Run("wait 3", "click Next", "wait 3", "click Next", "wait 1", "look");
            Assert.Contains("CharacterName: Scout", next);
            game.ReachLevel(6);
            game.Run("wait 3", "click Next", "wait 1");
            // Closing the story opened at level 6 with one Next leaves the story index at 2.
            Assert.Equal(2, StoryController.Instance.CurrentStoryIndex);
        }

        [Fact]
        public void AFinishedTutorialAndASeenStoryAreNotShownAgain()
        {
            var data = NewData();
            using (var first = new Session(data))
            {
                // Three TutorialNext clicks finish the image steps, and the two taps close the
                // hand hint, so the restart must skip both.
                first.Run("click TutorialNext", "click TutorialNext", "click TutorialNext", "wait 1", "tap 5", "wait 2", "tap 5");
                first.ReachLevel(2);
                first.Run("wait 3", "click Next", "wait 3", "click Next", "wait 1", "pause");
            }
            using var game = new Session(data);
            var look = game.Run("wait 1", "look");
            Assert.DoesNotContain("(StepImage)", look);
            Assert.DoesNotContain("(HandTutorial)", look);
            Assert.DoesNotContain("CharacterName", look);
        }
    }
}

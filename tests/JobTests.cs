/*
 * Each test starts a Session, types commands into it and checks the text that Run, Look or Output
 * returns against what one job should produce: waves, taps, the boss, upgrades, helpers, missions,
 * power-ups, offline money, resets, treasures, story, tutorial, options, exit and saving. Money,
 * damage and cost numbers follow each other from one step to the next, so a changed curve shows up
 * as a changed expected number. Some tests also read controller singletons through their Instance
 * properties, or set private fields by reflection, where the text alone cannot prove a result.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using com.RalleVel;
using com.RalleVel.RabbitsVsMutants;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One test a job, each driving the start program's own scene the way a typed session does.</summary>
    public class JobTests
    {
        /// <summary>
        /// Many expected lines end with a newline so that a value such as "CurrentLevel: 1" cannot
        /// match a longer one such as "CurrentLevel: 10".
        /// </summary>
        static string NL => Environment.NewLine;

        [Fact]
        public void StartLoadsTheSceneSetsUpAndSpawnsTheFirstWave()
        {
            using var game = new Session();
            // Output already holds what the start logged before any command was typed: the service
            // connection and the looping battle music.
            var start = game.Output;
            Assert.Contains("[GameServices] Connect", start);
            Assert.Contains("[Audio] play battleMusic (loop)", start);
            var look = game.Run("wait 2", "look");
            Assert.Contains("CurrentLevel: 1" + NL, look);
            // A fresh level shows nine wave steps all off, and the first wave needs 10 damage.
            Assert.Contains("(WaveStepOff) x9", look);
            Assert.Contains("WaveDamageLeft: 10", look);
            Assert.Contains("Mutant", look);
            Assert.Contains("StageName: Spring Meadow", look);
        }

        [Fact]
        public void TappingTheWorldDamagesTheWaveAndAClearedWavePays()
        {
            using var game = new Session();
            game.Run("wait 2");
            // At the starting tap damage of 2, three taps take the wave from 10 to 4.
            var hit = game.Run("tap 3", "look");
            Assert.Contains("WaveDamageLeft: 4" + NL, hit);
            Assert.Contains("[Audio] play hitsSoundList", hit);
            // Two more taps bring it to 0, and the cleared wave pays 6.
            var cleared = game.Run("tap 2", "wait 1", "look");
            Assert.Contains("Money: 6", cleared);
            Assert.Contains("WaveDamageLeft: 0" + NL, cleared);
            // One second later the next wave has begun: its step is on and its life is back at 10.
            var next = game.Run("wait 1", "look");
            Assert.Contains("(WaveStepOn)" + NL, next);
            Assert.Contains("WaveDamageLeft: 10" + NL, next);
        }

        [Fact]
        public void TheBossHasATimerEscapingRepeatsWaveNineUntilFightBossAndKillingItRaisesTheLevel()
        {
            using var game = new Session();
            // Taps until the escape button appears, which marks the boss wave. The boss is one of
            // two prefabs, so either name is accepted.
            var boss = game.TapUntil("[EscapeFromBoss]");
            Assert.Contains("BossTimeSlider: ", boss);
            Assert.True(boss.Contains("Giant Turnip(Clone) at") || boss.Contains("King Cabbage(Clone) at"));
            // Waiting 18 seconds without tapping lets the boss timer run out. Play falls back to
            // wave nine, with eight steps on and a FightBoss button.
            var escaped = game.Run("wait 18", "look");
            Assert.Contains("Escape Boss", escaped);
            Assert.Contains("[FightBoss]", escaped);
            Assert.Contains("(WaveStepOn) x8", escaped);
            // Clearing the repeated wave does not advance past eight steps; only FightBoss brings
            // the boss back.
            game.Run("tap 5", "wait 2");
            Assert.Contains("(WaveStepOn) x8", game.Look());
            Assert.Contains("[EscapeFromBoss]", game.Run("click FightBoss", "wait 2", "look"));
            // The escape button ends the boss fight at once, without waiting for the timer.
            Assert.Contains("Escape Boss", game.Run("click EscapeFromBoss", "wait 2"));
            game.Run("click FightBoss", "wait 2");
            game.ReachLevel(2);
        }

        [Fact]
        public void StagesChangeEveryTwoLevels()
        {
            using var game = new Session();
            // Level 3 is the first level of the second stage, and reaching it unlocks the summer
            // achievement.
            game.ReachLevel(3);
            Assert.Contains("[GameServices] UnlockAchievement achievement_summer", game.Output);
            var look = game.Look();
            Assert.Contains("StageName: Summer Beach", look);
            Assert.Contains("Stage: Summer Beach", look);
        }

        [Fact]
        public void UpgradingTheTapPaysRaisesLevelAndDamageAndIsRefusedWhenMoneyIsShort()
        {
            using var game = new Session();
            Assert.Contains("[UpgradeTap (off)]", game.Run("click Upgrades", "wait 1", "look"));
            // A click on a disabled button is refused and logged, not run.
            Assert.Contains("button UpgradeTap is off", game.Run("click UpgradeTap"));
            // The starting damage of 2 is too small for the first upgrade, so this taps until the
            // player holds 12.
            game.TapUntil("Money: 12");
            // Paying 10 leaves 2, and tap damage goes from 2 to 4. The next upgrade also costs 10,
            // so with 2 left the button is off again.
            var look = game.Run("click UpgradeTap", "wait 1", "look");
            Assert.Contains("Tap level 2", game.Output);
            Assert.Contains("Money: 2" + NL, look);
            Assert.Contains("Level: 2", look);
            Assert.Contains("TapDamage: 4", look);
            Assert.Contains("UpgradeTapCost: 10", look);
            Assert.Contains("[UpgradeTap (off)]", look);
        }

        [Fact]
        public void MenuTabsOpenSwapAndCloseTheirPanelsAndShowWarnings()
        {
            using var game = new Session();
            var upgrades = game.Run("click Upgrades", "wait 1", "look");
            Assert.Contains("(UpgradesSelected)", upgrades);
            Assert.Contains("TapDamage: 2", upgrades);
            // Opening Missions while Upgrades is open swaps the panels: the upgrade rows disappear
            // and the Upgrades tab falls back to its unselected image.
            var missions = game.Run("click Missions", "wait 1", "look");
            Assert.Contains("(MissionsSelected)", missions);
            Assert.Contains("(UpgradesImage)", missions);
            Assert.DoesNotContain("TapDamage", missions);
            Assert.Contains("MissionName: A new friend", missions);
            // Clicking the open tab a second time closes the menu and its CloseMenu button.
            var closed = game.Run("click Missions", "wait 1", "look");
            Assert.DoesNotContain("MissionName", closed);
            Assert.DoesNotContain("[CloseMenu]", closed);
            // A mission that becomes ready at level 2 raises a warning on the tab, and opening the
            // tab clears it.
            Assert.Contains("(MissionsWarning)", game.ReachLevel(2));
            Assert.DoesNotContain("(MissionsWarning)", game.Run("click Missions", "wait 1", "click CloseMenu", "wait 1", "look"));
        }

        [Fact]
        public void BuyingAnUnlockedHelperPaysThePriceFillsTheNextSlotAndItAttacks()
        {
            using var game = new Session();
            // BuyFirstHelper returns its whole transcript. The text before the echoed "click Buy"
            // line proves the helper was selected before it was bought.
            var look = game.BuyFirstHelper();
            Assert.Contains("SelectedFriendName: Archer Bunny", look.Substring(0, look.IndexOf("> click Buy" + NL)));
            Assert.Contains("Archer Bunny(Clone) at", look);
            Assert.Contains("Name: Archer Bunny", look);
            Assert.Contains("Dps: 2", look);
            Assert.Contains("PurchaseFriendCost: 200", look);
            var before = game.Run("click CloseMenu", "wait 1", "look");
            // Reads the current wave life from the look output. After 1.2 seconds with no taps it
            // must be exactly 2 lower, one hit at the helper's Dps of 2.
            var life = int.Parse(before.Split(NL).First(l => l.Contains("WaveDamageLeft")).Split(": ")[1]);
            var after = game.Run("wait 1.2", "look");
            Assert.Contains($"WaveDamageLeft: {life - 2}" + NL, after);
        }

        [Fact]
        public void UpgradingAHelperFromItsRowRaisesItsLevelAndDamage()
        {
            using var game = new Session();
            game.BuyFirstHelper();
            // Taps until the helper row's upgrade button is enabled, meaning the player holds at
            // least the upgrade cost.
            game.TapUntil("[UpgradeHelper]");
            var look = game.Run("click UpgradeHelper", "wait 1", "look");
            Assert.Contains("[Audio] play purchaseSound", look);
            // The helper level and its Dps are checked on adjacent lines so they belong to the
            // same row: level 2 doubles Dps from 2 to 4, and the next upgrade costs 20.
            Assert.Contains("Level: 2" + NL + "  Dps: 4", look);
            Assert.Contains("UpgradeCost: 20", look);
        }

        [Fact]
        public void MissionsAreReadyAtTheirLevelAndClaimingUnlocksAHelperOrPaysMoney()
        {
            using var game = new Session();
            // At level 1 the first mission is listed but has no Claim button yet.
            var waiting = game.Run("click Missions", "wait 1", "look");
            Assert.Contains("MissionName: A new friend", waiting);
            Assert.DoesNotContain("[Claim]", waiting);
            var ready = game.ReachLevel(2);
            Assert.Contains("[Claim]", ready);
            Assert.Contains("MissionReadyReward: Archer", ready);
            // Claiming the level 2 mission unlocks the Archer Bunny and shows the reward popup,
            // which is closed before the next mission is checked.
            var friend = game.Run("click Claim", "wait 2", "look");
            Assert.Contains("FriendName: Archer Bunny", friend);
            Assert.Contains("(Glow)", friend);
            Assert.Contains("(MissionCompletedImage)", friend);
            game.Run("click CloseReward", "click CloseMenu", "wait 1");
            game.ReachLevel(3);
            // The level 3 mission pays money, 180, instead of a helper.
            var claimed = game.Run("click Missions", "wait 1", "click Claim", "wait 2", "look");
            Assert.Contains("Reward: 180", claimed);
        }

        [Fact]
        public void PowerUpsRunThroughARewardedVideoWithCountdownsAndCooldowns()
        {
            using var game = new Session();
            game.Run("wait 1", "click Upgrades", "wait 1");
            // AutoTap runs a rewarded video first and logs it to analytics. Three seconds later 17
            // seconds of auto-tap remain, and the button is disabled with a cooldown of 1m 56s.
            var auto = game.Run("click AutoTap", "wait 3", "look");
            Assert.Contains("[Ads] Rewarded video shown", auto);
            Assert.Contains("[Analytics] Ad Watched Reward=Autotap", auto);
            Assert.Contains("AutoTapTimeLeft: 17", auto);
            Assert.Contains("[AutoTap (off)]", auto);
            Assert.Contains("AutoTapDisabled: 1m 56s", auto);
            var multiply = game.Run("click MoneyMultiply", "wait 1", "look");
            Assert.Contains("MoneyMultiply: x2", multiply);
            Assert.Contains("[MoneyMultiply (off)]", multiply);
            // After 120 more seconds both power-ups have cooled down: their buttons are enabled
            // and neither countdown is shown.
            var cooled = game.Run("wait 120", "look");
            Assert.Contains("[AutoTap]", cooled);
            Assert.Contains("[MoneyMultiply]", cooled);
            Assert.DoesNotContain("AutoTapTimeLeft", cooled);
            Assert.DoesNotContain("AutoTapDisabled", cooled);
        }

        [Fact]
        public void RabbitcornCrossesTheScreenAndATapOnItPaysOrOffersAVideo()
        {
            // The seed fixes the random draws, so the Rabbitcorn appears within the 60 one-second
            // waits below.
            using var game = new Session(seed: 3);
            string look = "";
            for (int i = 0; i < 60 && !look.Contains("Rabbitcorn at"); i++)
                look = game.Run("wait 1", "look");
            // The last two words of the "Rabbitcorn at" line are its x and y. The x is clamped to
            // 0..1080 so the tap lands on screen even while the Rabbitcorn is partly off the edge.
            var at = look.Split(NL).First(l => l.Contains("Rabbitcorn at")).Split(' ');
            var tapped = game.Run($"tap 1 {Math.Clamp(int.Parse(at[^2]), 0, 1080)} {at[^1]}", "wait 1", "look");
            Assert.Contains("[GameServices] UnlockAchievement achievement_rabbitcorn", tapped);
            Assert.DoesNotContain("Rabbitcorn at", tapped);
            // A tap either opens a video offer or pays 30 at once. Both outcomes are accepted,
            // with a check on the one that happened.
            if (tapped.Contains("Title: Rabbitcorn!"))
                Assert.Contains("[Analytics] Ad Watched Reward=Rabbitcorn", game.Run("click Confirm", "wait 1"));
            else
                Assert.Contains("Money: 30", tapped);
        }

        [Fact]
        public void OfflineEarningsAtStartAndOnResumeOfferToDoubleThem()
        {
            // Starts from a save that AwayWithAHelper left one hour in the past, with a helper
            // that earns while away.
            var data = Session.AwayWithAHelper(TimeSpan.FromHours(1));

            using var game = new Session(data);
            var offer = game.Run("look");
            Assert.Contains("Title: Welcome!", offer);
            Assert.Contains("RewardSliderInfo: Time offline: 1h (max: 2h)", offer);
            // Confirm watches the video that doubles the offline money and then closes the offer.
            var money = game.Run("click Confirm", "wait 3", "look");
            Assert.Contains("[Analytics] Ad Watched Reward=Offline Money x2", money);
            Assert.DoesNotContain("Title: Welcome!", money);

            game.Run("pause");
            // Moving the saved update time back an hour makes the resume see an hour offline, so
            // the offer must return on resume as well as at start.
            GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.LastUpdateTicks -= TimeSpan.FromHours(1).Ticks;
            Assert.Contains("Title: Welcome!", game.Run("resume", "look"));
        }

        [Fact]
        public void ResetFromTheResetLevelDrawsATreasureRestartsWithTheRewardAndTreasuresRaiseDamage()
        {
            using var game = new Session();
            // A helper is bought first, because a reset with no unlocked helper draws no treasure.
            game.BuyFirstHelper();
            game.Run("click CloseMenu");
            game.ReachLevel(3);
            var confirm = game.Run("click Treasures", "wait 1", "click TimeTravel", "wait 1", "look");
            // At level 3 the reset offers 400 money, and after Continue the new run starts at
            // level 1 with exactly that 400.
            Assert.Contains("MoneyReward: +400", confirm);
            var reset = game.Run("click Reset", "wait 1", "look");
            Assert.Contains("[Analytics] Reset 1", reset);
            Assert.Contains("[Continue]", reset);
            Assert.Contains("TreasureInfo: <b>", reset);
            Assert.DoesNotContain("Archer Bunny(Clone)", reset);
            // The reset writes the save at once. Both before and after Continue, the bought helper
            // is gone from the scene.
            Assert.True(File.Exists(game.Data + PersistanceManager.FILENAME));
            var restarted = game.Run("click Continue", "wait 1", "look");
            Assert.Contains("CurrentLevel: 1" + NL, restarted);
            Assert.Contains("Money: 400", restarted);
            Assert.DoesNotContain("Archer Bunny(Clone)", restarted);
            var bought = game.Run("click Upgrades", "wait 1", "click BuyHelper", "wait 1", "click Helper", "click Buy", "wait 1", "look");
            // Bought again, the helper has Dps 4 instead of the 2 of a first run.
            Assert.Contains("Dps: 4", bought);
            // The helper's treasure adds half the tap damage and half the money, from the next upgrade
            // and the next start on.
            Assert.Contains("TapDamage: 6", game.Run("click UpgradeTap", "wait 1", "look"));
            game.Run("pause");
            using var next = new Session(game.Data);
            // The first mission pays 270 here instead of 180, which is 180 × 1.5.
            Assert.Contains("MissionReward: 270", next.Run("wait 1", "click Missions", "wait 1", "look"));
        }

        [Fact]
        public void TreasuresShowInTheCollectionTheDetailViewAndTheShop()
        {
            using var game = new Session();
            game.BuyFirstHelper();
            game.Run("click CloseMenu");
            game.ReachLevel(3);
            // A reset with a helper bought draws one treasure, so the collection has a treasure
            // button afterwards.
            game.Run("click Treasures", "wait 1", "click TimeTravel", "wait 1", "click Reset", "wait 1", "click Continue", "wait 1");
            var row = game.Run("click Treasures", "wait 1", "look");
            // Strips the brackets from the first treasure button line to get the button's name,
            // which is then clicked.
            var button = row.Split(NL).First(l => l.Contains("[Treasure")).Trim('[', ']', ' ');
            var detail = game.Run("click " + button, "wait 1", "look");
            Assert.Contains("TreasureName: ", detail);
            Assert.Contains("TreasureLoreDescription: ", detail);
            Assert.Contains("[CloseDetail]", detail);
            Assert.DoesNotContain("TreasureName", game.Run("click CloseDetail", "wait 1", "look"));
            // The helper's shop page must show the same treasure button, and it opens the same
            // detail view.
            var shop = game.Run("click Upgrades", "wait 1", "click BuyHelper", "wait 1", "click Helper", "look");
            Assert.Contains($"[{button}]", shop);
            Assert.Contains("TreasureName: ", game.Run("click " + button, "wait 1", "look"));
        }

        [Fact]
        public void StoryDialoguesTypeTheirTextAndNextCompletesAdvancesAndCloses()
        {
            using var game = new Session();
            game.ReachLevel(2);
            // After 0.24 seconds the speaker is shown but the first line is only partly typed.
            var typing = game.Run("wait 0.24", "look");
            Assert.Contains("CharacterName: Elder Bunny", typing);
            Assert.DoesNotContain("Dialogue: The mutants have reached the meadow.", typing);
            // Next while typing shows the whole line at once; it does not advance.
            Assert.Contains("Dialogue: The mutants have reached the meadow.", game.Run("click Next", "look"));
            // The first line's typing ends with it: nothing types over the next bubble's start delay.
            Assert.Contains("Dialogue: The mutants have reached the meadow." + NL, game.Run("click Next", "wait 0.1", "look"));
            // After 3 seconds the second line is typing.
            Assert.Contains("Dialogue: Tap them", game.Run("wait 3", "look"));
            // Next on the last line closes the dialogue.
            Assert.DoesNotContain("CharacterName", game.Run("click Next", "wait 1", "look"));
        }

        [Fact]
        public void TutorialImageStepsAdvanceWithNextAndTheTapHintClosesAfterItsTaps()
        {
            using var game = new Session();
            var look = game.Look();
            // Both the image steps and the hand hint show on a fresh start.
            Assert.Contains("(StepImage)", look);
            Assert.Contains("(HandTutorial)", look);
            var images = game.Run("click TutorialNext", "wait 1", "click TutorialNext", "wait 1", "look");
            Assert.Contains("(StepImage)", images);
            // The third TutorialNext ends the image steps, but the hand hint stays until the
            // player taps.
            var done = game.Run("click TutorialNext", "wait 1", "look");
            Assert.DoesNotContain("(StepImage)", done);
            Assert.Contains("(HandTutorial)", done);
            game.Run("wait 1", "tap 5", "wait 2", "tap 5");
            Assert.DoesNotContain("(HandTutorial)", game.Look());
        }

        [Fact]
        public void OptionsSwitchAndSaveSoundRateAchievementsRankingAndShare()
        {
            // Uses a fixed data directory so the second session below reads the options the first
            // saved.
            var data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            using (var game = new Session(data))
            {
                var options = game.Run("click Options", "wait 1", "look");
                Assert.Contains("Version: v. 1.0", options);
                Assert.Contains("(MusicOnImage)", options);
                var off = game.Run("click Music", "click Sound", "look");
                Assert.Contains("(MusicOffImage)", off);
                Assert.Contains("(SoundOffImage)", off);
                // The sound was switched off just before, so none of these clicks may play audio.
                Assert.DoesNotContain("[Audio] play", game.Run("click Rate", "click Achievements", "click Ranking", "click Share"));
                var services = game.Output;
                Assert.Contains("[Application] OpenURL https://", services);
                Assert.Contains("[GameServices] ShowAchievementsUI", services);
                Assert.Contains("[GameServices] ShowLeaderBoardUI leaderboard_level_ranking", services);
                Assert.Contains("[Share] Tap with me!: Bunnies need your help: https://", services);
                // Marks the game service as disconnected by reflection, so the next Ranking click
                // must reconnect before it shows the leaderboard.
                typeof(UM_GameServiceManager).GetProperty("IsConnected").SetValue(UM_GameServiceManager.Instance, false);
                var connected = game.Run("click Ranking");
                Assert.Contains("[GameServices] Connect", connected);
                Assert.Contains("[GameServices] ShowLeaderBoardUI leaderboard_level_ranking", connected);
                game.Run("pause");
            }
            using var again = new Session(data);
            // Music was saved as off, so the restart must not start the battle music.
            Assert.DoesNotContain("[Audio] play battleMusic", again.Output);
            Assert.Contains("(MusicOffImage)", again.Run("click Options", "wait 1", "look"));
        }

        [Fact]
        public void BackAsksToExitStayClosesAndExitSavesSchedulesRemindersAndQuits()
        {
            using var game = new Session();
            // Back opens an exit dialog instead of quitting, and Stay closes it.
            var asked = game.Run("back", "look");
            Assert.Contains("[Exit]", asked);
            Assert.DoesNotContain("[Exit]", game.Run("click Stay", "look"));
            // Exit schedules the one-hour reminder, saves, and quits, after which the session
            // stops running.
            var exit = game.Run("back", "click Exit");
            Assert.Contains("[Notifications] Schedule in 3600s: Idle Tapper: ", exit);
            Assert.Contains("[Application] Quit", exit);
            Assert.False(game.Running);
            Assert.True(File.Exists(game.Data + PersistanceManager.FILENAME));
        }

        [Fact]
        public void AStartRestoresWhatPauseSaved()
        {
            var data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            string saved;
            using (var first = new Session(data))
            {
                first.BuyFirstHelper();
                // The Look taken after the pause holds the money that was saved, which the restart
                // must show unchanged.
                first.Run("click CloseMenu", "wait 1", "pause");
                saved = first.Look();
            }
            using var game = new Session(data);
            var look = game.Run("wait 1", "look");
            Assert.Contains("CurrentLevel: 2" + NL, look);
            Assert.Contains("Archer Bunny(Clone) at", look);
            Assert.Contains(saved.Split(NL).First(l => l.Contains("Money:")), look);
            // The mission completed in the first session stays completed after the restart.
            Assert.Contains("(MissionCompletedImage)", game.Run("click Missions", "wait 1", "look"));
        }

        [Fact]
        public void WhatASaveWritesIsWhatTheNextStartReads()
        {
            var data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            using (var first = new Session(data))
            {
                first.BuyFirstHelper();
                // Changes one value of each saved kind before the pause: a helper, the AutoTap
                // cooldown, the sound switch and the tap count.
                first.Run("click AutoTap", "click Options", "wait 1", "click Sound", "tap 5", "pause");
            }
            SaveData written;
            using (var file = File.OpenRead(data + PersistanceManager.FILENAME))
                written = (SaveData)new BinaryFormatter().Deserialize(file);
            using var game = new Session(data);
            Assert.Equal(written.CombatLevel, CombatController.Instance.CurrentLevel);
            Assert.Equal(written.CombatWave, CombatController.Instance.CurrentWave);
            Assert.Equal(written.BestCombatLevel, CombatController.Instance.BestLevel);
            Assert.Equal(written.Money, PlayerController.Instance.Money);
            Assert.Equal(written.PlayerLevel, PlayerController.Instance.Level);
            Assert.Equal(written.TotalTaps, PlayerController.Instance.TotalTaps);
            Assert.Equal(written.NextMissionIndex, MissionsController.Instance.NextMissionIndex);
            Assert.Equal(written.CurrentStoryIndex, StoryController.Instance.CurrentStoryIndex);
            Assert.Equal(written.CurrentTutorialStep, TutorialController.Instance.CurrentTutorialStep);
            Assert.False(AudioController.Instance.IsSoundOn);
            Assert.True(PowerUpsController.Instance.AutoTapDisabled);
            // Exactly one helper is unlocked, and it must come back in slot 1 at its saved level.
            var archer = FriendsController.Instance.FriendsState.Values.Single(s => s.Unlocked);
            var savedArcher = written.GetFriendState("archer");
            Assert.Equal((savedArcher.Slot, savedArcher.Level), (archer.Slot, archer.Level));
            Assert.Equal(1, archer.Slot);
        }

        [Fact]
        public void PausingSchedulesTheRemindersAndTheMoneyMultiplyOneWhileItCoolsDown()
        {
            using var game = new Session();
            // A pause first cancels every pending notification, then schedules the one-hour and
            // one-day reminders. With no boost cooling down, no boost reminder is scheduled.
            var plain = game.Run("pause");
            Assert.Contains("[Notifications] Cancel all", plain);
            Assert.Contains("[Notifications] Schedule in 3600s: Idle Tapper: ", plain);
            Assert.Contains("[Notifications] Schedule in 86400s: Idle Tapper: A whole day without tapping? The carrots are in danger!", plain);
            Assert.DoesNotContain("money boost", plain);
            Assert.Contains("[Notifications] Cancel all", game.Run("resume"));
            // While MoneyMultiply cools down, the pause also schedules a reminder for when the
            // boost is ready, here in 109 seconds.
            var cooling = game.Run("click Upgrades", "wait 1", "click MoneyMultiply", "wait 10", "pause");
            Assert.Contains("[Notifications] Schedule in 109s: Idle Tapper: The x2 money boost is ready again!", cooling);
        }

        [Fact]
        public void AnalyticsEventsAndAchievementsReachTheirServices()
        {
            using var game = new Session();
            Assert.Contains("[Analytics] Init", game.Output);
            // Each level reached sends an analytics event with the reset count, submits the level
            // as a score and steps two achievements.
            game.ReachLevel(2);
            var output = game.Output;
            Assert.Contains("[Analytics] Level 2 Reset=0", output);
            Assert.Contains("[GameServices] SubmitScore leaderboard_level_ranking 2", output);
            Assert.Contains("[GameServices] IncrementAchievementByCurrentSteps achievement_easy_peasy 5", output);
            Assert.Contains("[GameServices] IncrementAchievementByCurrentSteps achievement_just_starting 1", output);
            Assert.Contains("[Analytics] Ad Started Reward=Autotap", game.Run("click Upgrades", "wait 1", "click AutoTap"));
        }

        [Fact]
        public void RewardAssetsUnlockTheirHelperAndPayMoney()
        {
            using var game = new Session();
            game.Run("wait 1");
            // The archer's key object is taken from the controller's own state dictionary, so the
            // reward refers to the same key the lookup below uses.
            var archer = FriendsController.Instance.FriendsState.Keys.First(f => f.Key == "archer");
            var friendReward = ScriptableObject.CreateInstance<FriendReward>();
            // The reward's helper field is private, so it is set by reflection.
            typeof(FriendReward).GetField("_rewardFriendPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(friendReward, archer);
            friendReward.GetReward();
            Assert.True(FriendsController.Instance.FriendsState[archer].Unlocked);
            game.Run("click Upgrades", "wait 1");
            game.TapUntil("[BuyHelper]");

            var moneyReward = ScriptableObject.CreateInstance<MoneyReward>();
            // The money reward's private multiplier is set to 5.
            typeof(MoneyReward).GetField("_levelMoneyMultiplier", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(moneyReward, 5);
            game.Run("click UpgradeTap", "wait 1");
            var money = PlayerController.Instance.Money;
            moneyReward.GetReward();
            // With the multiplier at 5, the reward must add exactly 10, and the next look must
            // show the new total.
            Assert.Equal(money + 5 * 2, PlayerController.Instance.Money);
            Assert.Contains($"Money: {money + 10}" + NL, game.Look());
        }
    }
}

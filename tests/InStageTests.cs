/*
 * Drives the real scenes through Game's text commands and checks both the printed text and the
 * live objects. Commands include clicks by button name, drags over x y tile pairs, waits in
 * seconds, and queries (board, buttons, lobby, scene). The live objects checked are GamePlayer,
 * PlayerData, AudioManager and the camera. Each test makes its own Game. The restart tests call
 * Quit, then build a second Game on the first one's SaveFolder so the saved prefs carry over. Runs
 * are given 8 to 10 seconds to end before results are read.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Stop, reset, speed, hints, leaving, sound, kept progress, the camera and the fail path, through the host's scenes.</summary>
    public class InStageTests
    {
        /// <summary>
        /// Drag path as x y pairs, (0,1) → (1,1) → (2,1): the road these tests use to clear the
        /// first stage.
        /// </summary>
        const string ClearFirstStage = "drag 0 1 1 1 2 1";

        /// <summary>
        /// Returns null when no road is drawn on that tile, which the reset check relies on.
        /// </summary>
        static RoadTile Road(int x, int y) => GamePlayer.Instance.tileMap.GetRoadAt(new Vector2Int(x, y));

        [Fact]
        public void PlayButtonStopsTheRunAndResetClearsDrawnRoadsButNotHintRoads()
        {
            var game = new Game();
            game.OpenFirstStage();
            // Play is clicked twice, half a second apart, so the second click stops the run. The
            // board must then show the truck back at (-1,1), while the drawn road at (1,1) stays
            // joined to (0,1).
            game.Run("drag 0 1 1 1", "click play", "wait 0.5", "click play", "wait 1");
            Assert.Contains("truck at (-1,1)", game.Run("board"));
            Assert.True(Road(1, 1).IsConnectWith(new Vector2Int(0, 1)));

            game.Run("click reset", "wait 1");
            Assert.Null(Road(1, 1));

            // A road placed by the hint button must survive reset, unlike the player's own road
            // cleared just above.
            game.Run("click hint", "wait 2", "click reset", "wait 1");
            Assert.True(Road(1, 1).IsHintRoad);
        }

        [Fact]
        public void FastModeRunsAtThreeTimesAndIsKeptForTheNextStage()
        {
            var game = new Game();
            game.OpenFirstStage();
            // Speed is clicked before play, so the run starts in fast mode and Time.timeScale is
            // read a tenth of a second in. On the second stage a partial road is run, and the
            // scale must still be 3.
            game.Run("click speed", ClearFirstStage, "click play", "wait 0.1");
            Assert.Equal(3f, Time.timeScale);
            game.Run("wait 8", "click next", "wait 3", "drag 0 1 1 1", "click play", "wait 0.1");
            Assert.Equal(3f, Time.timeScale);
        }

        [Fact]
        public void HintShowsTheSolutionAndUsesOneHintThenThePopupGivesOneForAnAd()
        {
            var game = new Game();
            game.OpenFirstStage();
            game.Run("click hint", "wait 2");
            // A fresh player starts with 3 hints, so one hint leaves 2.
            Assert.Equal(2, GlobalVariables.PlayerInfo.GetItem(PlayerItem.Hint));
            // All hints at once (the stage check's way) adds only those not shown yet.
            GamePlayer.Instance.AddAllHints();
            // With all hints added the board holds the solution, so after 8 seconds the run has
            // cleared and a next button is shown.
            game.Run("click play", "wait 8");
            Assert.Contains("next", game.Run("buttons"));

            // Two uses take the count from 2 to 0. The hint press on the next stage therefore
            // offers watchAd. After the ad, the test expects 1 hint left and no popup.
            GlobalVariables.PlayerInfo.UseItem(PlayerItem.Hint);
            GlobalVariables.PlayerInfo.UseItem(PlayerItem.Hint);
            game.Run("click next", "wait 3", "click hint", "wait 1");
            Assert.Contains("watchAd", game.Run("buttons"));
            game.Run("click watchAd", "wait 1");
            Assert.Equal(1, GlobalVariables.PlayerInfo.GetItem(PlayerItem.Hint));
            Assert.DoesNotContain("watchAd", game.Run("buttons"));

            // The clear item clears nothing, so it is not taken.
            GlobalVariables.PlayerInfo.AddItem(PlayerItem.Clear);
            Assert.False(GamePlayer.Instance.ClickUseItemButton(PlayerItem.Clear));
            Assert.Equal(1, GlobalVariables.PlayerInfo.GetItem(PlayerItem.Clear));
        }

        [Fact]
        public void ClosingMidwayGivesUpAndLastStageLeadsToTheLobbyWithTheNextChapterOpen()
        {
            var game = new Game();
            game.OpenFirstStage();
            // Closing mid-stage must leave a logged analytics entry containing stage_giveup and
            // return to LobbyScene.
            game.Run("click close", "wait 3");
            Assert.Contains(FirebaseAnalytics.Logged, l => l.Contains("stage_giveup"));
            Assert.Equal("LobbyScene\n", game.Run("scene"));

            game.OpenFirstStage();
            // Clears the three Chapter1 stages in order. The third opens with a tutorial popup
            // that is closed before drawing. After that final clear, no next button may appear.
            game.Run(ClearFirstStage, "click play", "wait 8", "click next", "wait 3",
                "drag 0 1 0 0 1 0 2 0 2 1 2 2 3 2", "click play", "wait 8", "click next", "wait 3",
                "click tutorialClose", "wait 3", "drag 0 0 1 0 2 0 2 1 2 2 2 3 3 3", "click play", "wait 8");
            Assert.DoesNotContain("next", game.Run("buttons"));
            // A close pressed while the lobby button's zoom runs does not stop the way out.
            game.Run("click lobby", "click close", "wait 3");
            // After the last clear, the lobby must list Chapter1 as 3/3 cleared, with Chapter2 and
            // Chapter1_Prime open. Chapter2 must also be marked as shown.
            var lobby = game.Run("lobby");
            Assert.Contains("main1: Meadow (Chapter1) open, cleared 3/3", lobby);
            Assert.Contains("main2: Canyon (Chapter2) open", lobby);
            Assert.Contains("prime1: Meadow Prime (Chapter1_Prime) open", lobby);
            Assert.True(GlobalVariables.PlayerInfo.IsShownChapter("Chapter2"));
        }

        [Fact]
        public void SoundButtonsSwitchTheMusicAndEffectPlayers()
        {
            var game = new Game();
            var audio = AudioManager.Instance;
            // Both toggles are turned off in the lobby. Turning bgm on inside the stage must show
            // on the same AudioManager object read before the scene change.
            game.Run("click bgm", "click sfx");
            Assert.False(audio.playBGM);
            Assert.False(audio.playEffect);
            game.OpenFirstStage();
            game.Run("click bgm");
            Assert.True(audio.playBGM);
        }

        [Fact]
        public void ProgressComesBackAfterARestart()
        {
            var game = new Game();
            game.OpenFirstStage();
            // Left behind for the restart: fast mode, stage 1 cleared, and a road (0,1) → (0,0) →
            // (1,0) on stage 2 that is never run.
            game.Run("click speed", ClearFirstStage, "click play", "wait 8", "click next", "wait 3", "drag 0 1 0 0 1 0");
            game.Quit();

            // The same folder lets the new Game read the first one's prefs. The clear, the
            // unfinished stage 2 road, fast mode and the unused 3 hints must all come back.
            var again = new Game(saveFolder: game.SaveFolder);
            Assert.Contains("main1.stage1: cleared", again.Run("lobby"));
            again.Run("click main1.stage2", "wait 3");
            Assert.True(Road(0, 0).IsConnectWith(new Vector2Int(1, 0)));
            Assert.Equal(GlobalVariables.TruckSpeedMode.Fast, GlobalVariables.SpeedMode);
            Assert.Equal(3, GlobalVariables.PlayerInfo.GetItem(PlayerItem.Hint));
        }

        [Fact]
        public void TheCloudCopyBringsClearsAndUnlocksBackOnANewDevice()
        {
            var game = new Game();
            game.OpenFirstStage();
            game.Run(ClearFirstStage, "click play", "wait 8", "click lobby", "wait 3");
            game.Quit();
            // With the local PlayerPrefs.json removed, the stage 1 clear and the stage 2 unlock
            // checked below must still be reported.
            File.Delete(Path.Combine(game.SaveFolder, "PlayerPrefs.json"));

            var again = new Game(saveFolder: game.SaveFolder);
            var lobby = again.Run("lobby");
            Assert.Contains("main1.stage1: cleared", lobby);
            Assert.Contains("main1.stage2: open", lobby);
        }

        [Fact]
        public void PointerPansAndScrollZoomsWithinTheClamps()
        {
            var game = new Game();
            game.OpenFirstStage();
            var cam = Camera.main;
            var mover = UnityEngine.Object.FindObjectOfType<CameraMover>();
            // A negative zoom drives toward minZoom, and the size must land within 10% above it.
            // Zoom 30 overshoots the other way and is held within 10% below maxZoom, then settles
            // within 1% of it after 2 seconds.
            game.Run("zoom -3");
            Assert.InRange(cam.orthographicSize, mover.minZoom, mover.minZoom * 1.1f);
            game.Run("zoom 30");
            // Zooming past a clamp is resisted, not pushed further past it.
            Assert.InRange(cam.orthographicSize, mover.maxZoom * 0.9f, mover.maxZoom);
            game.Run("wait 2");
            Assert.InRange(cam.orthographicSize, mover.maxZoom * 0.99f, mover.maxZoom * 1.01f);
            var before = cam.transform.position;
            // Pans between the two screen points given. Any change in the camera position counts.
            game.Run("pan 540 960 200 600");
            Assert.NotEqual(before, cam.transform.position);
            // The camera settles with the scene's centre (the origin: no colliders when the stage
            // starts) under the panel.
            game.Run("wait 3");
            var panel = Engine.FindAll<RectTransform>().First(r => r.name == "panel");
            // The origin's screen point must end within 10 pixels of the panel's position.
            Assert.InRange(Vector2.Distance(cam.WorldToScreenPoint(Vector3.zero), panel.position), 0f, 10f);
        }

        [Fact]
        public void AFailedRunReportsDeadEndOrMisdeliveryAndHighlightsTheUnfilledDestination()
        {
            // Achievement ids are written to Console, not to the command output, so Console is
            // captured before the game starts.
            var console = new StringWriter();
            Console.SetOut(console);
            var game = new Game();
            game.OpenFirstStage();
            // The road (0,1) → (0,0) → (1,0) ends in a dead end on the first stage. That run must
            // report ACHIEVEMENT_ID_CUL_DE_SAC and offer no next button.
            game.Run("drag 0 1 0 0 1 0", "click play", "wait 8");
            Assert.Contains("ACHIEVEMENT_ID_CUL_DE_SAC", console.ToString());
            Assert.DoesNotContain("next", game.Run("buttons"));

            game.Run("click play", "click reset", "click next");
            // Stage 1 was never cleared, so stage index 1 of Chapter1 is unlocked by hand before
            // it is opened from the lobby.
            GlobalVariables.PlayerInfo.UnlockStage("Chapter1", 1);
            game.Run("click close", "wait 3", "click main1.stage2", "wait 3", "drag 0 1 0 0 1 0 2 0 3 0 3 1 3 2 4 2", "click play", "wait 10");
            Assert.Contains("ACHIEVEMENT_ID_MISDELIVERY", console.ToString());
            // After the misdelivery run, the destination at (2,3) on stage 2 must still be
            // incomplete.
            var destination = (WaterDestinationBehaviour)GamePlayer.Instance.tileMap.GetTileAt(new Vector2Int(2, 3)).TileObject.Behaviour;
            Assert.False(destination.TileObject.IsComplete());
        }
    }
}

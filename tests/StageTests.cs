/*
 * Each test builds a fresh Game and may unlock stages or chapters through
 * GlobalVariables.PlayerInfo before any click. It then passes text commands such as click, wait
 * and drag to game.Run, and checks either the text that Run returns or board state read from
 * GamePlayer.Instance.tileMap. Map, Road and SuccessShown read only the board that is currently
 * loaded, so they are meaningful only after a stage has opened. SuccessShown reads a private field
 * by reflection, so renaming that field fails at run time rather than at compile time.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Start, stage pick, stage load, road drawing and play, driven through the scenes the host builds.</summary>
    public class StageTests
    {
        /// <summary>
        /// Read on every use, so after a stage is reopened this points at the newly loaded board
        /// rather than the old one.
        /// </summary>
        static TileMap Map => GamePlayer.Instance.tileMap;
        /// <summary>
        /// Tests treat a null result as a cell that has no road.
        /// </summary>
        static RoadTile Road(int x, int y) => Map.GetRoadAt(new Vector2Int(x, y));

        /// <summary>
        /// Indexes the tile's indicator array by the enum's integer value. If the private field is
        /// renamed, GetField returns null and this throws.
        /// </summary>
        static bool SuccessShown(int x, int y, RoadDirection side) =>
            (bool)typeof(TileObjects.TileIndicator).GetField("_enabled", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Map.GetTileAt(new Vector2Int(x, y)).SuccessIndicator[(int)side]);

        [Fact]
        public void TheLobbyOpensTheFirstChapterOnlyWithThreeHintsAndLobbyMusic()
        {
            var game = new Game();
            var lobby = game.Run("lobby");
            Assert.Contains("main1: Meadow (Chapter1) open, cleared 0/3", lobby);
            Assert.Contains("prime1: Meadow Prime (Chapter1_Prime) locked", lobby);
            Assert.Contains("main2: Canyon (Chapter2) locked", lobby);
            Assert.Contains("prime2: Canyon Prime (Chapter2_Prime) locked", lobby);
            // A new game starts with 3 hints. The first-clear test below expects 4.
            Assert.Equal(3, GlobalVariables.PlayerInfo.GetItem(PlayerItem.Hint));
            // Reads the private music player by reflection and checks the clip it last played.
            var music = (AudioSource)typeof(AudioManager).GetField("bgmPlayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AudioManager.Instance);
            Assert.Equal("lobbyBgm", music.lastPlayed.name);
        }

        [Fact]
        public void AChapterButtonTogglesItsStagesAndALockedStageStaysInTheLobby()
        {
            var game = new Game();
            game.Run("click main1", "wait 1");
            Assert.Contains("(Chapter1) open, cleared 0/3, stages shown", game.Run("lobby"));
            // A second click on the same chapter hides the stage list again.
            game.Run("click main1", "wait 1");
            Assert.DoesNotContain("stages shown", game.Run("lobby"));

            // Stage 2 is still locked, so the click changes nothing and the scene stays the lobby.
            game.Run("click main1.stage2", "wait 2");
            Assert.Equal("LobbyScene\n", game.Run("scene"));
        }

        [Fact]
        public void AStageLoadsItsBoardNameAndTruckAndWaterTakesNoRoad()
        {
            var game = new Game();
            // The index is one lower than the button it opens, as with 2 and stage3 below.
            GlobalVariables.PlayerInfo.UnlockStage("Chapter1", 1);
            game.Run("click main1.stage2", "wait 3");
            Assert.Contains("StageNameUI: Meadow 2", game.Run("texts"));
            Assert.IsType<TileWater>(Map.GetTileAt(new Vector2Int(1, 1)));
            Assert.Equal(WaterType.Yellow, Map.GetTileAt(new Vector2Int(0, 2)).TileObject.WaterType);
            Assert.IsType<WaterDestination>(Map.GetTileAt(new Vector2Int(2, 3)).TileObject);
            Assert.Equal(RoadDirection.Left, Road(0, 1).DirFrom);
            Assert.Equal(RoadDirection.Right, Road(3, 2).DirFrom);
            // The truck starts one cell left of the board, outside it, and the end tile sits past
            // the right edge at (4,2).
            Assert.Contains("truck at (-1,1)", game.Run("board"));
            Assert.Equal(new Vector2Int(4, 2), Map.EndOuterTilePos);
            Assert.True(Engine.FindAll<MapOuterObject>().Count > 0);
            // No tutorial on this stage and no capacity bubble before the second chapter pair.
            Assert.True(InputManager.Instance.touchEnable);
            Assert.Empty(Engine.FindAll<TutorialPopup>());
            Assert.DoesNotContain("textBubble", game.Run("texts"));

            // The drag targets (1,1), a water tile, so no road is placed there.
            game.Run("drag 0 1 1 1");
            Assert.Null(Road(1, 1));
        }

        [Fact]
        public void TheTutorialStageTakesNoRoadUntilItsPopupIsClosed()
        {
            var game = new Game();
            GlobalVariables.PlayerInfo.UnlockStage("Chapter1", 2);
            // The drag happens while the tutorial popup is still open, so it places nothing.
            game.Run("click main1.stage3", "wait 3", "drag 0 0 1 0");
            Assert.Null(Road(1, 0));
            Assert.Contains("tutorialClose", game.Run("buttons"));

            game.Run("click tutorialClose", "wait 2", "drag 0 0 1 0");
            Assert.True(Road(1, 0).IsConnectWith(new Vector2Int(0, 0)));
        }

        [Fact]
        public void ALaterPrimeStageShowsTheTruckCapacity()
        {
            var game = new Game();
            GlobalVariables.PlayerInfo.UnlockChapter("Chapter2_Prime");
            game.Run("click prime2.stage1", "wait 4");
            var texts = game.Run("texts");
            // Unlocking the whole prime chapter is enough to open its first stage.
            Assert.Contains("textBubble: 3", texts);
            Assert.Contains("truckMaxText: 3", texts);
        }

        [Fact]
        public void DrawnRoadsMoveTheIndicatorsAndComeBackWhenTheStageIsReopened()
        {
            var game = new Game();
            game.OpenFirstStage();
            // The three-cell path lights the success indicator on the upper side of tile (2,0).
            game.Run("drag 0 1 1 1 2 1");
            Assert.True(SuccessShown(2, 0, RoadDirection.Up));
            // Dragging back from (2,1) to (1,1) removes the last segment, and the indicator turns
            // off.
            game.Run("drag 1 1 2 1 1 1");
            Assert.False(SuccessShown(2, 0, RoadDirection.Up));

            // On reopening, only the kept segment comes back and the removed one does not.
            game.Run("click close", "wait 3");
            game.OpenFirstStage();
            Assert.True(Road(1, 1).IsConnectWith(new Vector2Int(0, 1)));
            Assert.False(Road(1, 1).IsConnectWith(new Vector2Int(2, 1)));
        }

        [Fact]
        public void AFirstClearOfAChaptersLastStageDropsItsHintAndReportsAchievementsAndScore()
        {
            // Console output is captured so the achievement and leaderboard lines can be searched.
            var console = new StringWriter();
            Console.SetOut(console);
            var game = new Game();
            GlobalVariables.PlayerInfo.UnlockStage("Chapter1", 2);
            game.Run("click main1.stage3", "wait 3", "click tutorialClose", "wait 2",
                "drag 0 0 1 0 2 0 2 1 2 2 2 3 3 3", "click play", "wait 8");
            Assert.Equal(4, GlobalVariables.PlayerInfo.GetItem(PlayerItem.Hint));
            Assert.Contains("[achievement] ACHIEVEMENT_ID_FIRST_STAGE 100", console.ToString());
            Assert.Contains("[achievement] ACHIEVEMENT_ID_FIRST_CHAPTER 100", console.ToString());
            Assert.Contains("[leaderboard] score 1", console.ToString());
        }
    }
}

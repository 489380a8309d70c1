/*
 * Checks game rules on small boards built in code rather than loaded from stage files. Open puts a
 * MapInfoVerB into GlobalVariables.EditorMapInfo and selects SandBoxMap mode with no chapter. It
 * then loads Ingame, waits three seconds and clears EditorMapInfo again. Roads are drawn with drag
 * commands, and Play runs GameLogic over the board silently, leaving each object's end state for
 * the assertions. The last test skips scenes and calls ClearStage on maps loaded by MapSerializer
 * to check unlocks and hint drops.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The rules the jobs rest on: GameLogic on each object kind, road drawing, stage clears.</summary>
    public class RuleTests
    {
        /// <summary>
        /// The running GamePlayer's board; only meaningful after Open has loaded Ingame.
        /// </summary>
        static TileMap Map => GamePlayer.Instance.tileMap;

        /// <summary>
        /// Reads the object on tile (x, y) as kind T. If the tile holds another kind, the cast
        /// throws InvalidCastException.
        /// </summary>
        static T At<T>(int x, int y) where T : TileObject => (T)Map.GetTileAt(new Vector2Int(x, y)).TileObject;

        /// <summary>
        /// Builds one object at (x, y), setting the named integer parameters in the order given.
        /// For example, Obj(WaterSource, 1, 2, Max(1), Water(Pure)) sets max to 1 and waterType to
        /// Pure's enum value.
        /// </summary>
        static TileObjectInfo Obj(TileObjectType type, int x, int y, params (string name, int value)[] param)
        {
            var info = new TileObjectInfo(new Vector2Int(x, y), type);
            foreach (var p in param)
            {
                info.SetParam(p.name, p.value);
            }
            return info;
        }

        /// <summary>Opens a map built here as the editor's test play does (SandBoxMap mode).</summary>
        static Game Open(int width, int height, Vector2Int start, Vector2Int end, int truck, params TileObjectInfo[] objects)
        {
            var info = new MapInfoVerB { StageName = "rules", MapWidth = width, MapHeight = height, StartPos = start, EndPos = end, TruckSize = truck };
            info.TileObjects.AddRange(objects);
            return Open(info);
        }

        static Game Open(MapInfoVerB info)
        {
            var game = new Game();
            // Set before LoadScene so the scene starts with this map. It is set back to null after
            // the wait, because a later Game does not reset it.
            GlobalVariables.EditorMapInfo = info;
            GlobalVariables.CurrentGameMode = GlobalVariables.GameMode.SandBoxMap;
            // As in the editor, no chapter is selected.
            GlobalVariables.SelectedChapterName = "";
            GlobalVariables.StageIndex = -1;
            SceneManager.LoadScene("Ingame");
            // Lets the scene load and the board build before any drag command is sent.
            game.Run("wait 3");
            GlobalVariables.EditorMapInfo = null;
            return game;
        }

        /// <summary>A silent run of the board as it stands; objects keep their end state.</summary>
        static GameLogic Play()
        {
            // A new GameLogic per call, so gameClear and DestNotFull reflect this run only. The
            // false argument to RunGame gives the silent run.
            var logic = new GameLogic();
            Map.RunGame(logic, false);
            return logic;
        }

        /// <summary>
        /// Shorthand for parameter pairs: Max sets max, and Water stores the enum's int under
        /// waterType.
        /// </summary>
        static (string, int) P(string name, int value) => (name, value);
        static (string, int) Max(int value) => ("max", value);
        static (string, int) Water(WaterType type) => ("waterType", (int)type);

        [Fact]
        public void OnlyOneUsableSourceIsTakenAndColoursMixIntoTheMatchingDestination()
        {
            // The road runs along y = 1 and each source sits above or below a road tile. At x = 1
            // two sources face the truck and neither gives water. At x = 3 Yellow is left and Pure
            // gives 1. The Red destination at (4,0) ends at 2, so Red at x = 2 gave the other
            // unit, and the truck finishes empty.
            var game = Open(5, 3, new Vector2Int(0, 1), new Vector2Int(4, 1), 3,
                Obj(TileObjectType.WaterSource, 1, 2, Max(1), Water(WaterType.Pure)),
                Obj(TileObjectType.WaterSource, 1, 0, Max(1), Water(WaterType.Purple)),
                Obj(TileObjectType.WaterSource, 2, 2, Max(1), Water(WaterType.Red)),
                Obj(TileObjectType.WaterSource, 3, 2, Max(1), Water(WaterType.Yellow)),
                Obj(TileObjectType.WaterSource, 3, 0, Max(1), Water(WaterType.Pure)),
                Obj(TileObjectType.WaterDestination, 4, 0, Max(2), Water(WaterType.Red)));
            game.Run("drag 0 1 1 1 2 1 3 1 4 1");
            Assert.True(Play().gameClear);
            // Two usable sources side by side give nothing; Yellow does not mix into Red; Pure does.
            Assert.Equal(1, At<WaterSource>(1, 2).Amount);
            Assert.Equal(1, At<WaterSource>(1, 0).Amount);
            Assert.Equal(1, At<WaterSource>(3, 2).Amount);
            Assert.Equal(0, At<WaterSource>(3, 0).Amount);
            Assert.Equal(2, At<WaterDestination>(4, 0).Amount);
            Assert.Equal(0, Map.truck.WaterHolder.Amount);
        }

        [Fact]
        public void TheBoilerBoilsBeforeDeliveryAndAPlainDestinationRefusesBoiledWater()
        {
            // The truck loads 2 Pure at (0,1); at (1,1) the boiler is above and the boiled-water
            // destination below. That destination fills with 1. The remaining unit stays boiled in
            // the truck, and the plain destination at (2,0) takes none, so the run is not cleared
            // and DestNotFull is set.
            var game = Open(3, 3, new Vector2Int(0, 1), new Vector2Int(2, 1), 2,
                Obj(TileObjectType.WaterSource, 0, 2, Max(2), Water(WaterType.Pure)),
                Obj(TileObjectType.Boiler, 1, 2),
                Obj(TileObjectType.WaterDestination, 1, 0, Max(1), Water(WaterType.Pure), P("boiled", 1)),
                Obj(TileObjectType.WaterDestination, 2, 0, Max(1), Water(WaterType.Pure)));
            game.Run("drag 0 1 1 1 2 1");
            var logic = Play();
            Assert.False(logic.gameClear);
            Assert.True(logic.DestNotFull);
            Assert.True(At<WaterDestination>(1, 0).IsComplete());
            Assert.Equal(0, At<WaterDestination>(2, 0).Amount);
            Assert.True(Map.truck.WaterHolder.IsBoiled);
        }

        [Fact]
        public void ATunnelTakesRoadsOnlyAtItsEntranceAndCarriesTheTruckToItsPartner()
        {
            // The tunnel at (1,0) opens to the left and leads to (3,0); the one at (3,0) opens to
            // the right and leads back. A road from (2,0) meets (1,0) on its closed side and is
            // refused. A road from (0,0) enters properly and also draws (3,0) → (4,0). From there,
            // (4,0) → (4,1) reaches the end.
            var game = Open(5, 2, new Vector2Int(0, 0), new Vector2Int(4, 1), 1,
                Obj(TileObjectType.UnderpassTile, 1, 0, P("dirFrom", (int)RoadDirection.Left), P("x", 3), P("y", 0)),
                Obj(TileObjectType.UnderpassTile, 3, 0, P("dirFrom", (int)RoadDirection.Right), P("x", 1), P("y", 0)));
            game.Run("drag 2 0 1 0");
            Assert.False(At<UnderpassTile>(1, 0).IsConnectWith(new Vector2Int(2, 0)));
            // The road into one end draws the road out of the far end.
            game.Run("drag 0 0 1 0");
            Assert.True(Map.GetRoadAt(new Vector2Int(4, 0)).IsConnectWith(new Vector2Int(3, 0)));
            game.Run("drag 4 0 4 1");
            Assert.True(Play().gameClear);
        }

        [Fact]
        public void IceCarriesRoadsAndTheTruckStraightOnNeverRoundATurn()
        {
            // The drag turns up at the ice on (1,1), but the road instead continues straight to
            // (2,1). The truck follows it there and misses the end at (1,2).
            var game = Open(3, 3, new Vector2Int(0, 1), new Vector2Int(1, 2), 1,
                Obj(TileObjectType.IceRoad, 1, 1));
            game.Run("drag 0 1 1 1 1 2");
            Assert.True(Map.GetRoadAt(new Vector2Int(2, 1)).IsConnectWith(new Vector2Int(1, 1)));
            var logic = Play();
            Assert.False(logic.gameClear);
            Assert.Equal(new Vector2Int(2, 1), Map.truck.Pos);
        }

        [Fact]
        public void ATrampolineJumpsToItsLandingWhichNoRoadMayEnter()
        {
            // The first path goes round the obstacle and tries to enter the landing from (3,1).
            // The truck stops at (3,1) without clearing. Drawing onto the trampoline at (1,0)
            // instead gives a clear.
            var game = Open(5, 2, new Vector2Int(0, 0), new Vector2Int(4, 0), 1,
                Obj(TileObjectType.Trampoline, 1, 0, P("x", 3), P("y", 0)),
                Obj(TileObjectType.Obstacle, 2, 0),
                Obj(TileObjectType.TrampolineLanding, 3, 0));
            game.Run("drag 0 0 0 1 1 1 2 1 3 1 3 0");
            Assert.False(Play().gameClear);
            Assert.Equal(new Vector2Int(3, 1), Map.truck.Pos);

            game.Run("drag 0 0 1 0");
            Assert.True(Play().gameClear);
        }

        [Fact]
        public void ASwitchTurnsItsCurveAsTheTruckPasses()
        {
            // The path passes the switch at (1,0) first and reaches the curve from (2,1) before
            // going up to (1,2). The run clears only because the switch has turned the curve,
            // which ends with FixedDirFrom Right.
            var game = Open(3, 3, new Vector2Int(0, 0), new Vector2Int(1, 2), 1,
                Obj(TileObjectType.SwitchTile, 1, 0, P("x", 1), P("y", 1)),
                Obj(TileObjectType.HarryPotterCurve, 1, 1, P("dirFrom", (int)RoadDirection.Left), P("dirTo", (int)RoadDirection.Down)));
            // The curve joins left and down; only turned (right and up) does it lead to the end.
            game.Run("drag 0 0 1 0 2 0 2 1 1 1 1 2");
            Assert.True(Play().gameClear);
            Assert.Equal(RoadDirection.Right, At<HarryPotterCurve>(1, 1).FixedDirFrom);
        }

        [Fact]
        public void AMovingRoadIsCrossedOnlyAtRightAnglesToItsMoveDirection()
        {
            // The moving road at (1,1) moves Up, so a road from (1,0) along that axis is refused.
            // The crossing from left to right is accepted and clears.
            var game = Open(3, 3, new Vector2Int(0, 1), new Vector2Int(2, 1), 1,
                Obj(TileObjectType.MoveRoadTile, 1, 1, P("moveDir", (int)RoadDirection.Up)));
            game.Run("drag 1 0 1 1");
            Assert.False(At<MoveRoadTile>(1, 1).IsConnectWith(new Vector2Int(1, 0)));
            game.Run("drag 0 1 1 1 2 1");
            Assert.True(Play().gameClear);
        }

        [Fact]
        public void DrawRoadRefusesWaterObstaclesFarTilesAndHintRoads()
        {
            // A 3 × 3 map whose solution is straight along y = 1, with the tile at (1,2) set to
            // value 1 and an obstacle at (1,0).
            var info = new MapInfoVerB { StageName = "rules", MapWidth = 3, MapHeight = 3, StartPos = new Vector2Int(0, 1), EndPos = new Vector2Int(2, 1), TruckSize = 1 };
            info.Tiles.Add(new TileInfo(new Vector2Int(1, 2), 1));
            info.TileObjects.Add(Obj(TileObjectType.Obstacle, 1, 0));
            info.SolutionList = new[] { (0, RoadDirection.Left, RoadDirection.Right), (1, RoadDirection.Left, RoadDirection.Right), (2, RoadDirection.Right, RoadDirection.Left) }
                .Select(r => new SolutionRoad(new Vector2Int(r.Item1, 1), r.Item2, r.Item3)).ToList();
            var game = Open(info);
            // Refused in turn: a road from the tile at (1,2), a road from the obstacle, and a jump
            // between tiles two apart. None may leave a road behind.
            Assert.False(Map.DrawRoad(new Vector2Int(1, 2), new Vector2Int(1, 1)));
            Assert.False(Map.DrawRoad(new Vector2Int(1, 0), new Vector2Int(1, 1)));
            Assert.False(Map.DrawRoad(new Vector2Int(2, 2), new Vector2Int(0, 2)));
            Assert.Null(Map.GetRoadAt(new Vector2Int(1, 2)));
            Assert.Null(Map.GetRoadAt(new Vector2Int(0, 2)));

            // After the hint lays the solution, a road onto the hint tile at (0,1) is refused. The
            // hint roads alone then clear the run.
            game.Run("click hint", "wait 2");
            Assert.False(Map.DrawRoad(new Vector2Int(0, 2), new Vector2Int(0, 1)));
            Assert.True(Play().gameClear);
        }

        [Fact]
        public void ClearingAStageUnlocksTheNextAndALastStageItsChaptersWithDropsOnlyOnce()
        {
            new Game();
            var player = GlobalVariables.PlayerInfo;
            var maps = new MapSerializer();
            // Sets the chapter and stage index the clear is credited to, then clears the map
            // loaded by name.
            void Clear(string chapter, int index, string stage)
            {
                GlobalVariables.SelectedChapterName = chapter;
                GlobalVariables.StageIndex = index;
                player.ClearStage(maps.LoadMapInfo(stage));
            }

            // Clearing index 0 unlocks index 1 only, not the next chapter.
            Clear("Chapter1", 0, "stage1_1");
            Assert.True(player.IsStageUnlocked("Chapter1", 1));
            Assert.False(player.IsChapterUnlocked("Chapter2"));
            // Index 2 is Chapter1's last stage. Clearing it opens Chapter2 and Chapter1_Prime and
            // drops one hint, taking 3 to 4. The second clear must not drop another.
            Clear("Chapter1", 2, "stage1_3");
            Assert.True(player.IsChapterUnlocked("Chapter2"));
            Assert.True(player.IsChapterUnlocked("Chapter1_Prime"));
            Assert.Equal(4, player.GetItem(PlayerItem.Hint));
            Clear("Chapter1", 2, "stage1_3");
            Assert.Equal(4, player.GetItem(PlayerItem.Hint));
            // The last main chapter has no next one: only its prime chapter opens.
            Clear("Chapter2", 2, "stage2_3");
            Assert.True(player.IsChapterUnlocked("Chapter2_Prime"));
        }
    }
}

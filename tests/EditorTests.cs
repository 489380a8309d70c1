/*
 * Drives the map editor scene through script lines ("click", "tap", "rtap", "type", "wait") and
 * checks the map it builds, the files it saves and the stage checks it runs. It then tests the map
 * serializer, the editor's tap cycles and the solver directly. Each test gets its own temp folder
 * as Application.dataPath, so maps saved in one test are not seen by another. The private tile
 * map, its object dictionary and end position are read by reflection from the MapEditorManager
 * singleton, so those helpers only work once a Game has opened the editor scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The map editor ("MapGenerate") and the tools beside it, then the rules they rest
    /// on. Application.dataPath, where the editor saves, is a temp folder.</summary>
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// Read before the constructor body runs, so Dispose can put the data path back; a new temp
        /// folder is made for each test, since xUnit builds a new instance per test.
        /// </summary>
        readonly string dataPath = Engine.DataPath, resources = Engine.ResourcesFolder;
        readonly string temp = Directory.CreateTempSubdirectory("editor-test").FullName;

        /// <summary>
        /// Points the data path at this test's temp folder and clears the editor map info, the
        /// solved flag and the chapter choice kept in GlobalVariables.
        /// </summary>
        public EditorTests()
        {
            Engine.ResourcesFolder = resources;
            Engine.DataPath = temp;
            GlobalVariables.EditorMapInfo = null;
            GlobalVariables.EditorInGameSolutionCleared = false;
            GlobalVariables.SelectedChapterName = "";
        }

        /// <summary>
        /// Puts back the data path and resets the map info and the game mode to RealGame for the
        /// tests that follow.
        /// </summary>
        public void Dispose()
        {
            Engine.DataPath = dataPath;
            GlobalVariables.EditorMapInfo = null;
            GlobalVariables.CurrentGameMode = GlobalVariables.GameMode.RealGame;
        }

        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// Read afresh on each use rather than cached, so it gives the map the editor holds at that
        /// moment.
        /// </summary>
        static TileMap Map => (TileMap)typeof(MapEditorManager).GetField("tileMap", Private).GetValue(MapEditorManager.Instance);
        static Dictionary<Vector2Int, TileObject> Objects => (Dictionary<Vector2Int, TileObject>)typeof(TileMap).GetField("tileObjects", Private).GetValue(Map);
        /// <summary>
        /// Null for an empty tile; At&lt;T&gt; then casts, so a different type there throws
        /// InvalidCastException while an empty tile stays null.
        /// </summary>
        static TileObject At(int x, int y) => Objects.GetValueOrDefault(V(x, y));
        static T At<T>(int x, int y) where T : TileObject => (T)At(x, y);
        static Vector2Int V(int x, int y) => new Vector2Int(x, y);

        /// <summary>What Debug.Log and Debug.LogError print while the action runs.</summary>
        static string Logged(Action action)
        {
            // Both streams go to one writer so errors and plain logs keep their order, and the
            // finally puts the console back even if the action throws.
            TextWriter output = Console.Out, error = Console.Error;
            var log = new StringWriter();
            Console.SetOut(log);
            Console.SetError(log);
            try { action(); }
            finally { Console.SetOut(output); Console.SetError(error); }
            return log.ToString();
        }

        /// <summary>5x5, start (0,0) on the left, end (4,4) on the right, source (1,1), destination (3,3).</summary>
        static Game SourceAndDestination()
        {
            var game = new Game("MapGenerate");
            // "click" picks an editor mode by its button and "tap x y" applies that mode to the
            // tile.
            game.Run("click source", "tap 1 1", "click dest", "tap 3 3");
            return game;
        }

        /// <summary>
        /// Hands the solver the editor's current truck, objects, end positions, size and tiles, all
        /// read through the reflection helpers.
        /// </summary>
        static List<List<RoadTile>> Solve() => GameSolver.Instance.SolveGame(Map.truck, Objects,
            (Vector2Int)typeof(TileMap).GetField("endPos", Private).GetValue(Map), Map.EndOuterTilePos, Map.width, Map.height, Map.Tiles);

        [Fact]
        public void EveryModeBuildsOnATile()
        {
            var game = new Game("MapGenerate");
            // Widens and lowers the map first so the taps below, up to x 10, fall inside it.
            game.Run(Enumerable.Repeat("click upWidth", 8).Append("click downHeight").ToArray());
            Assert.Equal((11, 4), (Map.width, Map.height));
            // One tap per mode: a first source is Purple with Max 1, bigHouse places a destination
            // that is boiled unlike a plain dest, the rotate tap gives the obstacle an angle of
            // 90, and tile mode changes the tile at (7,0) rather than adding an object.
            game.Run("click source", "tap 1 1", "click dest", "tap 3 3", "click bigHouse", "tap 4 3", "click boiler", "tap 5 2",
                "click ice", "tap 0 3", "click obstacle", "tap 9 0", "click rotate", "tap 9 0", "click tile", "tap 7 0");
            Assert.Equal((WaterType.Purple, 1, false, true), (At<WaterSource>(1, 1).WaterType, At<WaterSource>(1, 1).Max, At<WaterDestination>(3, 3).IsBoiled, At<WaterDestination>(4, 3).IsBoiled));
            Assert.Equal((typeof(WaterBoiler), typeof(IceRoad), 90), (At(5, 2).GetType(), At(0, 3).GetType(), At(9, 0).GenerateInfo().GetParam("angle")));
            Assert.IsType<TileWater>(Map.GetTileAt(V(7, 0)));

            // A curve: a blank, then the curve (four turns), then its switch, which targets a tile.
            game.Run("click curve", "tap 6 1", "tap 6 1", "tap 2 1", "tap 2 1");
            Assert.Equal((RoadDirection.Down, RoadDirection.Right), (At<HarryPotterCurve>(6, 1).FixedDirFrom, At<HarryPotterCurve>(6, 1).FixedDirTo));
            game.Run("tap 2 1", "tap 2 1", "tap 2 1", "tap 2 1");
            Assert.Equal(V(0, 0), At<SwitchTileObject>(2, 1).TargetPos);
            // Tapping the switch again and then tapping (6,1) moves its target there.
            game.Run("tap 2 1", "tap 6 1", "rtap 0 0");
            Assert.Equal(V(6, 1), At<SwitchTileObject>(2, 1).TargetPos);

            // A landing tapped again is a trampoline; selected, it targets the next tile tapped.
            game.Run("click trampoline", "tap 8 3", "tap 10 3", "tap 10 3", "tap 10 3", "tap 8 3", "rtap 0 0");
            Assert.Equal((typeof(TrampolineLanding), V(8, 3)), (At(8, 3).GetType(), At<TrampolineTile>(10, 3).NextPos));

            // Remove mode clears (9,0), and the right tap clears (5,2) too. Start and end on edge
            // tiles put the outer tiles one step outside the map: (0,2) gives (-1,2) and (10,1)
            // gives (11,1) on the 11-wide map.
            game.Run("click remove", "tap 9 0", "rtap 5 2", "click start", "tap 0 2", "click end", "tap 10 1");
            Assert.Equal((null, null, V(-1, 2), V(11, 1)), (At(9, 0), At(5, 2), Map.StartOuterTilePos, Map.EndOuterTilePos));
            // Select is lazy, so each tap on the outer start tile runs inside ToArray, once per
            // element; the truck size steps 2, 3 and back to 1.
            var sizes = Enumerable.Range(0, 3).Select(_ => { game.Run("tap -1 2"); return Map.truck.WaterHolder.Max; });
            Assert.Equal(new[] { 2, 3, 1 }, sizes.ToArray());
        }

        [Fact]
        public void SaveAsksBeforeOverwritingAndLoadsByNameAndFromBothTabs()
        {
            var game = SourceAndDestination();
            game.Run("type FileName mymap", "click save");
            // Saved into the temp data path as the name plus ".xml".
            Assert.True(File.Exists(Path.Combine(temp, "mymap.xml")));
            Assert.DoesNotContain("realSave", game.Run("buttons"));
            // A second save to a name already on disk does not write at once but shows the
            // realSave button to confirm.
            game.Run("click save");
            Assert.Contains("realSave", game.Run("buttons"));
            // The tap made while the question is open places nothing.
            game.Run("click source", "tap 0 4", "click closePopup");
            Assert.Null(At(0, 4));
            game.Run("click removeAll");
            Assert.Empty(Objects);
            game.Run("type FileName mymap", "click load");
            Assert.Equal(2, Objects.Count);
            // A name with no map leaves the map as it is.
            game.Run("type FileName nosuchmap", "click load");
            Assert.Equal(2, Objects.Count);

            // Saved under a chapter stage's name, with no solution: marked red and reported.
            game.Run("type FileName stage1_2", "click save", "click realSave");
            // The stage list has one name per line, with "(no solution)" after maps saved without
            // one.
            Assert.Contains("stage1_1\nstage1_2 (no solution)\nstage1_3\n", game.Run("stages"));
            var log = Logged(() => game.Run("click checkSolutions"));
            Assert.Contains("Stage stage1_2 doesn't have solution", log);
            // stage1_1 has a solution, so it is not reported.
            Assert.DoesNotContain("stage1_1", log);
            game.Run("click stage1_1");
            Assert.Equal((3, 3), (Map.width, Map.height));
            Assert.Contains("mymap (no solution)\n", game.Run("click allTab", "stages"));
            game.Run("click mymap");
            Assert.Equal((5, 5), (Map.width, Map.height));

            // A tank that holds water keeps it through a save.
            var tank = new MapInfoVerB { StageName = "tank", MapWidth = 3, MapHeight = 3, StartPos = V(0, 1), EndPos = V(2, 1), TruckSize = 1 };
            tank.TileObjects.Add(Obj(TileObjectType.WaterDestination, 1, 0, ("max", 2), ("amount", 1)));
            // Loaded straight from the info rather than through the editor's buttons, then saved
            // and loaded by name.
            MapEditorManager.Instance.LoadStage(tank);
            game.Run("type FileName tank", "click save", "click load");
            Assert.Equal(1, At<WaterDestination>(1, 0).Amount);
        }

        [Fact]
        public void TurnRightTurnsTheMapAQuarter()
        {
            // Widening 5 x 5 to 6 x 5, then turning with width 6: (x, y) becomes (y, 6 - 1 - x),
            // so the source at (1,1) goes to (1,4) and the destination at (3,3) to (3,2).
            SourceAndDestination().Run("click upWidth", "click turnRight");
            Assert.Equal((5, 6), (Map.width, Map.height));
            Assert.IsType<WaterSource>(At(1, 4));
            Assert.IsType<WaterDestination>(At(3, 2));
        }

        [Fact]
        public void TestPlayClearsAndBringsItsRoadBackAsTheSolution()
        {
            var game = SourceAndDestination();
            // startGame switches to the Ingame scene; the wait lets that switch and its set-up
            // finish.
            game.Run("type FileName played", "click startGame", "wait 3");
            Assert.Equal("Ingame\n", game.Run("scene"));
            // Nine road tiles from the start at (0,0) along the bottom, up column 2 and along the
            // top to the end at (4,4); after the clear, lobby returns to the editor.
            game.Run("drag 0 0 1 0 2 0 2 1 2 2 2 3 2 4 3 4 4 4", "click play", "wait 10", "click lobby", "wait 3");
            Assert.Equal("MapGenerate\n", game.Run("scene"));
            Assert.True(MapEditorManager.Instance.SolutionImage.gameObject.activeSelf);
            game.Run("click save", "click removeAll", "type FileName played", "click load");
            // The nine dragged tiles are what is saved as the solution.
            Assert.Equal(9, new MapSerializer().LoadMapInfo("played").SolutionList.Count);
            Assert.Equal(2, Objects.Count);

            // The stage check plays the saved solution to a clear and comes back to the editor.
            var log = Logged(() =>
            {
                StageValidChecker.Instance.CheckAllStagesValid(new List<string> { "played" });
                game.Run("wait 5");
            });
            Assert.DoesNotContain("Error", log);
            Assert.Equal("MapGenerate\n", game.Run("scene"));
        }

        [Fact]
        public void CheckAllStagesPlaysEachChapterStageAndLogsTheBrokenOnes()
        {
            var game = new Game("MapGenerate");
            // With the chapter stages as they are, the check logs no error.
            Assert.DoesNotContain("Error", Logged(() => game.Run("click checkAllStages", "wait 10")));
            // stage1_1 saved with its destination turned Yellow: its Purple solution no longer clears.
            game.Run("type FileName stage1_1", "click load", "click dest", "tap 2 0", "click save", "click realSave");
            var log = Logged(() => game.Run("click checkAllStages", "wait 10"));
            Assert.Contains("stage1_1 not cleared", log);
            Assert.DoesNotContain("stage1_2", log);
        }

        [Fact]
        public void SolverReturnsLayoutsThatClear()
        {
            SourceAndDestination();
            var answers = Solve();
            // The 5 x 5 map of SourceAndDestination has eleven answers.
            Assert.Equal(11, answers.Count);
            foreach (var answer in answers)
            {
                var logic = new GameLogic();
                // The truck is reset before each replay so it does not start where the last run
                // ended; ToDictionary keys each road by its position.
                Map.truck.ResetState();
                logic.Rungame(Map.truck, Objects, answer.ToDictionary(r => r.Pos), Map.EndOuterTilePos, false);
                Assert.True(logic.gameClear);
            }
        }

        [Fact]
        public void UpdateAllXmlConvertsAnOldFormatMap()
        {
            // This older map form lists object codes and their positions in two parallel lists,
            // and water tiles in a third.
            File.WriteAllText(Path.Combine(temp, "old.xml"), @"<?xml version=""1.0"" encoding=""utf-8""?>
<MapInfo><StageName>OldStage</StageName><MapWidth>3</MapWidth><MapHeight>3</MapHeight>
  <StartPos><x>0</x><y>1</y></StartPos><EndPos><x>2</x><y>1</y></EndPos><TruckSize>1</TruckSize>
  <TileObjectInfo><int>11010</int><int>21010</int></TileObjectInfo>
  <TileObjectPos><Vector2Int><x>0</x><y>2</y></Vector2Int><Vector2Int><x>2</x><y>0</y></Vector2Int></TileObjectPos>
  <WaterPos><Vector2Int><x>1</x><y>2</y></Vector2Int></WaterPos></MapInfo>");
            new Game(null);
            new MapSerializer().UpdateAllXml();
            var info = new MapSerializer().LoadMapInfo("old");
            // The converted stage name comes back in lower case: "OldStage" becomes "oldstage".
            Assert.Equal("oldstage", info.StageName);
            // The two objects keep their positions in order, and the one water position becomes
            // the map's only tile.
            Assert.Equal(new[] { V(0, 2), V(2, 0), V(1, 2) }, info.TileObjects.Select(o => o.Pos).Append(info.Tiles.Single().Pos));
        }

        [Fact]
        public void ColourPalettesAreWrittenAsPngFiles()
        {
            var game = new Game(null);
            var palette = new GameObject("palette").AddComponent<ColorPaletteGenerator>();
            palette.mapName = "test";
            palette.materialPool = new List<Material> { new Material() };
            palette.materialPool[0].SetColor("_DiffuseColor", Color.red);
            palette.mapRepLight = palette.mapRepDark = palette.mapRepSpec = palette.gameObject.AddComponent<MeshRenderer>();
            // A short wait lets the generator run and write its three images into the save folder.
            game.Run("wait 0.1");
            foreach (var map in new[] { "LightMap", "DarkMap", "SpecMap" })
            {
                // 0x89 is the first byte of the PNG signature, so each file is a PNG.
                Assert.Equal(0x89, File.ReadAllBytes(Path.Combine(game.SaveFolder, $"test_{map}.png"))[0]);
            }
            // The first material's colour fills the sampled pixel at (5,5), while (20,5) stays
            // black.
            Assert.Equal(Color.red, palette.generatedImageLight.GetPixel(5, 5));
            Assert.Equal(Color.black, palette.generatedImageLight.GetPixel(20, 5));
        }

        [Fact]
        public void ComponentsNothingCallsWorkWhenUsed()
        {
            var game = new Game(null);
            var (hit, star) = (new AudioClip(), new Sprite());
            // A blank key renamed "key2" meets a "key2" already there and goes on to "key3".
            new GameObject().AddComponent<SoundManager>().Sound = new[] { new SoundManager.SoundData("hit1", hit), new SoundManager.SoundData("key2", null), new SoundManager.SoundData("", hit) };
            SoundManager.Instance.OnAfterDeserialize();
            Assert.Same(hit, SoundManager.Instance["key3"]);
            SoundManager.Instance.Play("hit{0}", 1, 2);
            Assert.Same(hit, Engine.FindAll<AudioSource>().Single().lastPlayed);
            new GameObject().AddComponent<SpriteManager>().Sprites = new[] { new SpriteManager.SpriteData("star", star), new SpriteManager.SpriteData("key2", null), new SpriteManager.SpriteData("", star) };
            SpriteManager.Instance.OnAfterDeserialize();
            // A name never registered, "moon", gives null.
            Assert.Equal((star, null, star), (SpriteManager.Instance["star"], SpriteManager.Instance["moon"], SpriteManager.Instance["key3"]));

            // Each component is made and then left to run for a second with nothing calling into
            // it.
            var frame = new GameObject("frame", typeof(Text)).AddComponent<FrameCheckUI>();
            var grid = new GameObject("grid").AddComponent<IsoLobby.IsometricGridLayout>();
            new GameObject().transform.SetParent(grid.transform);
            new GameObject().transform.SetParent(grid.transform);
            var ocean = new GameObject().AddComponent<IngameOceanManager>();
            var line = new GameObject("OceanLineObject").AddComponent<OceanLineScript>();
            game.Run("wait 1");
            // The text is four lines; carriage returns are removed so the check does not depend on
            // the platform's newline.
            Assert.Equal("60\n50\n60\n60", frame.GetComponent<Text>().text.Replace("\r", ""));
            // Of the two children of the grid, the second is placed at x -40.
            Assert.Equal(new Vector3(-40, 0, 0), grid.transform.GetChild(1).localPosition);
            // The ocean line ends between 0.35 and 2.35 lengths below the start height.
            Assert.InRange(line.transform.position.y, ocean.yStartPos - ocean.yLength * 2.35f, ocean.yStartPos - ocean.yLength * 0.35f);
        }

        // ---- the rules -------------------------------------------------------------------------

        static TileObjectInfo Obj(TileObjectType type, int x, int y, params (string, int)[] param)
        {
            // Builds a TileObjectInfo at (x, y) with each named int parameter set in turn.
            var info = new TileObjectInfo(V(x, y), type);
            foreach (var (name, value) in param)
            {
                info.SetParam(name, value);
            }
            return info;
        }

        [Fact]
        public void MapSerializerRoundTripsAndTurnsCoordinatesAndDirectionsAQuarter()
        {
            new Game(null);
            // A 4 x 3 map with a tunnel that keeps a partner position in x and y and a curve with
            // two directions, so positions held in parameters and directions are both turned.
            var info = new MapInfoVerB { StageName = "turn", MapWidth = 4, MapHeight = 3, StartPos = V(0, 1), EndPos = V(3, 2), TruckSize = 2 };
            info.TileObjects.Add(Obj(TileObjectType.UnderpassTile, 1, 0, ("dirFrom", (int)RoadDirection.Left), ("x", 3), ("y", 0)));
            info.TileObjects.Add(Obj(TileObjectType.HarryPotterCurve, 2, 2, ("dirFrom", (int)RoadDirection.Up), ("dirTo", (int)RoadDirection.Right)));
            info.Tiles.Add(new TileInfo(V(0, 2), 1));
            info.SolutionList = new List<SolutionRoad> { new SolutionRoad(V(0, 1), RoadDirection.Left, RoadDirection.Down) };
            var serializer = new MapSerializer();
            serializer.SetMapInfo(info);
            // Written to the temp data path and read back by a new serializer, so the values come
            // from the file.
            serializer.Serialize("turn");
            var loaded = new MapSerializer().LoadMapInfo("turn");
            Assert.Equal((4, 3, V(0, 1), V(3, 2), 2), (loaded.MapWidth, loaded.MapHeight, loaded.StartPos, loaded.EndPos, loaded.TruckSize));
            Assert.Equal((3, (int)RoadDirection.Right), (loaded.TileObjects[0].GetParam("x"), loaded.TileObjects[1].GetParam("dirTo")));
            Assert.Equal(info.SolutionList, loaded.SolutionList);

            // A quarter turn right: (x, y) becomes (y, width - 1 - x), Up becomes Right.
            serializer.TurnRightInfoData();
            var turned = serializer.Info;
            var (tunnel, curve) = (turned.TileObjects[0], turned.TileObjects[1]);
            Assert.Equal((3, 4, V(1, 3), V(2, 0)), (turned.MapWidth, turned.MapHeight, turned.StartPos, turned.EndPos));
            Assert.Equal((V(0, 2), (int)RoadDirection.Up, 0, 0), (tunnel.Pos, tunnel.GetParam("dirFrom"), tunnel.GetParam("x"), tunnel.GetParam("y")));
            Assert.Equal((V(2, 1), (int)RoadDirection.Right, (int)RoadDirection.Down), (curve.Pos, curve.GetParam("dirFrom"), curve.GetParam("dirTo")));
            Assert.Equal((V(2, 3), new SolutionRoad(V(1, 3), RoadDirection.Up, RoadDirection.Left)), (turned.Tiles[0].Pos, turned.SolutionList[0]));
        }

        [Fact]
        public void SourceAndDestinationTapsCycleColourThenSize()
        {
            var game = new Game("MapGenerate");
            var (sources, dests) = (new List<string>(), new List<string>());
            // Seventeen rounds, each tapping the same two tiles once more.
            for (int i = 0; i < 17; i++)
            {
                game.Run("click source", "tap 1 1", "click dest", "tap 3 3");
                sources.Add(At(1, 1) is WaterSource s ? $"{s.WaterType}{s.Max}" : "-");
                dests.Add(At(3, 3) is WaterDestination d ? $"{d.WaterType}{d.Require}" : "-");
            }
            // The source goes through the four colours at each size 1, 2, 3 and 12, then the
            // seventeenth tap removes it; the destination has sizes 1 to 3 only, so its thirteenth
            // tap removes it and the next places a new Purple1.
            Assert.Equal("Purple1 Yellow1 Red1 Pure1 Purple2 Yellow2 Red2 Pure2 Purple3 Yellow3 Red3 Pure3 Purple12 Yellow12 Red12 Pure12 -", string.Join(" ", sources));
            Assert.Equal("Purple1 Yellow1 Red1 Pure1 Purple2 Yellow2 Red2 Pure2 Purple3 Yellow3 Red3 Pure3 - Purple1 Yellow1 Red1 Pure1", string.Join(" ", dests));
        }

        [Fact]
        public void TunnelsFacingAwayFromEachOtherReconnectAsTheyTurn()
        {
            var game = new Game("MapGenerate");
            // Each tap turns an entrance right: Up, Right, Down, Left, then the tunnel goes.
            game.Run("click tunnel", "tap 1 2", "tap 1 2", "tap 1 2", "tap 1 2", "tap 3 2", "tap 3 2");
            Assert.Equal((RoadDirection.Left, RoadDirection.Right), (At<UnderpassTile>(1, 2).DirFrom, At<UnderpassTile>(3, 2).DirFrom));
            Assert.Equal((V(3, 2), V(1, 2)), (At<UnderpassTile>(1, 2).NextPos, At<UnderpassTile>(3, 2).NextPos));
            // A third tap turns (3,2) to Down, and (1,2) loses its link, shown as (-1,-1).
            game.Run("tap 3 2");
            Assert.Equal(V(-1, -1), At<UnderpassTile>(1, 2).NextPos);
            // Four more taps: Left, removed, placed again as Up, then Right, which links the pair
            // once more.
            game.Run("tap 3 2", "tap 3 2", "tap 3 2", "tap 3 2");
            Assert.Equal(V(3, 2), At<UnderpassTile>(1, 2).NextPos);
            // A fifth tap removes (1,2), leaving (3,2) with no partner.
            game.Run("tap 1 2");
            Assert.Null(At(1, 2));
            Assert.Equal(V(-1, -1), At<UnderpassTile>(3, 2).NextPos);
        }

        [Fact]
        public void SolverFindsTheOneAnswerOfAMap()
        {
            // 3x3, start (0,1) left, end (2,1) right, the source above the start, the destination
            // below the end, water above and below the middle: only the straight road.
            new Game("MapGenerate").Run("click downWidth", "click downWidth", "click downHeight", "click downHeight", "click start", "tap 0 1",
                "click end", "tap 2 1", "click source", "tap 0 2", "click dest", "tap 2 0", "click tile", "tap 1 0", "tap 1 2",
                "type FileName one", "click save", "click load", "wait 0.1");
            // Single throws unless the solver finds exactly one answer; the filter drops positions
            // outside columns 0 to 2, which the answer may hold beyond the start and end.
            var answer = Solve().Single();
            Assert.Equal(new[] { V(0, 1), V(1, 1), V(2, 1) }, answer.Select(r => r.Pos).Where(p => p.x >= 0 && p.x < 3).OrderBy(p => p.x));
        }
    }
}

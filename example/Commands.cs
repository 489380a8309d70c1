// The typed commands of the host: pointer input on board tiles through the tiles' own mouse
// messages, button presses, text input, frames, and plain text views of the board and lobby.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using IsoLobby;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public class Commands
    {
        readonly TextWriter output;

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Loads the first scene and runs frames until it has settled.</summary>
        public void Start(string scene)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            Engine.Run(2f);
        }

        public void Quit()
        {
            Engine.OnApplicationPause(true);
            Engine.Reset();
            PlayerPrefs.Save();
        }

        public void Run(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            try
            {
                Execute(words[0], words.Skip(1).ToArray(), line);
            }
            catch (Exception e)
            {
                output.WriteLine("error: " + e);
            }
        }

        void Execute(string command, string[] args, string line)
        {
            switch (command)
            {
                case "buttons":
                    output.WriteLine(string.Join(", ", Buttons().Select(b => b.name)));
                    break;
                case "click":
                    // A button by name, else by its label (the editor's stage list buttons).
                    var button = Buttons().FirstOrDefault(b => b.name == string.Join(" ", args)) ?? Buttons().FirstOrDefault(b => b.GetComponentInChildren<Text>()?.text == string.Join(" ", args));
                    output.WriteLine(button != null && button.Click() ? "clicked" : "no such active button");
                    Engine.Frame();
                    break;
                case "type":
                    var field = Engine.FindAll<InputField>().FirstOrDefault(f => f.name == args[0]);
                    if (field == null)
                    {
                        output.WriteLine("no such input field");
                        break;
                    }
                    field.text = line.Substring(line.IndexOf(args[0], StringComparison.Ordinal) + args[0].Length).Trim();
                    break;
                case "tap":
                    Tap(Tile(Int(args[0]), Int(args[1])));
                    break;
                case "rtap":
                    var tile = Tile(Int(args[0]), Int(args[1])).gameObject;
                    Engine.SendMouse(tile, "OnMouseEnter");
                    Engine.SetMouse(Vector3.zero, 1, true);
                    Engine.Frame();
                    Engine.SetMouse(Vector3.zero, 1, false);
                    Engine.SendMouse(tile, "OnMouseExit");
                    Engine.Frame();
                    break;
                case "drag":
                    Drag(args.Select(Int).ToArray());
                    break;
                case "pan":
                    var xy = args.Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
                    Engine.SetMouse(new Vector3(xy[0], xy[1]), 0, true);
                    Engine.Frame();
                    for (int i = 1; i <= 10; i++)
                    {
                        Engine.SetMouse(Vector3.Lerp(new Vector3(xy[0], xy[1]), new Vector3(xy[2], xy[3]), i / 10f), -1, true);
                        Engine.Frame();
                    }
                    Engine.SetMouse(new Vector3(xy[2], xy[3]), 0, false);
                    Engine.Run(1f);
                    break;
                case "zoom":
                    Engine.SetScroll(new Vector2(0, float.Parse(args[0], CultureInfo.InvariantCulture)));
                    Engine.Frame();
                    Engine.SetScroll(Vector2.zero);
                    Engine.Run(1f);
                    break;
                case "camera":
                    var cam = Camera.main.transform.position;
                    output.WriteLine($"camera at ({cam.x:0.#}, {cam.y:0.#}, {cam.z:0.#}) size {Camera.main.orthographicSize:0.#}");
                    break;
                case "wait":
                    Engine.Run(float.Parse(args[0], CultureInfo.InvariantCulture));
                    break;
                case "board":
                    output.Write(Board());
                    break;
                case "lobby":
                    output.Write(Lobby());
                    break;
                case "texts":
                    foreach (var text in Engine.FindAll<TMP_Text>().Where(t => t.text != ""))
                    {
                        output.WriteLine($"{text.name}: {text.text}");
                    }
                    break;
                case "scene":
                    output.WriteLine(Engine.ActiveScene);
                    break;
                case "editor":
                    Start("MapGenerate");
                    break;
                case "stages":
                    // The editor's open stage list; a red button is a stage with no solution.
                    foreach (var stage in Engine.FindAll<StageListTab>().SelectMany(t => t.GetComponentsInChildren<Button>()).Where(b => b.GetComponentInChildren<Text>() != null))
                    {
                        output.WriteLine(stage.GetComponentInChildren<Text>().text + (stage.GetComponent<Image>().color == Color.red ? " (no solution)" : ""));
                    }
                    break;
                default:
                    output.WriteLine("unknown command");
                    break;
            }
        }

        static int Int(string s) => int.Parse(s, CultureInfo.InvariantCulture);

        static List<Button> Buttons() => Engine.FindAll<Button>().Where(b => b.enabled && b.interactable).ToList();

        static TileScript Tile(int x, int y)
        {
            var pos = new Vector2Int(x, y);
            var tile = Engine.FindAll<TileScript>().FirstOrDefault(t => t.Pos == pos);
            if (tile == null)
            {
                throw new ArgumentException($"no tile at {x} {y}");
            }
            return tile;
        }

        static void Tap(TileScript tile)
        {
            Engine.SetMouse(tile.WorldPos, 0, true);
            Engine.SendMouse(tile.gameObject, "OnMouseDown");
            Engine.Frame();
            Engine.SetMouse(tile.WorldPos, 0, false);
            Engine.SendMouse(tile.gameObject, "OnMouseUp");
            Engine.Frame();
        }

        /// <summary>Presses on the first tile, enters each next one and lets go on the last.</summary>
        static void Drag(int[] xy)
        {
            TileScript prev = null;
            for (int i = 0; i + 1 < xy.Length; i += 2)
            {
                var tile = Tile(xy[i], xy[i + 1]);
                Engine.SetMouse(tile.WorldPos, prev == null ? 0 : -1, true);
                if (prev == null)
                {
                    Engine.SendMouse(tile.gameObject, "OnMouseEnter");
                    Engine.SendMouse(tile.gameObject, "OnMouseDown");
                }
                else
                {
                    Engine.SendMouse(prev.gameObject, "OnMouseExit");
                    Engine.SendMouse(tile.gameObject, "OnMouseEnter");
                }
                Engine.Frame();
                prev = tile;
            }
            if (prev != null)
            {
                Engine.SetMouse(prev.WorldPos, 0, false);
                Engine.SendMouse(prev.gameObject, "OnMouseUp");
                Engine.SendMouse(prev.gameObject, "OnMouseExit");
                Engine.Frame();
            }
        }

        static readonly Dictionary<TileObjectType, char> ObjectChars = new Dictionary<TileObjectType, char>
        {
            { TileObjectType.WaterSource, 'S' }, { TileObjectType.WaterDestination, 'D' }, { TileObjectType.WaterTank, 'K' },
            { TileObjectType.UnderpassTile, 'U' }, { TileObjectType.SwitchTile, 'W' }, { TileObjectType.HarryPotterCurve, 'C' },
            { TileObjectType.IceRoad, 'I' }, { TileObjectType.MoveRoadTile, 'M' }, { TileObjectType.Trampoline, 'J' },
            { TileObjectType.Boiler, 'B' }, { TileObjectType.TrampolineLanding, 'L' }, { TileObjectType.Obstacle, '#' },
        };

        static string Dirs(RoadDirection a, RoadDirection b) =>
            string.Concat(new[] { a, b }.Where(d => d != RoadDirection.None).Select(d => d.ToString().ToLower()[0]));

        /// <summary>The board as text, top row first: terrain or object, road links (u/d/l/r), the truck (*).</summary>
        public static string Board()
        {
            var map = GamePlayer.Instance != null ? GamePlayer.Instance.tileMap : MapEditorManager.Instance != null ? (TileMap)typeof(MapEditorManager).GetField("tileMap", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(MapEditorManager.Instance) : null;
            if (map == null)
            {
                return "no board\n";
            }
            var sb = new StringBuilder();
            var objects = new StringBuilder();
            var positions = map.Tiles.Keys.ToList();
            // The truck is shown where its model stands on the board, not where the run will end.
            var truckAt = map.truck?.Behaviour == null ? (Vector2Int?)null : map.Tiles.OrderBy(t => Vector3.Distance(t.Value.WorldPos, map.truck.Behaviour.transform.position)).First().Key;
            int minX = positions.Min(p => p.x), maxX = positions.Max(p => p.x);
            int minY = positions.Min(p => p.y), maxY = positions.Max(p => p.y);
            for (int y = maxY; y >= minY; y--)
            {
                sb.Append($"{y,3} ");
                for (int x = minX; x <= maxX; x++)
                {
                    var pos = new Vector2Int(x, y);
                    var cell = " ";
                    if (map.Tiles.TryGetValue(pos, out var tile))
                    {
                        cell = tile is TileWater ? "~" : ".";
                        var obj = tile.TileObject;
                        if (obj != null && ObjectChars.TryGetValue(obj.ObjectType, out var c))
                        {
                            cell = c.ToString();
                            objects.AppendLine($"  ({x},{y}) {obj.ObjectType} {obj.WaterType} {obj.Amount}{(obj.IsComplete() ? " complete" : "")}");
                        }
                        var road = map.GetRoadAt(pos);
                        if (road != null)
                        {
                            cell += Dirs(road.DirFrom, road.DirTo);
                            if (cell.Length == 1)
                            {
                                cell += "=";
                            }
                        }
                        if (truckAt == pos)
                        {
                            cell += "*";
                        }
                    }
                    sb.Append(cell.PadRight(5));
                }
                sb.AppendLine();
            }
            sb.Append("    ");
            for (int x = minX; x <= maxX; x++)
            {
                sb.Append(x.ToString().PadRight(5));
            }
            sb.AppendLine();
            if (map.truck != null)
            {
                var water = map.truck.WaterHolder;
                sb.AppendLine($"truck at ({truckAt?.x},{truckAt?.y}), run ends at ({map.truck.Pos.x},{map.truck.Pos.y}) carrying {water.Amount}/{water.Max} {water.WaterType}{(water.IsBoiled ? " boiled" : "")}, time x{Time.timeScale}");
            }
            sb.Append(objects);
            return sb.ToString();
        }

        /// <summary>Each chapter island with its state and each stage with its lock and clear state.</summary>
        public static string Lobby()
        {
            var sb = new StringBuilder();
            foreach (var cell in Engine.FindAll<ChapterCell>().Where(c => c.ChapterName != null))
            {
                sb.AppendLine($"{cell.name}: {cell.nameText.text} ({cell.ChapterName}) {(cell.IsUnlocked ? "open" : "locked")}, cleared {cell.currentChapter.Stages.Count(s => GlobalVariables.PlayerInfo.IsStageClear(cell.ChapterName, cell.currentChapter.Stages.IndexOf(s)))}/{cell.currentChapter.Stages.Count}{(cell.StagesVisibility ? ", stages shown" : "")}");
                for (int i = 0; i < cell.currentChapter.Stages.Count; i++)
                {
                    var unlocked = GlobalVariables.PlayerInfo.IsStageUnlocked(cell.ChapterName, i);
                    var cleared = GlobalVariables.PlayerInfo.IsStageClear(cell.ChapterName, i);
                    sb.AppendLine($"  {cell.stagesGrid.GetChild(i).name}: {(cleared ? "cleared" : unlocked ? "open" : "locked")}");
                }
            }
            return sb.ToString();
        }
    }
}

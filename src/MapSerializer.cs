/*
 * Holds one map description in memory and moves it between XML files and the game. Setters edit
 * the current info, Serialize writes it under the project data folder, LoadMapInfo reads a file
 * there or falls back to a Resources text asset, and UpdateAllXml rewrites every XML file in that
 * folder in the MapInfoVerB format. TurnRightInfoData rotates the whole map a quarter turn: it
 * serializes the map to text, rewrites coordinates and directions with regular expressions, and
 * deserializes the result. Writing and rotating both cast info to MapInfoVerB, so info must hold
 * that type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using UnityEngine;
using Firebase.Analytics;


public class MapSerializer
{
    public readonly string path = Application.dataPath + "/";
    private MapInfoBase info;
    public MapInfoBase Info { get => info; }

    /// <summary>
    /// Each pattern captures the numbers or names to change in even groups and the surrounding
    /// markup in odd groups, so replacements rebuild the text from the groups.
    /// </summary>
    readonly Regex widthHeight = new Regex(@"(<MapWidth>)(\d*)(<\/MapWidth>\s*<MapHeight>)(\d*)(<\/MapHeight>)");
    readonly Regex posXY = new Regex(@"(<x>)(\d*)(<\/x>\s*<y>)(\d*)(<\/y>)");
    readonly Regex paramDirFromTo = new Regex(@"(<paramName>(?:dirFrom|dirTo)<\/paramName>\s*<value>)(\d*)(<\/value>)");
    readonly Regex paramXY = new Regex(@"(<paramName>x<\/paramName>\s*<value>)(\d*)(<\/value>\s*<\/InnerInfoData>\s*<InnerInfoData>\s*<paramName>y<\/paramName>\s*<value>)(\d*)(<\/value>)");
    readonly Regex solutionRoadDir = new Regex(@"(<SolutionRoad dirFrom="")(\w*)("" dirTo="")(\w*)("">)");

    const string extension = ".xml";

    public MapSerializer()
    {
        info = new MapInfoVerB();
    }

    public void RemoveAllObject()
    {
        info.TileObjects.Clear();
        info.Tiles.Clear();
    }

    public void UpdateAllXml()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(MapInfo));
        XmlSerializer newSerializer = new XmlSerializer(typeof(MapInfoVerB));

        foreach (var file in Directory.GetFiles(path, "*" + extension))
        {
            TextReader reader = new StreamReader(file);
            XmlReader xmlReader = XmlReader.Create(reader);

            // Stripping the folder and extension leaves the bare stage name that Serialize
            // expects, so each file is rewritten in place.
            string fileName = file.Replace(path, "");
            fileName = fileName.Replace(extension, "");
            Debug.Log($"Check {fileName}");

            // MapInfo is tried first; a file that neither serializer accepts is left unchanged.
            if (serializer.CanDeserialize(xmlReader))
            {
                MapInfo info = (MapInfo)serializer.Deserialize(xmlReader);
                Debug.Log($"Change {fileName}");

                // Both readers are closed before Serialize opens the same file for writing.
                reader.Close();
                xmlReader.Close();

                // The converted map replaces the current info, so after the loop info holds the
                // last file rewritten.
                this.info = info.ConvertToVerB();
                Serialize(fileName);
            }
            else if (newSerializer.CanDeserialize(xmlReader))
            {
                MapInfoVerB info = (MapInfoVerB)newSerializer.Deserialize(xmlReader);

                reader.Close();
                xmlReader.Close();

                Debug.Log($"Update StageName {fileName}");
                // Stage names are kept lower case, matching SetName.
                info.StageName = fileName.ToLower();
                this.info = info;
                Serialize(fileName);
            }
            else
            {
                reader.Close();
                xmlReader.Close();
            }
        }
    }

    public MapInfoBase LoadMapInfo(string str)
    {
        // A file under the data folder takes precedence over the Resources asset of the same name;
        // when neither exists the method returns null and leaves info unchanged.
        TextAsset resText = Resources.Load<TextAsset>($"Stage/{str}");
        XmlSerializer newSerializer = new XmlSerializer(typeof(MapInfoVerB));
        string filePath = path + str + extension;

        if (File.Exists(filePath))
        {
            TextReader reader;
            reader = new StreamReader(filePath);
            info = (MapInfoVerB)newSerializer.Deserialize(reader);
            reader.Close();

            return info;
        }
        else if (resText != null)
        {
            MemoryStream stream = new MemoryStream(resText.bytes);
            XmlReader reader = XmlReader.Create(stream);
            MapInfoVerB result = (MapInfoVerB)newSerializer.Deserialize(reader);

            reader.Close();
            stream.Close();

            this.info = result;
            return result;
        }
        else
            return null;
    }

    public void SetMapInfo(MapInfoBase info) => this.info = info;

    public void SetHeight(int value) => info.MapHeight = value;
    public void SetWidth(int value) => info.MapWidth = value;

    public void SetName(string str) => info.StageName = str.ToLower();
    
    public void SetStartPos(Vector2Int vec) => info.StartPos = vec;
    public void SetEndPos(Vector2Int vec) => info.EndPos = vec;

    public void SetWater(Vector2Int pos) => info.Tiles.Add(new TileInfo(pos, 1));

    public void AddTileObject(TileObjectInfo tileInfo) => info.TileObjects.Add(tileInfo);
    public void SetTruckSize(int num) => info.TruckSize = num;

    public void SetClearWaterState(WaterStateInfo info) => this.info.WaterClearState = info;

    /// <summary>
    /// Text that is not a whole integer, including null or empty, sets the count to 0.
    /// </summary>
    public void SetStarCount(string num)
    {
        int value;

        if (int.TryParse(num, out value))
            info.StarRoadCount = value;
        else
            info.StarRoadCount = 0;
    }

    public void SetSolution(List<SolutionRoad> list) => info.SolutionList = list;

    public void Serialize(string str)
    {
        string filePath = path + str + extension;
        XmlSerializer newSerializer = new XmlSerializer(typeof(MapInfoVerB));
        // StreamWriter overwrites any existing file at this path.
        using (var writer = new StreamWriter(filePath))
        {
            newSerializer.Serialize(writer, (MapInfoVerB)info);
        }
    }

    /// <summary>
    /// Uses the same two sources as LoadMapInfo without loading the XML.
    /// </summary>
    public bool IsStageExist(string str)
    {
        TextAsset resText = Resources.Load<TextAsset>($"Stage/{str}");

        if (File.Exists(path + str + extension))
            return true;
        else if (resText != null)
            return true;
        else
            return false;
    }

    public void TurnRightInfoData()
    {
        string text = "";

        XmlSerializer newSerializer = new XmlSerializer(typeof(MapInfoVerB));
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (StreamWriter writer = new StreamWriter(memoryStream))
            {
                using (StreamReader reader = new StreamReader(memoryStream))
                {
                    // Reader and writer share one stream: after flushing, the position is rewound
                    // so the reader sees the serialized text from the start.
                    newSerializer.Serialize(writer, (MapInfoVerB)info);

                    writer.Flush();
                    memoryStream.Position = 0;

                    text = reader.ReadToEnd();
                }
            }
        }

        // Swapping the captured width and height numbers gives the rotated map's dimensions.
        text = widthHeight.Replace(text, "$1$4$3$2$5");
        // Both coordinate patterns go through TurnMatch, which reads info.MapWidth; info is
        // replaced only at the end, so this is still the width before the turn.
        text = posXY.Replace(text, TurnMatch);
        text = paramXY.Replace(text, TurnMatch);
        // dirFrom and dirTo (a curve's other end) are stored as the integer value of the enum, and
        // each direction is turned one step clockwise; any other value becomes None.
        text = paramDirFromTo.Replace(text, (Match m) => {
            RoadDirection curDir = (RoadDirection)int.Parse(m.Groups[2].Value);
            RoadDirection dir = RoadDirection.None;
            switch(curDir)
            {
                case RoadDirection.Up: dir = RoadDirection.Right; break;
                case RoadDirection.Right: dir = RoadDirection.Down; break;
                case RoadDirection.Down: dir = RoadDirection.Left; break;
                case RoadDirection.Left: dir = RoadDirection.Up; break;
            }

            return $"{m.Groups[1]}{(int)dir}{m.Groups[3]}";
        });

        // Solution roads store directions as enum names in attributes, so they are parsed by name
        // and each turned with GetRight.
        text = solutionRoadDir.Replace(text, (Match m) => {
            RoadDirection dirFrom = (RoadDirection)Enum.Parse(typeof(RoadDirection), m.Groups[2].Value);
            RoadDirection dirTo = (RoadDirection)Enum.Parse(typeof(RoadDirection), m.Groups[4].Value);

            return $"{m.Groups[1]}{RoadDirectionExtension.GetRight(dirFrom)}{m.Groups[3]}{RoadDirectionExtension.GetRight(dirTo)}{m.Groups[5]}";
        });
 

        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (StreamWriter writer = new StreamWriter(memoryStream))
            {
                using (StreamReader reader = new StreamReader(memoryStream))
                {
                    writer.Write(text);
                    writer.Flush();
                    memoryStream.Position = 0;

                    // The rewritten text becomes the new info; data outside the patterns passes
                    // through unchanged.
                    info = (MapInfoVerB)newSerializer.Deserialize(reader);

                    return;
                }
            }
        }

        string TurnMatch(Match m)
        {
            int x = int.Parse(m.Groups[2].Value);
            int y = int.Parse(m.Groups[4].Value);

            TurnCoords(info.MapWidth, ref x, ref y);

            return $"{m.Groups[1]}{x}{m.Groups[3]}{y}{m.Groups[5]}";
        }
    }

    /// <summary>
    /// Turns a cell a quarter turn: the new x is the old y and the new y counts back from the
    /// width; with width 5, (0,0) becomes (0,4) and (4,2) becomes (2,0).
    /// </summary>
    void TurnCoords(int width, ref int x, ref int y)
    {
        int oldX = x;
        x = y;
        y = width - oldX - 1;
    }
}

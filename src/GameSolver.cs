/*
 * Searches for road layouts that let the truck clear a level. It runs a depth-first search that
 * adds road tiles one at a time and checks each layout with a fresh GameLogic simulation.
 * SolveGame first builds fixed roads at start and end, then pops RoadMembers from DfsStack. Each
 * pop resets tile objects and the truck, simulates the current roadDic, and either records a
 * solution at endPos or extends the road one cell in the next untried direction. A member is
 * pushed back beneath its child with the direction it last tried, so it resumes there later.
 * Members that cannot extend are unlinked and removed. Instance is set in Start and cleared in
 * OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameSolver : MonoBehaviour
{
    private static GameSolver instance;
    public static GameSolver Instance { get { return instance; } }

    /// <summary>
    /// Rebuilt by each SolveGame; its road tiles are linked and unlinked as the search moves.
    /// </summary>
    private Dictionary<Vector2Int, TileObject> tileObjectDic;
    private Dictionary<Vector2Int, RoadTile> roadDic;
    private Dictionary<Vector2Int, TileScript> tiles;

    




    void Start()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Returns at most 11 solutions, because the search stops only after the count passes 10; each
    /// solution is a snapshot list of the road tiles in use at that moment, copied with their
    /// directions fixed, since the search goes on relinking its own tiles.
    /// </summary>
    public List<List<RoadTile>> SolveGame(Truck truck, Dictionary<Vector2Int, TileObject> _tileObjectDic,Vector2Int endPos,Vector2Int endOuterPos,int width,int height, Dictionary<Vector2Int, TileScript> _tiles)
    {
        tiles = _tiles;
        Vector2Int startPos = truck.Pos;
        Vector2Int firstRoadPos = truck.Pos;
        GameLogic gameLogic = new GameLogic();
        tileObjectDic = _tileObjectDic;
        List<List<RoadTile>> answerList = new List<List<RoadTile>>();
        roadDic = new Dictionary<Vector2Int, RoadTile>();

        // Steps one cell from the truck along PrevDir; that cell becomes the first searchable
        // road, and the truck's own cell becomes its outer road.
        firstRoadPos += truck.PrevDir.ToVector2Int();


        // Creates the fixed roads at both ends first, since roadDic[firstRoadPos] is read right
        // after.
        GenerateStartEndRoad(firstRoadPos, startPos, endPos, endOuterPos);

        DfsStack = new Stack<RoadMember>();

        
        RoadMember ele = new RoadMember(RoadDirection.None, roadDic[firstRoadPos]);
        DfsStack.Push(ele);

        int count = 0;
        // Ends when the stack empties, after a million pops, or once more than ten answers are
        // found.
        while (DfsStack.Count > 0 && count < 1000000)
        {
            count++;
            ele = DfsStack.Pop();

            // Each simulation moves the truck and changes objects, so both are restored before
            // every run.
            ResetState(truck, tileObjectDic, firstRoadPos, width, height);

            RoadDirection tryDir = ele.dir;
            bool valid = false;
            
            // The target is endOuterPos, so a clear needs the truck to pass through endPos onto
            // the outer road beyond it.
            gameLogic.Rungame(truck, tileObjectDic, roadDic, endOuterPos, false);
            // A member at the end position is never expanded; whether or not the run cleared, it is
            // unlinked from the road before it (the fixed end road stays), so the search backtracks.
            if (ele.road.Pos == endPos)
            {
                if (gameLogic.gameClear)
                {
                    Debug.Log("clear!");
                    answerList.Add(MapGenerator.MakeSolutionToRoadDic(roadDic.Values.Select(a => new SolutionRoad(a.Pos, a.DirFrom, a.DirTo)).ToList()).Values.ToList());
                    if (answerList.Count > 10)
                    {
                        Debug.Log("Over 10 Answer");
                        break;
                    }
                }
                ele.road.DisconnectAll();
                continue;
            }

            // Walks directions with GetRight from the last one stored in ele.dir, treats None as
            // Left, and stops after Down. A resumed member therefore tries only directions after
            // the one it already used.
            while (tryDir != RoadDirection.Down)
            {
                //right
                tryDir = tryDir.GetRight();

                if (tryDir == RoadDirection.None)
                    tryDir = RoadDirection.Left;

                Vector2Int nextPos = ele.road.Pos + tryDir.ToVector2Int();

                if (nextPos.x >= width || nextPos.x < 0 || nextPos.y >= height || nextPos.y < 0) { continue; }
                // Water tiles take no road.
                if (!tiles[nextPos].CanMakeRoad) { continue; }

                // Skips cells whose road already has both ends linked.
                if (roadDic.ContainsKey(nextPos) && roadDic[nextPos].IsFullyConnected) { continue; }

                //만약 현재 위치에 로드가 있을 경우 로드 그리기
                //만약 맵의 빈 부분일 경우
                if (DrawRoadOnEmpty(nextPos, ele.road.Pos))
                {
                    // Saves the direction just used and pushes the parent back beneath the new
                    // child, so the parent continues after the child's subtree is finished.
                    ele.dir = tryDir;
                    DfsStack.Push(ele);
                    RoadMember newEle = new RoadMember(RoadDirection.None, roadDic[nextPos]);

                    DfsStack.Push(newEle);
                    valid = true;
                    break;
                }
                //만약 타일 오브젝트일 경우, 그대로 건너감
                else if (DrawRoadOnObject(nextPos, ele.road.Pos))
                {
                    Debug.LogError("do not reach here");
                    valid = true;
                    break;
                }
            }

            if (!valid)
            {
                // Unlinking and removing this road lets the parent, now on top of the stack, try
                // its next direction.
                ele.road.DisconnectAll();
                roadDic.Remove(ele.road.Pos);
            }
        }


        // Leaves the truck and objects at their initial state for the caller. roadDic keeps
        // whatever the search left in it.
        ResetState(truck, tileObjectDic, firstRoadPos, width, height);

        return answerList;
    }

    public IMovableTile GetMovableTileOnPos(Vector2Int pos)
    {
        // Roads win over tile objects at the same position.
        if (roadDic.ContainsKey(pos))
            return roadDic[pos];
        if (tileObjectDic.ContainsKey(pos))
            return tileObjectDic[pos];
        return null;
    }


    private bool DrawRoadOnObject(Vector2Int pos, Vector2Int prevPos)
    {
        bool result = true;
        IMovableTile prev = GetMovableTileOnPos(prevPos);

        if (tileObjectDic.ContainsKey(pos))
        {
            // Both sides must accept the link; if either refuses, both sides are disconnected.
            result &= tileObjectDic[pos].TryConnect(prev);
            result &= prev.TryConnect(tileObjectDic[pos]);
            if (!result)
            {
                tileObjectDic[pos].Disconnect(prev);
                prev.Disconnect(tileObjectDic[pos]);
            }
            return result;
        }
        return false;
    }

    private bool DrawRoadOnEmpty(Vector2Int pos, Vector2Int prevPos)
    {
        bool result = true;
        IMovableTile prev = GetMovableTileOnPos(prevPos);

        if(tileObjectDic.ContainsKey(pos))
        {
            // Cells holding a tile object are left to DrawRoadOnObject.
            return false;
        }

        IMovableTile tile = GetMovableTileOnPos(pos);
        bool isNew = tile == null;
        if(isNew)
        {
            RoadTile rt = MapGenerator.GenerateRoadTileObject(pos, null, false, false);
            roadDic.Add(pos, rt);
            tile = rt;
            result = true;
        }
        // A link counts only if both tiles accept it; a one-sided link is undone, with a road made
        // for it.
        result &= tile.TryConnect(prev);
        if(prev != null)
        {
            result &= prev.TryConnect(tile);
        }
        
        if(!result)
        {
            tile.Disconnect(prev);
            prev.Disconnect(tile);
            if(isNew)
            {
                roadDic.Remove(pos);
            }
        }
        return result;
    }

    private void ResetState(Truck truck, Dictionary<Vector2Int, TileObject> tileObjectDic, Vector2Int startPos, int width, int height)
    {
        // Only tile objects and the truck are reset; roads keep their links.
        foreach (var kv in tileObjectDic)
        {
            kv.Value.ResetTileObject();
        }

        truck.ResetState();
    }



    


    /// <summary>
    /// Pairs a road with the last direction tried from it; None means no direction has been tried
    /// yet.
    /// </summary>
    private struct RoadMember
    {
        public RoadDirection dir;
        public RoadTile road;

        public RoadMember(RoadDirection dir, RoadTile road)
        {
            this.dir = dir;
            this.road = road;
        }

    }

    Stack<RoadMember> DfsStack = new Stack<RoadMember>();

    private void GenerateStartEndRoad(Vector2Int startPos,Vector2Int startOuterPos, Vector2Int endPos,Vector2Int endOuterPos)
    {
        // Outer roads are fixed along the line from the inner cell outward. Each inner road's
        // FixedDirFrom then points to its outer neighbour, and InvokeChangeRoadDel announces the
        // change.
        RoadDirection startDir = startPos.GetDirectionPosTo(startOuterPos);
        MakeFixedRoad(startOuterPos, startDir, startDir.Opposite());

        RoadDirection endDir = endPos.GetDirectionPosTo(endOuterPos);
        MakeFixedRoad(endOuterPos, endDir, endDir.Opposite());

        MakeFixedRoad(startPos, RoadDirection.None, RoadDirection.None);

        MakeFixedRoad(endPos, RoadDirection.None, RoadDirection.None);

        RoadTile sRd = roadDic[startPos];
        sRd.FixedDirFrom = sRd.Pos.GetDirectionPosTo(roadDic[startOuterPos].Pos);
        sRd.InvokeChangeRoadDel();

        RoadTile eRd = roadDic[endPos];
        eRd.FixedDirFrom = eRd.Pos.GetDirectionPosTo(roadDic[endOuterPos].Pos);
        eRd.InvokeChangeRoadDel();
    }

    private bool MakeFixedRoad(Vector2Int pos,RoadDirection from, RoadDirection to)
    {
        // Does nothing and returns false if a road or tile object is already there.
        if (roadDic.ContainsKey(pos)) return false;
        if (tileObjectDic.ContainsKey(pos)) return false;
        RoadTile roadTile= MapGenerator.GenerateRoadTileObject(pos, null, false,false);
        roadDic.Add(pos, roadTile);
        roadTile.FixedDirFrom = from;
        roadTile.FixedDirTo = to;
        return true;
    }

}

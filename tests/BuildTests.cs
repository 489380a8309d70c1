/*
 * Runs the game through the test host to check encrypted prefs, the IndexOf extension, road
 * drawing by drag, and where the truck and a cargo model end up after their moves. Each test
 * starts with a new Game and drives it by script lines such as "drag", "click" and "wait". The
 * checks read the results through the GamePlayer and InputManager singletons and plain
 * PlayerPrefs. The tile map a test reads is the one the game opened, so Road and the tile lookups
 * only work after OpenFirstStage.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The parts written in src for the build: encrypted prefs, IndexOf, road drawing input, truck moves.</summary>
    public class BuildTests
    {
        /// <summary>
        /// Null when no road has been made on that tile, which the refused-drag check relies on.
        /// </summary>
        static RoadTile Road(int x, int y) => GamePlayer.Instance.tileMap.GetRoadAt(new Vector2Int(x, y));

        [Fact]
        public void SecurityPlayerPrefsKeepsEachTypeEncryptedAndReadsItBackAfterAReload()
        {
            new Game(scene: null);
            SecurityPlayerPrefs.SetInt("int", -7);
            SecurityPlayerPrefs.SetFloat("float", 0.1f);
            SecurityPlayerPrefs.SetString("string", "plain text");
            SecurityPlayerPrefs.SetLong("long", 1L << 40);
            SecurityPlayerPrefs.Save();
            // The reload the test name speaks of: the reads below follow it, so they show the
            // values survive Save.
            Engine.ResetPrefs();

            Assert.Equal(-7, SecurityPlayerPrefs.GetInt("int", 0));
            Assert.Equal(0.1f, SecurityPlayerPrefs.GetFloat("float", 0));
            Assert.Equal("plain text", SecurityPlayerPrefs.GetString("string", null));
            // A long comes back through GetString as its decimal text, here "1099511627776".
            Assert.Equal((1L << 40).ToString(), SecurityPlayerPrefs.GetString("long", null));
            // Plain PlayerPrefs sees only the stored form, so the string is not found in it as
            // written.
            Assert.DoesNotContain("plain", PlayerPrefs.GetString("string"));
            Assert.NotEqual("-7", PlayerPrefs.GetString("int"));
            // Keys never set give the default passed in, null included for strings.
            Assert.Equal(5, SecurityPlayerPrefs.GetInt("missing", 5));
            Assert.Null(SecurityPlayerPrefs.GetString("missing", null));
        }

        [Fact]
        public void ARawValueCopiedFromAnotherKeyDecryptsAndAWrongOneGivesTheDefault()
        {
            new Game(scene: null);
            SecurityPlayerPrefs.SetString("from", "cloud copy");
            var raw = PlayerPrefs.GetString("from");
            // The raw stored text, put under another key, still decrypts, so the stored form does
            // not depend on the key it sits under.
            SecurityPlayerPrefs.SetRawValue("to", raw);
            Assert.Equal("cloud copy", SecurityPlayerPrefs.GetString("to", null));

            SecurityPlayerPrefs.SetRawValue("plain", "cloud copy");
            Assert.Equal("default", SecurityPlayerPrefs.GetString("plain", "default"));
            // Keeping all but the last four characters and putting other text there makes the
            // value unreadable, and GetInt falls back to its default 3.
            SecurityPlayerPrefs.SetRawValue("altered", raw.Substring(0, raw.Length - 4) + "AAA=");
            Assert.Equal(3, SecurityPlayerPrefs.GetInt("altered", 3));
        }

        [Fact]
        public void IndexOfGivesTheFirstMatchOrMinusOne()
        {
            // The values of a dictionary filled 7, 3, 5 enumerate here as "a", "b", "b", so the
            // first "b" is at index 1.
            var names = new Dictionary<int, string> { { 7, "a" }, { 3, "b" }, { 5, "b" } }.Values;
            Assert.Equal(1, names.IndexOf(n => n == "b"));
            Assert.Equal(-1, names.IndexOf(n => n == "c"));
        }

        [Fact]
        public void DragDrawsLinksMovingBackUndoesTheLastAndNeitherWorksWithTouchOff()
        {
            var game = new Game();
            game.OpenFirstStage();
            // Drags through (0,1), (1,1), (1,0) and back to (1,1): the step back removes the link
            // to (1,0) and keeps the one to (0,1).
            game.Run("drag 0 1 1 1 1 0 1 1");
            Assert.True(Road(1, 1).IsConnectWith(new Vector2Int(0, 1)));
            Assert.False(Road(1, 1).IsConnectWith(new Vector2Int(1, 0)));

            // Tiles that are not next to each other are refused before any road is made.
            game.Run("drag 1 2 1 0");
            Assert.Null(Road(1, 2));

            // With touch input off the same drag makes no link; turned back on, it does.
            InputManager.Instance.touchEnable = false;
            game.Run("drag 1 1 2 1");
            Assert.False(Road(1, 1).IsConnectWith(new Vector2Int(2, 1)));
            InputManager.Instance.touchEnable = true;
            game.Run("drag 1 1 2 1");
            Assert.True(Road(1, 1).IsConnectWith(new Vector2Int(2, 1)));
        }

        [Fact]
        public void TheTruckModelStopsOnTheTileWhereTheRunEnds()
        {
            var game = new Game();
            game.OpenFirstStage();
            // From the start tile the first move covers a whole tile, then each half move goes on
            // from a tile edge: the run ends on (1,1), a dead end.
            game.Run("drag 0 1 1 1", "click play", "wait 3");
            // Only x and z are compared, to three decimals; the model's height over the tile is
            // not checked.
            var truck = GamePlayer.Instance.tileMap.truck.Behaviour.transform.position;
            var tile = GamePlayer.Instance.tileMap.GetTilePosAt(new Vector2Int(1, 1));
            Assert.Equal(tile.x, truck.x, 3);
            Assert.Equal(tile.z, truck.z, 3);
        }

        [Fact]
        public void ACargoModelOnATurnedTruckEndsTurnedAsItsTarget()
        {
            var game = new Game();
            game.OpenFirstStage();
            var truck = new GameObject("truck");
            // The truck is turned 90 degrees about y, so the cargo parented to it starts with a
            // world yaw of 90 while the target's is 0.
            truck.transform.rotation = Quaternion.Euler(0, 90, 0);
            var cargo = new GameObject("cargo").AddComponent<ResourceAnimator>();
            cargo.transform.SetParent(truck.transform);
            var target = new GameObject("destination").transform;
            target.position = new Vector3(3, 0, 0);
            cargo.StartCoroutine(cargo.TransitRootToDest(target));
            // One second of frames lets the coroutine run; the yaw is compared to one decimal.
            game.Run("wait 1");
            Assert.Equal(target.rotation.eulerAngles.y, cargo.transform.rotation.eulerAngles.y, 1);
        }
    }
}

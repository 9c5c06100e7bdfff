/*
 * Checks the level JSON files shipped next to the tests. Every level must have a walkable solution
 * chain that ends on its single exit, with one more segment than it has colour-hole origins, and
 * only known tile kinds. The map files must also match the level counts, and UserData must flag
 * each new mechanic only on the first level that uses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Game.VO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class StateLevelsTests
{
    /// <summary>
    /// Resolved against the test binaries' folder, so the level files must be copied there with the
    /// build.
    /// </summary>
    private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Levels");

    private static LevelVO Read(string name)
    {
        return JsonConvert.DeserializeObject<LevelVO>(File.ReadAllText(Path.Combine(Folder, name + ".json")));
    }

    // Walks the solution chain as BoardController.SetCorrectPathIds does, and gives the number of
    // tiles before the exit and the segments (the last SolutionId, carried by the step onto the exit).
    private static int[] Walk(LevelVO level)
    {
        var tiles = level.Tiles.ToDictionary(tile => tile.Id);
        var visits = new Dictionary<int, int>();
        var tile = level.Tiles.Single(t => t.Type == TileType.Start);
        int solutionId = 1, steps = 0;
        while (tile.NextSolutionTileVOList.Count != 0)
        {
            // A tile's first visit gets index 0 and each return adds 1, so a tile crossed twice
            // follows its second NextSolutionTileVOList entry.
            int visit = visits.TryGetValue(tile.Id, out visit) ? visit + 1 : 0;
            visits[tile.Id] = visit;
            var next = tile.NextSolutionTileVOList[visit];
            // Along the chain a step may keep the SolutionId or raise it by exactly one, never
            // skip.
            Assert.InRange(next.SolutionId - solutionId, 0, 1);
            solutionId = next.SolutionId;
            tile = tiles[next.SolutionTileId];
            steps++;
        }
        Assert.Equal(TileType.Exit, tile.Type);
        Assert.Equal(1, level.Tiles.Count(t => t.Type == TileType.Exit));
        // A chain whose last SolutionId is 3 returns 2 in the second slot.
        return new[] { steps, solutionId - 1 };
    }

    [Fact]
    public void EveryLevelHasASolutionChainWithOneHintSegmentPerHole()
    {
        var kinds = new HashSet<string>();
        var levels = Directory.GetFiles(Folder, "*level*.json").Select(Path.GetFileNameWithoutExtension).ToList();
        // The tutorial's file name does not match the "*level*" pattern, so it is added by hand.
        levels.Add("tutorial");
        foreach (var name in levels)
        {
            var level = Read(name);
            int[] walk = Walk(level);
            int puzzles = level.Tiles.Count(t => t.IsColorHoleOrigin);
            // For example, a level with 2 colour-hole origins must end its chain with walk[1]
            // equal to 3.
            Assert.True(puzzles + 1 == walk[1], name);
            foreach (var tile in level.Tiles)
            {
                // A kind key is the tile type followed by "p", "b" or "o" for each colour flag
                // that is set.
                kinds.Add(tile.Type + (tile.IsColorPicker ? "p" : "") + (tile.IsColorBall ? "b" : "") + (tile.IsColorHoleOrigin ? "o" : ""));
            }
        }

        // Every kind found in the files must be in the allowed set, and not every allowed kind has
        // to appear.
        Assert.Subset(kinds, new HashSet<string> { "0", "1", "2", "3", "4", "5", "6", "7", "20",
            "10p", "11p", "12p", "13p", "10o", "11o", "12o", "13o", "10b", "13b" });
    }

    [Fact]
    public void MapsHaveOneTilePerLevelAndTheNewMechanicsComeWithTheirFirstLevels()
    {
        Play.Fresh();
        var userData = new GameObject("UserData").AddComponent<UserData>();
        var levels = new GameObject("LevelController").AddComponent<LevelController>();
        // Each map is itself a chain with one tile per level, so the main map's length must equal
        // TotalLevels and the Christmas map's length the number of Christmas level files.
        Assert.Equal(levels.TotalLevels, Walk(Read("map"))[0]);
        Assert.Equal(Directory.GetFiles(Folder, "christmas-level*.json").Length, Walk(Read("christmas-map"))[0]);
        Assert.InRange(UserData.CHRISTMAS_POPUP_LEVEL, 4, UserData.LAST_FREE_LEVEL_NUMBER);
        Assert.InRange(UserData.LAST_FREE_LEVEL_NUMBER, 10, levels.TotalLevels - 2);

        // With the intro marked passed, GetCurrentLevel gives the selected level rather than the
        // tutorial.
        userData.IsIntroLevelPassed = 1;
        bool ballsSeen = false, bridgesSeen = false;
        for (int i = 0; i < levels.TotalLevels; i++)
        {
            userData.SelectedLevel = i;
            var tiles = levels.GetCurrentLevel().Tiles;
            bool balls = tiles.Any(t => t.IsColorBall), bridges = tiles.Any(t => t.Type == TileType.Bridge);
            // Each flag must be true only on the first level that has colour balls or bridges, and
            // false on every later one.
            Assert.Equal(balls && !ballsSeen, userData.ShowNewMechanics1);
            Assert.Equal(bridges && !bridgesSeen, userData.ShowNewMechanics2);
            ballsSeen |= balls;
            bridgesSeen |= bridges;
        }
    }
}

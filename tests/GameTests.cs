/*
 * Exercises the whole game through Game.Build and Engine.Frame. Each test gets a fresh instance:
 * its field initializers rebuild the scene, and its constructor routes Console output into _log so
 * that Debug.Log lines can be asserted. Run advances fixed 1/60 s frames, Prefab and Game.Set read
 * and replace LevelBuilder's private fields by reflection, and Spawn places clones relative to the
 * player. The scene, the time and the console are static, which relies on xUnit running the tests
 * of one class one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Code.Gameplay.Level;
using Code.Gameplay.Player;
using Code.Start;
using UnityEngine;
using Xunit;

public class GameTests
{
    private static readonly string[] ObstacleArrays = { "lowObstacles", "highObstacles", "movingLowObstacles", "movingHighObstacles", "sideObstacles" };
    private readonly StringWriter _log = new();
    private readonly PlayerController _player = Game.Build();
    private readonly LevelBuilder _level = Engine.Objects.Select(o => o.GetComponent<LevelBuilder>()).First(l => l != null);

    /// <summary>
    /// The constructor body runs after the field initializers, so anything Build prints goes to the
    /// real console, and only later output lands in _log.
    /// </summary>
    public GameTests() => Console.SetOut(_log);

    private Vector3 Player => _player.transform.position;
    private string Animation => _player.GetComponent<Animator>().runtimeAnimatorController.name;
    private string[] Log => _log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// Keys go only into the first frame, as one press. The frame count is seconds × 60, rounded,
    /// with at least one: Run(0.5f) runs 30 frames, and Run(1f/60f) runs one.
    /// </summary>
    private static void Run(float seconds, params KeyCode[] keys)
    {
        Engine.Frame(1f / 60f, keys);
        for (int i = 1; i < Math.Round(seconds * 60f); i++)
            Engine.Frame(1f / 60f);
    }

    private static List<GameObject> Named(string name) => Engine.Objects.Where(o => o.name == name).ToList();

    private GameObject Prefab(string field)
    {
        // A single prefab field comes back as the object, and an array as its first entry; a
        // nulled or emptied field makes this throw, so read it first.
        var value = typeof(LevelBuilder).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_level);
        return value as GameObject ?? ((GameObject[])value)[0];
    }

    private GameObject Spawn(GameObject prefab, float x, float y, float ahead) =>
        UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, Player.z + ahead), Quaternion.Euler(0f, 180f, 0f));

    private void WithoutObstacles()
    {
        foreach (var field in ObstacleArrays)
            Game.Set(_level, field, Array.Empty<GameObject>());
    }

    [Fact]
    public void LevelStartsWithTwentyTilesTheFirstTenClearAndATreeEitherSide()
    {
        // One frame is enough for Engine.Frame to call every Start.
        Run(1f / 60f);
        Assert.Equal(20, Named("Tile(Clone)").Count);
        Assert.DoesNotContain(Engine.Objects, o => o.GetComponent<Collider>() != null && o != _player.gameObject && o.transform.position.z < 60f);
        var trees = Named("Tree(Clone)").Select(t => t.transform.position.x).ToList();
        Assert.Equal(20, trees.Count(x => x is >= -12f and <= -8f));
        Assert.Equal(20, trees.Count(x => x is >= 8f and <= 12f));
    }

    [Fact]
    public void TilesAreRecycledAsThePlayerRunsWithWhatStoodByThem()
    {
        Run(3.7f);
        var tiles = Named("Tile(Clone)").Select(t => t.transform.position.z).ToList();
        Assert.Equal(20, tiles.Count);
        Assert.Equal(new[] { 6f, 120f }, new[] { tiles.Min(), tiles.Max() });
        Assert.Equal(40, Named("Tree(Clone)").Count);
        Assert.DoesNotContain(Named("Tree(Clone)"), t => t.transform.position.z < 4f);
    }

    [Fact]
    public void LaneChangesStopAtTheOuterLanes()
    {
        // Each Run is one press plus time to settle; lanes lie 5 apart, and a press toward the
        // side while in an outer lane leaves x unchanged.
        Run(0.5f, KeyCode.RightArrow);
        Assert.Equal(5f, Player.x);
        Run(0.5f, KeyCode.D);
        Assert.Equal(5f, Player.x);
        Run(0.5f, KeyCode.LeftArrow);
        Assert.Equal(0f, Player.x);
        Run(0.5f, KeyCode.A);
        Run(0.5f, KeyCode.LeftArrow);
        Assert.Equal(-5f, Player.x);
    }

    [Fact]
    public void AJumpClearsALowObstacleAndLandsBackOnTheRun()
    {
        Run(0.1f);
        // Six ahead at 0.1 s; the jump must clear it and land back on the Run controller with
        // nothing logged.
        var obstacle = Spawn(Prefab("lowObstacles"), 0f, 0f, 6f);
        Run(0.5f, KeyCode.Space);
        Assert.Equal("Jump", Animation);
        Assert.True(Player.y > 2f);
        Run(1f);
        Assert.Equal(0f, Player.y);
        Assert.Equal("Run", Animation);
        Assert.True(Player.z > obstacle.transform.position.z + 5f);
        Assert.Empty(Log);
    }

    [Theory]
    [InlineData("movingLowObstacles")]
    [InlineData("highObstacles")]
    public void HittingAnObstacleStopsThePlayerAndShowsTheGameOver(string obstacles)
    {
        // The high obstacle is solid and the moving low one a trigger, so both ways of meeting the
        // player are covered; either must stop the run and log one game over with 0 coins.
        Run(1.5f);
        var obstacleZ = Spawn(Prefab(obstacles), 0f, 0f, 5f).transform.position.z;
        Run(1f);
        var z = Player.z;
        Run(1f);
        Assert.Equal(z, Player.z);
        Assert.True(z < obstacleZ);
        Assert.Equal(new[] { "Game over! Coins: 0" }, Log);
    }

    [Fact]
    public void SpeedRisesEveryTenSecondsUpToTheCap()
    {
        WithoutObstacles();
        var controller = _player.GetComponent<CharacterController>();
        // Obstacles are removed so nothing stops the run: the speed is 10 at 9.9 s, 11.2 at 10.1
        // s, and at the 40 cap by 272.1 s.
        Run(9.9f);
        Assert.Equal(10f, controller.velocity.z, 0.01f);
        Run(0.2f);
        Assert.Equal(11.2f, controller.velocity.z, 0.01f);
        Run(262f);
        Assert.Equal(40f, controller.velocity.z, 0.1f);
    }

    [Fact]
    public void MovingObstaclesComeTowardThePlayerAndSideOnesTurnBeyondTheOuterLanes()
    {
        // The moving obstacle must close 5 units in one second, and the side one must cross from
        // -5 to 5 and then be back near -1.
        var moving = Spawn(Prefab("movingHighObstacles"), 5f, 0f, 40f).transform;
        var side = Spawn(Prefab("sideObstacles"), -5f, 0f, 40f).transform;
        var z = moving.position.z;
        Run(1f);
        Assert.Equal(z - 5f, moving.position.z, 0.01f);
        Assert.Equal(5f, side.position.x, 0.01f);
        Run(1f);
        Assert.Equal(-1f, side.position.x, 0.4f);
    }

    [Fact]
    public void CoinsSpinAndBob()
    {
        var coin = Spawn(Prefab("coinPrefab"), 5f, 1f, 50f).transform;
        Run(1f);
        Assert.Equal(1.5f, coin.position.y, 0.01f);
        Run(1f);
        Assert.Equal(1f, coin.position.y, 0.01f);
        Run(0.5f);
        Assert.Equal(1f, coin.forward.x, 0.01f);
    }

    [Fact]
    public void CoinsCountOnceAndTwiceForTenSecondsAfterABonus()
    {
        // Prefabs are read before their fields are nulled. A coin taken 8 s after the bonus logs
        // two lines (2 and 3), and one taken 2 s later logs one again.
        var (coin, bonus) = (Prefab("coinPrefab"), Prefab("bonusX2Prefab"));
        WithoutObstacles();
        Game.Set(_level, "coinPrefab", null);
        Game.Set(_level, "bonusX2Prefab", null);
        var first = Spawn(coin, 0f, 1f, 3f);
        Run(0.5f);
        Assert.False(first);
        Assert.Equal(new[] { "Coins: 1" }, Log);
        Spawn(bonus, 0f, 1f, 3f);
        Run(8f);
        Spawn(coin, 0f, 1f, 3f);
        Run(0.5f);
        Run(2f);
        Spawn(coin, 0f, 1f, 3f);
        Run(0.5f);
        Assert.Equal(new[] { "Coins: 1", "Coins: 2", "Coins: 3", "Coins: 4" }, Log);
    }

    [Fact]
    public void CoinsNeverShareTheObstaclesLane()
    {
        // With 1000 tiles, no coin or bonus may stand in an obstacle's lane less than 6 units past
        // its z.
        Game.Set(_level, "numberOfTiles", 1000);
        Run(1f / 60f);
        var items = Engine.Objects.Where(o => o.GetComponent<Collider>() != null && o.name.EndsWith("(Clone)")).ToList();
        var obstacles = items.Where(o => o.tag == "Obstacle").Select(o => o.transform.position).ToList();
        var coins = items.Where(o => o.tag != "Obstacle").Select(o => o.transform.position).ToList();
        Assert.NotEmpty(obstacles);
        Assert.DoesNotContain(coins, c => obstacles.Any(o => o.x == c.x && c.z >= o.z && c.z < o.z + 6f));
    }

    [Fact]
    public void EmptyPrefabArraysLeaveTilesWithoutObstaclesOrTrees()
    {
        WithoutObstacles();
        Game.Set(_level, "treePrefabs", Array.Empty<GameObject>());
        Run(5f);
        Assert.DoesNotContain(Engine.Objects, o => o.tag == "Obstacle" || o.name == "Tree(Clone)");
        Assert.Equal(20, Named("Tile(Clone)").Count);
        Assert.Equal(20, Engine.Objects.Count(o => o.name.StartsWith("EnvGroup_")));
    }
}

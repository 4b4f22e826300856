// The host's part, which Unity plays in the real game: builds the scene from blank placeholder prefabs,
// runs the frame loop in real time, feeds it the keyboard and prints a status line for a renderer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Code.Gameplay.Coin;
using Code.Gameplay.Level;
using Code.Gameplay.Management;
using Code.Gameplay.Player;
using Code.UI;
using UnityEngine;

namespace Code.Start
{
    public static class Game
    {
        /// <summary>
        /// Only these keys reach the game; any other key is read and dropped, and Escape is checked
        /// before this lookup.
        /// </summary>
        private static readonly Dictionary<ConsoleKey, KeyCode> Keys = new()
        {
            [ConsoleKey.LeftArrow] = KeyCode.LeftArrow,
            [ConsoleKey.RightArrow] = KeyCode.RightArrow,
            [ConsoleKey.A] = KeyCode.A,
            [ConsoleKey.D] = KeyCode.D,
            [ConsoleKey.Spacebar] = KeyCode.Space
        };

        public static void Main()
        {
            var player = Build();
            // gameOverAt stays at float.MaxValue until the player dies, and float.MaxValue + 1f
            // rounds back to float.MaxValue, so the loop condition holds for the whole run.
            float gameOverAt = float.MaxValue, nextStatus = 0f;
            // The event fires inside Engine.Frame; the loop then runs one more second of game
            // time, about 60 frames, so the game-over line and later status lines still print.
            player.OnPlayerDeath += () => gameOverAt = Time.timeSinceLevelLoad;
            var clock = Stopwatch.StartNew();
            for (int frame = 1; Time.timeSinceLevelLoad < gameOverAt + 1f; frame++)
            {
                var keys = new List<KeyCode>();
                // Console.KeyAvailable throws when input is redirected, so redirected input gives
                // a run with no keys; otherwise every buffered key is drained, so several presses
                // all land in this frame.
                while (!Console.IsInputRedirected && Console.KeyAvailable)
                {
                    var key = Console.ReadKey(true).Key;
                    if (key == ConsoleKey.Escape)
                        return;
                    if (Keys.TryGetValue(key, out var code))
                        keys.Add(code);
                }
                // Game time advances exactly 1/60 s per frame however late the frame runs, and the
                // keys count as pressed for this frame only.
                Engine.Frame(1f / 60f, keys.ToArray());
                // nextStatus starts at 0, so the first frame prints, then one line about every 0.5
                // s; adding to the schedule, not to the current time, keeps the lines on the
                // half-second grid.
                if (Time.timeSinceLevelLoad >= nextStatus)
                {
                    Console.WriteLine(Status(player));
                    nextStatus += 0.5f;
                }
                // Sleeps until frame × 1000 / 60 ms have passed since the start, in integer
                // milliseconds (frame 3 waits until 50 ms); a loop that falls behind sleeps 0 and
                // runs frames back to back until it catches up.
                Thread.Sleep((int)Math.Max(0, frame * 1000 / 60 - clock.ElapsedMilliseconds));
            }
        }

        /// <summary>Builds the scene that Unity would load, with the serialized fields as the inspector sets them.</summary>
        public static PlayerController Build()
        {
            // Destroys whatever the last scene left and resets the level time to 0, so every call
            // starts from an empty scene.
            Engine.NewScene();
            // Templates stay out of the scene: they get no Awake, Start or Update and don't appear
            // in Engine.Objects; only their clones do.
            var tile = Engine.Prefab("Tile");
            var tree = Engine.Prefab("Tree");
            // Low and high obstacles are solid, so CharacterController.Move refuses a step into
            // them; the other collider prefabs are triggers, reported through OnTriggerEnter. Size
            // is width, height and depth, so the high box is 6 tall and the low one 1.
            var low = Prefab("LowObstacle", "Obstacle", new(3, 1, 1), false);
            var high = Prefab("HighObstacle", "Obstacle", new(3, 6, 1), false);
            var movingLow = Prefab("MovingLowObstacle", "Obstacle", new(3, 1, 1), true);
            var movingHigh = Prefab("MovingHighObstacle", "Obstacle", new(3, 6, 1), true);
            var side = Prefab("SideObstacle", "Obstacle", new(3, 2, 1), true);
            var coin = Prefab("Coin", "Coin", new(1, 1, 1), true);
            var bonus = Prefab("BonusX2", "BonusX2", new(1, 1, 1), true);
            movingLow.AddComponent<MovingObstacle>();
            movingHigh.AddComponent<MovingObstacle>();
            side.AddComponent<SideMovingObstacle>();
            coin.AddComponent<Coin>();

            var playerObject = new GameObject("Player");
            playerObject.AddComponent<CharacterController>().size = new(1, 2, 1);
            var animator = playerObject.AddComponent<Animator>();
            var run = new RuntimeAnimatorController { name = "Run" };
            animator.runtimeAnimatorController = run;
            var player = playerObject.AddComponent<PlayerController>();
            // The player is already in the scene, so AddComponent has run its Awake before these
            // fields are set; the values are visible from Start, which the first Engine.Frame
            // calls. A misspelt field name makes GetField return null and Set throw.
            Set(player, "animator", animator);
            Set(player, "runController", run);
            Set(player, "jumpController", new RuntimeAnimatorController { name = "Jump" });

            var level = new GameObject("LevelBuilder").AddComponent<LevelBuilder>();
            Set(level, "tilePrefabs", new[] { tile });
            Set(level, "playerTransform", playerObject.transform);
            Set(level, "treePrefabs", new[] { tree });
            Set(level, "lowObstacles", new[] { low });
            Set(level, "highObstacles", new[] { high });
            Set(level, "movingLowObstacles", new[] { movingLow });
            Set(level, "movingHighObstacles", new[] { movingHigh });
            Set(level, "sideObstacles", new[] { side });
            Set(level, "coinPrefab", coin);
            Set(level, "bonusX2Prefab", bonus);
            Set(new GameObject("GameSpeedManager").AddComponent<GameSpeedManager>(), "playerController", player);
            Set(new GameObject("GameplayController").AddComponent<GameplayController>(), "playerController", player);
            return player;
        }

        /// <summary>Sets a serialized field by its name, as Unity's inspector does.</summary>
        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        private static GameObject Prefab(string name, string tag, Vector3 size, bool isTrigger)
        {
            var prefab = Engine.Prefab(name);
            prefab.tag = tag;
            var collider = prefab.AddComponent<Collider>();
            collider.size = size;
            collider.isTrigger = isTrigger;
            return prefab;
        }

        private static string Status(PlayerController player)
        {
            var p = player.transform.position;
            // For lane centres x = -5, 0 and 5, gives the tag of the nearest collider object other
            // than the player that lies within 2.5 of the centre and up to 30 ahead, or "-". For
            // example, a coin at x = 4, 12 ahead, gives "Coin" for the right lane.
            var lanes = new[] { -5f, 0f, 5f }.Select(x => Engine.Objects
                .Where(o => o.GetComponent<Collider>() != null && o != player.gameObject)
                .Select(o => (o.tag, o.transform.position))
                .Where(o => Math.Abs(o.position.x - x) < 2.5f && o.position.z > p.z && o.position.z - p.z <= 30f)
                .OrderBy(o => o.position.z).Select(o => o.tag).FirstOrDefault() ?? "-");
            return $"{Time.timeSinceLevelLoad,6:F1}s  x {p.x,5:F1}  y {p.y:F1}  z {p.z,7:F1}  speed {player.GetComponent<CharacterController>().velocity.z,4:F1}"
                + $"  {player.GetComponent<Animator>().runtimeAnimatorController.name,-4}  lanes: {string.Join(" | ", lanes)}";
        }
    }
}

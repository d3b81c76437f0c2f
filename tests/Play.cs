using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Characters.NPC;
using Example;
using Snow;
using UnityEngine;
using Weather;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Drives the example's game through its commands. The engine stand-in is global: tests run one at a time.
    public static class Play
    {
        // The "Game" scene, loaded and awake, its Start to come: fields set now count from the start. The weather
        // stays Neutral, every tile starts with 0.4 × the mask's bias (0.5), and the NPC is there only when asked.
        public static Game InGame(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool npc = false)
        {
            // A fixed seed makes every random choice repeat from run to run.
            Random.InitState(7);
            var game = new Game(platform);
            game.Do("menu Load Scene", "wait 0", "play", "wait 0");
            // FindObjectOfType returns null when the scene has no NPC, so this line would throw.
            Object.FindObjectOfType<NPCController>().gameObject.SetActive(npc);
            Tune<WeatherManager>(("updateWeather", false));
            // These fields are set before Start, so the tiles take them as they start.
            Tune<SnowTile>(("randomSnowAmount", false), ("setSnowAmount", 0.4f));
            return game;
        }

        public static void Tune<T>(params (string, object)[] fields) where T : Object
        {
            // Every component of T found gets the same values.
            foreach (T component in Object.FindObjectsOfType<T>())
                Scenes.Set(component, fields);
        }

        public static void Do(this Game game, params string[] commands)
        {
            // Any reply text counts as an error and fails the test at that command.
            foreach (string command in commands)
                Assert.Equal("", game.Run(command));
        }

        public static string Line(this Game game, string start)
        {
            // Only the first line with the prefix counts. A missing line gives "", which tests
            // compare against.
            return game.Run("status").Split('\n').FirstOrDefault(line => line.StartsWith(start)) ?? "";
        }

        public static Vector2 At(string line)
        {
            // Only the first " at (x, y)" is taken. When nothing matches, the groups are empty and
            // float.Parse throws.
            Match match = Regex.Match(line, @" at \((\S+), (\S+)\)");
            // InvariantCulture parses the dot decimals whatever the machine's culture.
            return new Vector2(float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
        }

        public static float TileSnow(int x, int y) => SnowManager.Inst.GetTileSnowAmount(new Vector2Int(x, y));

        /// <summary>
        /// Instantiated copies are named with "(Clone)", so the name must include it.
        /// </summary>
        public static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == name);
    }
}

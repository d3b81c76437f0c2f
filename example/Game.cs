/*
 * Runs the game without a Unity player, one frame and one typed command at a time. The constructor
 * sets the platform, calls Scenes.Add and starts the engine at "Splash". Each Frame steps the
 * engine once, then sleeps to hold the target frame rate. Run splits a line into a command word
 * and an argument. It turns them into keyboard control writes, pointer callbacks on dpad buttons,
 * context-menu method calls or accelerometer values, or it reads the scene into text through
 * Status and Describe. Between commands the class keeps only the frame schedule and the dpad
 * buttons under the simulated finger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Characters;
using Characters.Player;
using Snow;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Weather;
using Weather.FX;
using World;
using Object = UnityEngine.Object;

namespace Example
{
    // Plays Unity's part: runs the frames in real time, turns typed commands into input and prints the screen.
    public sealed class Game
    {
        /// <summary>
        /// Real time since construction; frames are paced against this clock, not against game
        /// time.
        /// </summary>
        private readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Clock time, in seconds, at which the next frame is due; each Frame moves it forward by
        /// at least one frame period.
        /// </summary>
        private double nextFrame;
        /// <summary>
        /// pressed is the button the simulated finger went down on, and it later gets the
        /// pointer-up; touched is the button under the finger now, and it gets the pointer-exit;
        /// both are null while no finger is down.
        /// </summary>
        private DpadButton pressed, touched;

        public Game(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
        {
            // Set ahead of Engine.Start, so that anything reading Application.platform while the
            // first scene starts sees the chosen value.
            Application.platform = platform;
            Scenes.Add();
            Engine.Start("Splash");
            // Only phone platforms get a sensor; elsewhere LinearAccelerationSensor.current stays
            // unset and the shake command refuses.
            if (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer)
                InputSystem.AddDevice<LinearAccelerationSensor>();
        }

        public void Frame()
        {
            Engine.Frame();
            // A targetFrameRate of zero or less falls back to 60. For example, at 30 frames a
            // second with nextFrame 1.0 and the clock at 1.01, the due time becomes 1.0333; if the
            // frame ran late and the clock reads 1.05, it becomes 1.05 instead, so late frames are
            // not followed by a catch-up burst.
            nextFrame = Math.Max(nextFrame + 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60), clock.Elapsed.TotalSeconds);
            // The clock keeps running after the line above, so the remaining time can come out
            // slightly negative; clamping it to zero keeps Thread.Sleep from rejecting a negative
            // span.
            Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, nextFrame - clock.Elapsed.TotalSeconds)));
        }

        // Runs one typed command and returns what it prints; null when the game quits.
        public string Run(string line)
        {
            // Splits at the first space only: "wait 1.5" gives ["wait", "1.5"], and "tap  w" gives
            // ["tap", " w"], which the next line trims to "w".
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                // A blank line gives an empty result, which Program does not print.
                case "":
                    return "";
                // Null is the signal on which Program leaves its loop.
                case "quit":
                    return null;
                case "wait":
                    // The invariant culture makes "0.5" parse the same in every locale; an empty
                    // or non-numeric argument makes float.Parse throw.
                    float end = Time.time + float.Parse(arg, CultureInfo.InvariantCulture);
                    // Runs at least one frame, even for "wait 0", and then keeps running real-time
                    // paced frames until Time.time reaches the end.
                    do
                        Frame();
                    while (Time.time < end);
                    return "";
                case "status":
                    return Status();
                case "play":
                    if (!Shown("Play Button"))
                        return "no Play button on the screen";
                    // Calls the scene's SceneLoader directly instead of simulating a click on the
                    // button.
                    Object.FindObjectOfType<SceneLoader>().LoadScene();
                    return "";
                case "menu":
                    return Menu(arg);
                case "down":
                case "up":
                case "tap":
                    // down writes 1 and up writes 0, while tap writes both in the same call, so
                    // the press and the release both happen before the next frame. SetControl
                    // ignores a value the control already holds, so "tap w" while w is held only
                    // releases it.
                    if (words[0] != "up")
                        InputSystem.SetControl("<Keyboard>/" + arg, 1);
                    if (words[0] != "down")
                        InputSystem.SetControl("<Keyboard>/" + arg, 0);
                    return "";
                case "touch":
                case "slide":
                case "lift":
                    return Pointer(words[0], arg);
                case "shake":
                    if (LinearAccelerationSensor.current == null)
                        return "no accelerometer on this platform";
                    // Only the y axis gets the argument; the value is held for 0.1 seconds of game
                    // time through the wait loop, then set back to zero.
                    InputSystem.SetControl(LinearAccelerationSensor.current.acceleration, new Vector3(0, float.Parse(arg, CultureInfo.InvariantCulture)));
                    Run("wait 0.1");
                    InputSystem.SetControl(LinearAccelerationSensor.current.acceleration, Vector3.zero);
                    return "";
                case "gyro":
                    if (!Shown("GyroToggle"))
                        return "no gyro toggle on the screen";
                    // Exactly "on" turns gyro use on; any other argument, including none, turns it
                    // off.
                    GameManager.Inst.SetGyroUsage(arg == "on");
                    return "";
                default:
                    return "unknown command: " + line;
            }
        }

        /// <summary>
        /// Matches the exact game object name against every object that FindObjectsOfType returns.
        /// </summary>
        private static bool Shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == name);

        // An editor context-menu item, run on every component of the scene that has it.
        private static string Menu(string item)
        {
            // Collects every instance method, public or not, that carries a ContextMenu whose item
            // text matches exactly. The list is built before any method is invoked, so calls that
            // add or destroy objects cannot disturb the search. Private methods declared in a base
            // class are not returned by GetMethods and so are never found.
            var found = Object.FindObjectsOfType<MonoBehaviour>()
                .SelectMany(b => b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item))
                    .Select(m => (behaviour: b, method: m)))
                .ToList();
            // Invoked with no arguments, so only parameterless methods can run; a method with
            // parameters throws.
            foreach (var (behaviour, method) in found)
                method.Invoke(behaviour, null);
            return found.Count > 0 ? "" : $"no menu item '{item}' in this scene";
        }

        // A finger on the dpad: touch presses a button, slide moves onto another, lift raises the finger.
        private string Pointer(string action, string buttonName)
        {
            DpadButton button = Object.FindObjectsOfType<DpadButton>().FirstOrDefault(b => b.gameObject.name == buttonName);
            var data = new PointerEventData();
            // lift needs a finger down and no button name: the pressed button gets the pointer-up,
            // then the touched one gets the pointer-exit, and both are cleared.
            if (action == "lift" && pressed)
            {
                pressed.OnPointerUp(data);
                touched.OnPointerExit(data);
                pressed = touched = null;
            }
            else if (action == "touch" && button && !pressed)
            {
                button.OnPointerEnter(data);
                button.OnPointerDown(data);
                pressed = touched = button;
            }
            else if (action == "slide" && button && pressed)
            {
                touched.OnPointerExit(data);
                touched = button;
                button.OnPointerEnter(data);
            }
            else
                return action == "lift" || button ? $"cannot {action} now" : $"no dpad button '{buttonName}' on the screen";
            return "";
        }

        private static string Status()
        {
            var status = new StringBuilder("scene: " + SceneManager.GetActiveScene().name + "\n");
            // The weather, score, field, character, HUD, control, flag and snowball lines are
            // written only while a GameManager exists; the text lines below are written in every
            // scene, such as the splash screen.
            if (Object.FindObjectOfType<GameManager>())
            {
                bool snowParticles = Object.FindObjectOfType<SnowParticlesFX>().GetComponent<ParticleSystem>().emission.enabled;
                Object.FindObjectOfType<HeatFX>().GetComponent<Volume>().profile.TryGet(out WhiteBalance heat);
                status.Append($"weather: {WeatherManager.Inst.WeatherState}, snow particles {(snowParticles ? "on" : "off")}, heat tint {heat.temperature.value:F1}\n");
                GameManager.Inst.GetScore(0, out uint score0);
                GameManager.Inst.GetScore(1, out uint score1);
                status.Append($"score: {score0} - {score1}\n");
                Vector2Int size = GridHelper.Inst.GridTileSize;
                // Averages the snow over every tile by turning a flat index into coordinates: with
                // a grid 4 tiles wide, index 6 is (6 % 4, 6 / 4) = (2, 1).
                float snow = Enumerable.Range(0, size.x * size.y).Average(i => SnowManager.Inst.GetTileSnowAmount(new Vector2Int(i % size.x, i / size.x)));
                status.Append(FormattableString.Invariant($"field snow: {snow:F2}\n"));
                foreach (Character character in Object.FindObjectsOfType<Character>())
                    status.Append(Describe(character) + "\n");
                // A life icon counts as full when its Image colour equals pure red, and a snowball
                // icon when its alpha is exactly 1; three lives with two left print as "[XX.]".
                status.Append($"hud: lifes {Icons<LifesHUD>(icon => icon.GetComponent<Image>().color.Equals(Color.red), 'X')}, ");
                status.Append($"snowballs {Icons<SnowballsHUD>(icon => icon.GetComponent<CanvasGroup>().alpha == 1, 'O')}\n");
                // The controls are listed in the fixed order of this array, not in scene order.
                string[] controls = new[] { "Dpad", "ActionButtons", "ThrowButton", "GyroToggle" }.Where(Shown).ToArray();
                status.Append("controls: " + (controls.Length > 0 ? string.Join(", ", controls) : "none") + "\n");
                foreach (Flag flag in Object.FindObjectsOfType<Flag>())
                    status.Append($"flag of team {flag.Team} at {(Vector2)flag.transform.position}{(flag.PickedUp ? ", carried" : "")}\n");
                foreach (Snowball snowball in Object.FindObjectsOfType<Snowball>())
                    status.Append($"snowball at {snowball.Position}\n");
            }
            foreach (Text text in Object.FindObjectsOfType<Text>())
                status.Append($"text: {text.text}\n");
            // TrimEnd drops the newline after the last line.
            return status.ToString().TrimEnd();
        }

        private static string Describe(Character character)
        {
            Vector2Int tile = GridHelper.Inst.PosToTileCoords(character.transform.position);
            var states = new List<string>();
            if (character.IsFrozen)
                states.Add("frozen");
            if (character.IsCrouching)
                states.Add("crouching");
            if (Scenes.Get<bool>(character, "isCollecting"))
                states.Add("collecting");
            if (character is PlayerController && Scenes.Get<bool>(character, "isAiming"))
                states.Add("aiming");
            if (character.Flag)
                states.Add($"carrying the flag of team {character.Flag.Team}");
            // The crosshair is read only for a PlayerController; for any other character it is
            // null, and the implicit bool test skips it.
            Transform crosshair = character is PlayerController ? Scenes.Get<Transform>(character, "crosshair") : null;
            if (crosshair)
                states.Add($"crosshair at {(Vector2)crosshair.position}");
            // Gives one line per character, for example "name (team 0) at (1.00, 2.00), tile (1,
            // 2) snow 0.50, lifes 3/3, snowballs 2/5, frozen"; the last part holds only integers,
            // so it needs no invariant formatting.
            return FormattableString.Invariant($"{character.gameObject.name} (team {character.Team}) at {(Vector2)character.transform.position}, ")
                + FormattableString.Invariant($"tile {tile} snow {SnowManager.Inst.GetTileSnowAmount(tile):F2}, lifes {character.CurrLifes}/{character.Lifes}, ")
                + $"snowballs {character.CurrSnowballs}/{character.MaxSnowballs}" + string.Concat(states.Select(s => ", " + s));
        }

        /// <summary>
        /// Prints one character per direct child of the first T found, in child order, with icon
        /// for a child that full accepts and '.' for any other.
        /// </summary>
        private static string Icons<T>(Func<Transform, bool> full, char icon) where T : Component
        {
            return "[" + string.Concat(Object.FindObjectOfType<T>().transform.Cast<Transform>().Select(t => full(t) ? icon : '.')) + "]";
        }
    }
}

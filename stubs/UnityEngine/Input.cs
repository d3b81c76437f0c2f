// Stand-in for Unity's Input System package and the EventSystems pointer interfaces: controls are named by
// their paths ("<Keyboard>/w", "<Gamepad>/dpad/up") and hold a value that the host or an on-screen control
// writes; an enabled InputAction raises `performed` at every change of a control it is bound to (on press and
// on release), and reads a button or a 2D-vector composite of four buttons.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
        public bool enabled { get; internal set; }
    }

    public sealed class Vector3Control
    {
        internal Vector3 value;

        public Vector3 ReadValue() => value;
    }

    public sealed class LinearAccelerationSensor : InputDevice
    {
        public static LinearAccelerationSensor current { get; internal set; }

        public Vector3Control acceleration { get; } = new Vector3Control();
    }

    public static class InputSystem
    {
        private static readonly Dictionary<string, float> controls = new Dictionary<string, float>();
        private static readonly List<InputAction> enabledActions = new List<InputAction>();

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            if (device is LinearAccelerationSensor sensor)
                LinearAccelerationSensor.current = sensor;
            return device;
        }

        public static void EnableDevice(InputDevice device) => device.enabled = true;

        public static void DisableDevice(InputDevice device) => device.enabled = false;

        // The host's input: a control takes a new value, and the enabled actions bound to it perform.
        public static void SetControl(string path, float value)
        {
            if (ReadControl(path) == value)
                return;
            controls[path] = value;
            foreach (InputAction action in enabledActions.Where(a => a.IsBoundTo(path)).ToList())
                action.Perform();
        }

        public static void SetControl(Vector3Control control, Vector3 value) => control.value = value;

        internal static float ReadControl(string path) => controls.TryGetValue(path, out float value) ? value : 0;

        internal static void Enable(InputAction action, bool enable)
        {
            enabledActions.Remove(action);
            if (enable)
                enabledActions.Add(action);
        }

        internal static void Reset()
        {
            controls.Clear();
            enabledActions.Clear();
            LinearAccelerationSensor.current = null;
        }
    }

    public sealed class InputAction
    {
        private readonly List<Dictionary<string, string>> bindings = new List<Dictionary<string, string>>();

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            if (binding != null)
                bindings.Add(new Dictionary<string, string> { [""] = binding });
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;

        public void Enable() => InputSystem.Enable(this, enabled = true);

        public void Disable() => InputSystem.Enable(this, enabled = false);

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var parts = new Dictionary<string, string>();
            bindings.Add(parts);
            return new CompositeSyntax { parts = parts };
        }

        // A button reads its control; a 2D vector reads Right - Left and Up - Down, normalized; the binding with
        // the largest value wins.
        public TValue ReadValue<TValue>() where TValue : struct
        {
            Vector2 vector = bindings.Where(b => b.ContainsKey("Up")).Select(b => new Vector2(
                    Read(b, "Right") - Read(b, "Left"), Read(b, "Up") - Read(b, "Down")).normalized)
                .OrderByDescending(v => v.magnitude).FirstOrDefault();
            float button = bindings.Select(b => Read(b, "")).DefaultIfEmpty(0).Max();
            return (TValue)(typeof(TValue) == typeof(Vector2) ? vector : (object)button);
        }

        internal bool IsBoundTo(string path) => bindings.Any(b => b.ContainsValue(path));

        /// <summary>
        /// A release also reaches listeners through performed here, whereas Unity's value actions
        /// report a return to the default value through canceled.
        /// </summary>
        internal void Perform() => performed?.Invoke(new CallbackContext { action = this });

        private static float Read(Dictionary<string, string> binding, string part)
        {
            return binding.TryGetValue(part, out string path) ? InputSystem.ReadControl(path) : 0;
        }

        public struct CompositeSyntax
        {
            internal Dictionary<string, string> parts;

            public CompositeSyntax With(string name, string binding)
            {
                parts[name] = binding;
                return this;
            }
        }

        public struct CallbackContext
        {
            internal InputAction action;

            public bool ReadValueAsButton() => action.ReadValue<float>() >= 0.5f;
        }
    }

    public sealed class InputActionReference : Object
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
    }
}

namespace UnityEngine.InputSystem.Layouts
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InputControlAttribute : PropertyAttribute
    {
        public string layout { get; set; }
    }
}

namespace UnityEngine.InputSystem.OnScreen
{
    public abstract class OnScreenControl : MonoBehaviour
    {
        protected abstract string controlPathInternal { get; set; }

        protected void SendValueToControl<TValue>(TValue value) where TValue : struct
        {
            // Only values that Convert.ToSingle accepts get through here: a struct such as Vector2
            // is not IConvertible and throws. Unity's on-screen controls can send any value type
            // that matches their control.
            InputSystem.SetControl(controlPathInternal, Convert.ToSingle(value));
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Carries no data here; Unity's PointerEventData is built from an EventSystem and holds the
    /// pointer's position, button and more.
    /// </summary>
    public sealed class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

// Stand-in for the Unity Input System, written from the game's calls: actions read from the game's
// .inputactions file, binding overrides, host-completed rebinding, readable names, devices and PlayerInput.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IEnumerable<TValue>
    {
        readonly IList<TValue> items;
        public ReadOnlyArray(IList<TValue> items) { this.items = items; }
        public int Count => items?.Count ?? 0;
        public TValue this[int index] => items[index];
        public IEnumerator<TValue> GetEnumerator() => (items ?? Array.Empty<TValue>()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public bool isComposite { get; set; }
        public string effectivePath => overridePath ?? path;
    }

    public class InputAction
    {
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        public string name { get; internal set; }
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingList);
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> actionList = new List<InputAction>();
        public string name { get; internal set; }
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(actionList);
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        internal readonly List<string> controlSchemes = new List<string>();

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(maps);

        /// <summary>The first action of that name, or "Map/Action"; throws for an unknown name, as the engine does.</summary>
        public InputAction this[string actionNameOrId]
        {
            get
            {
                // Names are matched case-sensitively and IDs are not looked up here, whereas Unity
                // finds actions by name without regard to case, or by ID.
                string[] parts = actionNameOrId.Split('/');
                var action = maps.Where(m => parts.Length == 1 || m.name == parts[0])
                    .SelectMany(m => m.actionList).FirstOrDefault(a => a.name == parts[parts.Length - 1]);
                return action ?? throw new KeyNotFoundException("Cannot find action '" + actionNameOrId + "'");
            }
        }

        /// <summary>
        /// The map name is compared case-sensitively here, unlike Unity, which ignores case and
        /// also accepts a map ID.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId) => maps.FirstOrDefault(m => m.name == nameOrId);

        /// <summary>Reads an .inputactions file: maps with their actions and bindings, and the control schemes (host part).</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            using var doc = JsonDocument.Parse(json);
            asset.name = Text(doc.RootElement, "name");
            // Only names, paths and the composite flag are read here; Unity also keeps IDs,
            // binding groups, interactions and processors from the file.
            foreach (var m in doc.RootElement.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap { name = Text(m, "name") };
                foreach (var a in m.GetProperty("actions").EnumerateArray())
                    map.actionList.Add(new InputAction { name = Text(a, "name") });
                foreach (var b in m.GetProperty("bindings").EnumerateArray())
                    map.actionList.First(a => a.name == Text(b, "action")).bindingList.Add(new InputBinding
                    {
                        name = Text(b, "name"),
                        path = Text(b, "path"),
                        isComposite = b.TryGetProperty("isComposite", out var c) && c.GetBoolean()
                    });
                asset.maps.Add(map);
            }
            if (doc.RootElement.TryGetProperty("controlSchemes", out var schemes))
                foreach (var s in schemes.EnumerateArray()) asset.controlSchemes.Add(Text(s, "name"));
            return asset;
        }

        static string Text(JsonElement e, string property) => e.TryGetProperty(property, out var v) ? v.GetString() : "";

        internal InputActionAsset Clone()
        {
            var copy = new InputActionAsset { name = name };
            copy.controlSchemes.AddRange(controlSchemes);
            foreach (var m in maps)
            {
                var map = new InputActionMap { name = m.name };
                foreach (var a in m.actionList)
                {
                    var action = new InputAction { name = a.name };
                    action.bindingList.AddRange(a.bindingList);
                    map.actionList.Add(action);
                }
                copy.maps.Add(map);
            }
            return copy;
        }
    }

    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            var binding = action.bindingList[bindingIndex];
            binding.overridePath = path;
            action.bindingList[bindingIndex] = binding;
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1) =>
            new RebindingOperation { action = action, bindingIndex = bindingIndex };

        public class RebindingOperation : IDisposable
        {
            internal static readonly List<RebindingOperation> started = new List<RebindingOperation>();
            internal InputAction action;
            internal int bindingIndex;
            readonly List<string> excluded = new List<string>();
            Action<RebindingOperation> onComplete;

            public RebindingOperation WithControlsExcluding(string path) { excluded.Add(path); return this; }

            /// <summary>Nothing waits here: the host supplies one control, the match.</summary>
            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;

            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }

            public RebindingOperation Start() { started.Add(this); return this; }

            public void Dispose() => started.Remove(this);

            internal void Match(InputControl control)
            {
                // An excluded path counts if it is any case-insensitive substring of the pressed
                // path once its angle brackets are stripped, so excluding "<Mouse>" skips
                // "<Mouse>/leftButton". Unity matches the excluded path as a control path pattern
                // instead.
                if (excluded.Any(e => control.path.IndexOf(e.Trim('<', '>'), StringComparison.OrdinalIgnoreCase) >= 0)) return;
                started.Remove(this);
                int index = bindingIndex;
                // With no index given, the binding for the pressed control's device is taken.
                if (index < 0) index = action.bindingList.FindIndex(b => !b.isComposite && Device(b.path) == Device(control.path));
                if (index >= 0) action.ApplyBindingOverride(index, control.path);
                onComplete?.Invoke(this);
            }

            static string Device(string path) => path.Split('/')[0];
        }
    }

    public class InputControl
    {
        public string name { get; protected set; }
        public string path { get; protected set; }
    }

    public class InputDevice : InputControl
    {
        /// <summary>
        /// A device's path is its name in angle brackets here, such as "&lt;Gamepad&gt;", whereas
        /// Unity gives a device a path like "/Gamepad".
        /// </summary>
        public InputDevice(string name) { this.name = name; path = "<" + name + ">"; }
    }

    public class Gamepad : InputDevice { public Gamepad(string name) : base(name) { } }

    public static class InputSystem
    {
        static readonly List<InputDevice> deviceList = new List<InputDevice>();

        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(deviceList);

        /// <summary>Connects a device (host part).</summary>
        public static void AddDevice(InputDevice device) => deviceList.Add(device);

        /// <summary>Presses a control: each started rebinding takes it (host part).</summary>
        public static void Press(InputControl control)
        {
            foreach (var operation in InputActionRebindingExtensions.RebindingOperation.started.ToList()) operation.Match(control);
        }

        /// <summary>Forgets the devices and the rebindings, for a new program start (host part).</summary>
        public static void Reset()
        {
            deviceList.Clear();
            InputActionRebindingExtensions.RebindingOperation.started.Clear();
        }
    }

    public class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions { None = 0, OmitDevice = 2, UseShortNames = 4 }

        /// <summary>"&lt;Keyboard&gt;/upArrow" gives "Up Arrow [Keyboard]", or "Up Arrow" without the device.
        /// Short names, which ButtonConfigManager.ButtonsUpdate matches, leave the device out and give "," for the comma.</summary>
        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            if (string.IsNullOrEmpty(path)) return "";
            string[] parts = path.Split('/');
            string device = parts[0].Trim('<', '>');
            bool shortNames = (options & HumanReadableStringOptions.UseShortNames) != 0;
            // Only the comma has a short name here; Unity takes short names from each control's
            // layout.
            if (shortNames && path == "<Keyboard>/comma") return ",";
            string controlName = string.Join("/", parts.Skip(1).Select(Words));
            return shortNames || (options & HumanReadableStringOptions.OmitDevice) != 0 || device == "" ? controlName : controlName + " [" + device + "]";
        }

        static string Words(string name)
        {
            if (name == "dpad") return "D-Pad";
            var text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i])) text.Append(' ');
                text.Append(i == 0 ? char.ToUpperInvariant(name[i]) : name[i]);
            }
            return text.ToString();
        }
    }

    public class InputValue
    {
        readonly object value;

        /// <summary>The value an action gave, as the host sends it.</summary>
        public InputValue(object value) { this.value = value; }

        public TValue Get<TValue>() => (TValue)value;
    }

    public class PlayerInput : MonoBehaviour
    {
        internal readonly List<InputDevice> pairedDevices = new List<InputDevice>();
        public InputActionAsset actions;
        public string defaultActionMap;
        public string currentControlScheme { get; private set; }
        public bool inputIsActive { get; private set; } = true;
        public InputActionMap currentActionMap { get; private set; }
        public InputUser user => new InputUser(pairedDevices);

        void Awake()
        {
            // Each player holds its own copy of the actions, so overrides stay per player.
            if (actions == null) return;
            // Unity copies the actions only when another PlayerInput already uses the same asset,
            // so its first player keeps the asset itself; here every player gets a copy.
            actions = actions.Clone();
            currentActionMap = actions.FindActionMap(defaultActionMap) ?? actions.actionMaps[0];
        }

        /// <summary>
        /// playerIndex and splitScreenIndex are ignored here, and with no device given the player
        /// is left with none paired, whereas Unity stores the indices and pairs unused devices that
        /// match the scheme.
        /// </summary>
        public static PlayerInput Instantiate(GameObject prefab, int playerIndex = -1, string controlScheme = null, int splitScreenIndex = -1, InputDevice pairWithDevice = null)
        {
            var input = Object.Instantiate(prefab, prefab.transform.position, Quaternion.identity).GetComponent<PlayerInput>();
            input.SwitchCurrentControlScheme(controlScheme, pairWithDevice);
            return input;
        }

        public void SwitchCurrentActionMap(string mapNameOrId) => currentActionMap = actions.FindActionMap(mapNameOrId);

        public bool SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices)
        {
            currentControlScheme = controlScheme;
            pairedDevices.Clear();
            pairedDevices.AddRange(devices.Where(d => d != null));
            return true;
        }

        /// <summary>
        /// Only the flag changes here; Unity's ActivateInput and DeactivateInput also enable and
        /// disable the player's actions.
        /// </summary>
        public void ActivateInput() => inputIsActive = true;
        public void DeactivateInput() => inputIsActive = false;
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A pressed control that the host hands to InputSystem.Press, by its binding path.</summary>
    public class ButtonControl : InputControl
    {
        public ButtonControl(string path) { this.path = path; name = path.Substring(path.LastIndexOf('/') + 1); }
    }
}

namespace UnityEngine.InputSystem.Layouts
{
    /// <summary>Only gives the namespace that Controller.cs names; it holds nothing the game calls.</summary>
    public class InputControlLayout { }
}

namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
        readonly List<InputDevice> devices;
        internal InputUser(List<InputDevice> devices) { this.devices = devices; }
        public ReadOnlyArray<InputDevice> pairedDevices => new ReadOnlyArray<InputDevice>(devices);
        public void UnpairDevice(InputDevice device) => devices.Remove(device);
    }
}

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>The names of the connected gamepads.</summary>
        public static string[] GetJoystickNames() =>
            InputSystem.InputSystem.devices.OfType<InputSystem.Gamepad>().Select(d => d.name).ToArray();
    }
}

// Stand-in for the Unity engine: the old Input class and the Input System (devices, any-button presses, actions).
using System;
using System.Collections.Generic;
using System.Text.Json;
using StandIn;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>The pointer position, set by the hover command; (-1, -1) points at nothing until then.</summary>
    public static class Input
    {
        private static readonly Vector3 nowhere = new Vector3(-1, -1, 0);

        /// <summary>
        /// In Unity the position comes from the real mouse; here it returns to (-1, -1, 0) on every
        /// Engine reset.
        /// </summary>
        static Input() => Engine.OnReset += () => mousePosition = nowhere;

        public static Vector3 mousePosition { get; internal set; } = nowhere;
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>A part of a device; the stand-in's presses are whole devices.</summary>
    public class InputControl
    {
        internal InputControl(string name) => this.name = name;

        public string name { get; }

        /// <summary>
        /// Only a device returns itself here and any other control gives null, unlike Unity, where
        /// every control returns the device it belongs to.
        /// </summary>
        public InputDevice device => this as InputDevice;
    }

    public class InputDevice : InputControl
    {
        internal InputDevice(string name) : base(name)
        {
        }
    }

    public class Keyboard : InputDevice
    {
        private Keyboard() : base("Keyboard")
        {
        }

        /// <summary>
        /// Always a keyboard in this stub, unlike Unity, where current is null while no keyboard is
        /// present.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
    }

    public class Mouse : InputDevice
    {
        private Mouse() : base("Mouse")
        {
        }

        public static Mouse current { get; } = new Mouse();
    }

    public class Gamepad : InputDevice
    {
        private Gamepad() : base("XInputControllerWindows")
        {
        }

        /// <summary>
        /// Always a gamepad with a fixed name here; in Unity current is null while no gamepad is
        /// connected, and the name is that of the connected device.
        /// </summary>
        public static Gamepad current { get; } = new Gamepad();
    }

    public static class InputSystem
    {
        private static readonly AnyButtonPress anyButtonPress = new AnyButtonPress();

        static InputSystem() => Engine.OnReset += anyButtonPress.Clear;

        /// <summary>Tells every subscriber of a button press on a device.</summary>
        public static IObservable<InputControl> onAnyButtonPress => anyButtonPress;

        /// <summary>A button press on that device (the stand-in's press and click commands).</summary>
        internal static void Press(InputDevice device) => anyButtonPress.Press(device);

        private sealed class AnyButtonPress : IObservable<InputControl>
        {
            private readonly List<IObserver<InputControl>> observers = new List<IObserver<InputControl>>();

            public IDisposable Subscribe(IObserver<InputControl> observer)
            {
                observers.Add(observer);
                return new Subscription(() => observers.Remove(observer));
            }

            public void Clear() => observers.Clear();

            public void Press(InputControl control)
            {
                foreach (var observer in observers.ToArray())
                {
                    try
                    {
                        observer.OnNext(control);
                    }
                    catch (Exception e)
                    {
                        Engine.Log(e);
                    }
                }
            }
        }
    }

    /// <summary>Undoes a subscription when disposed.</summary>
    internal sealed class Subscription : IDisposable
    {
        private Action undo;

        public Subscription(Action undo) => this.undo = undo;

        public void Dispose()
        {
            undo?.Invoke();
            undo = null;
        }
    }

    /// <summary>An action of the game's controls; enabled or not.</summary>
    [Serializable]
    public class InputAction
    {
        [SerializeField] private string actionName;
        [NonSerialized] private bool on;

        public InputAction(string name = null) => actionName = name;

        public string name => actionName;

        public bool enabled => on;

#pragma warning disable CS0067 // Raised by a bound control; the stand-in's commands press whole devices only.
        public event Action<CallbackContext> performed;
#pragma warning restore CS0067

        public void Enable() => on = true;

        public void Disable() => on = false;

        public struct CallbackContext
        {
        }
    }

    /// <summary>The game's set of actions, read from the JSON Unity keeps it in (`{"maps":[{"name","actions":[{"name"}]}]}`).</summary>
    public class InputActionAsset : Object
    {
        private readonly List<(string map, InputAction action)> actions = new List<(string, InputAction)>();

        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.TryGetProperty("name", out var name))
            {
                asset.name = name.GetString();
            }
            foreach (var map in doc.RootElement.GetProperty("maps").EnumerateArray())
            {
                foreach (var action in map.GetProperty("actions").EnumerateArray())
                {
                    asset.actions.Add((map.GetProperty("name").GetString(), new InputAction(action.GetProperty("name").GetString())));
                }
            }
            return asset;
        }

        public void Enable() => actions.ForEach(a => a.action.Enable());

        public void Disable() => actions.ForEach(a => a.action.Disable());
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public static class Observable
    {
        /// <summary>Calls action for every value the source reports; dispose the result to stop.</summary>
        public static IDisposable Call<TValue>(this IObservable<TValue> source, Action<TValue> action) => source.Subscribe(new Observer<TValue>(action));

        private sealed class Observer<TValue> : IObserver<TValue>
        {
            private readonly Action<TValue> action;

            public Observer(Action<TValue> action) => this.action = action;

            public void OnNext(TValue value) => action(value);

            public void OnCompleted()
            {
            }

            public void OnError(Exception error) => Engine.Log(error);
        }
    }
}

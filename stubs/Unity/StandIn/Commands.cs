// Stand-in for the Unity engine: the screen, mouse, keyboard and gamepad, as the command language of the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace StandIn
{
    /// <summary>
    /// look, click PATH [I], hover PATH [N], press keyboard|gamepad, set PATH VALUE, wait SECONDS, quit.
    /// PATH names the active object whose path ends with it (segments compared without "(Clone)"); of several,
    /// the last in drawing order (roots in creation order, children depth first) wins: the one on top.
    /// </summary>
    public static class Commands
    {
        private static GameObject hovered;

        static Commands() => Engine.OnReset += () => hovered = null;

        /// <summary>Runs command lines until `quit` or the end of the input; only the commands print.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!Execute(line))
                {
                    return;
                }
            }
        }

        /// <summary>Runs one command line; false on quit. Errors go to Engine.Err and the reader goes on.</summary>
        public static bool Execute(string line)
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            try
            {
                if (words[0] is "press" or "click" or "hover" or "set")
                {
                    // Input reaches the game inside a frame, as Unity's event system hands it on in Update.
                    Engine.Frame();
                }
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "look":
                        Engine.Out.Write(Look());
                        break;
                    case "wait" when words.Length == 2:
                        Engine.Wait(Number(words[1]));
                        break;
                    case "press" when words.Length == 2:
                        Press(words[1]);
                        break;
                    case "click" when words.Length is 2 or 3:
                        Click(words[1], words.Length == 3 ? int.Parse(words[2], CultureInfo.InvariantCulture) : -1);
                        break;
                    case "hover" when words.Length is 2 or 3:
                        Hover(words[1], words.Length == 3 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 0);
                        break;
                    case "set" when words.Length == 3:
                        Set(words[1], Number(words[2]));
                        break;
                    default:
                        Engine.Err.WriteLine($"unknown command: {line.Trim()} (look, click PATH [I], hover PATH [N], press keyboard|gamepad, set PATH VALUE, wait SECONDS, quit)");
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Engine.Err.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                Engine.Log(e);
            }
            return true;
        }

        /// <summary>The active object whose path ends with path (see the class summary), or the index-th of them in
        /// drawing order when index is not negative; null when none.</summary>
        public static GameObject Find(string path, int index = -1)
        {
            var wanted = Segments(path);
            var found = Shown().Where(go =>
            {
                var segments = Path(go).Split('/');
                return wanted.Length > 0 && segments.Length >= wanted.Length && segments.Skip(segments.Length - wanted.Length).SequenceEqual(wanted);
            }).ToList();
            return index < 0 ? found.LastOrDefault() : found.ElementAtOrDefault(index);
        }

        /// <summary>A mouse click: a Mouse button press, selection, then pointer-click to the handlers of the object (or, as Unity, of its nearest parent that has some).</summary>
        public static void Click(string path, int index = -1)
        {
            var target = Require(path, index);
            InputSystem.Press(Mouse.current);
            EventSystem.current.SetSelectedGameObject(target);
            var data = new PointerEventData();
            var t = target.transform;
            while (t != null && !EventSystem.Execute<IPointerClickHandler>(t.gameObject, h => h.OnPointerClick(data)))
            {
                t = t.parent;
            }
        }

        /// <summary>The pointer moves over character n of the object: pointer-exit to the old object, pointer-enter to the new one.</summary>
        public static void Hover(string path, int n = 0)
        {
            var target = Require(path);
            UnityEngine.Input.mousePosition = new Vector3(n + 0.5f, 0, 0);
            if (target == hovered)
            {
                return;
            }
            var data = new PointerEventData();
            EventSystem.Execute<IPointerExitHandler>(hovered, h => h.OnPointerExit(data));
            hovered = target;
            EventSystem.Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
        }

        /// <summary>A button press on the keyboard or the gamepad.</summary>
        public static void Press(string device)
        {
            switch (device)
            {
                case "keyboard":
                    InputSystem.Press(Keyboard.current);
                    break;
                case "gamepad":
                    InputSystem.Press(Gamepad.current);
                    break;
                default:
                    throw new ArgumentException($"no device {device} (keyboard or gamepad)");
            }
        }

        /// <summary>Moves the slider on that object.</summary>
        public static void Set(string path, float value)
        {
            var slider = Require(path).GetComponent<Slider>();
            if (slider == null)
            {
                throw new ArgumentException($"{path} is not a slider");
            }
            slider.value = value;
        }

        /// <summary>
        /// One line per active object that shows something (`path: "text" sprite Name fill 0.5 button on slider 0.3`),
        /// then `music: Clip volume 0.3` (or `music: none`).
        /// </summary>
        public static string Look()
        {
            var screen = new StringBuilder();
            foreach (var go in Shown())
            {
                var parts = new List<string>();
                var text = go.GetComponent<TMP_Text>();
                if (text != null && text.isActiveAndEnabled && text.textInfo.characterCount > 0)
                {
                    parts.Add("\"" + text.GetParsedText().Replace("\n", "\\n") + "\"");
                }
                var image = go.GetComponent<Image>();
                if (image != null && image.isActiveAndEnabled && (image.sprite != null || image.fillAmount < 1))
                {
                    parts.Add((image.sprite != null ? "sprite " + image.sprite.name : "no sprite") + (image.fillAmount < 1 ? " fill " + Number(image.fillAmount) : ""));
                }
                var button = go.GetComponent<Button>();
                if (button != null)
                {
                    parts.Add(button.enabled ? "button on" : "button off");
                }
                var slider = go.GetComponent<Slider>();
                if (slider != null)
                {
                    parts.Add("slider " + Number(slider.value));
                }
                if (parts.Count > 0)
                {
                    screen.AppendLine(Path(go) + ": " + string.Join(" ", parts));
                }
            }
            var music = AudioSource.LastPlayed;
            screen.AppendLine(music != null && music.isPlaying ? $"music: {music.clip.name} volume {Number(music.volume)}" : "music: none");
            return screen.ToString();
        }

        /// <summary>The active objects of the live scenes in drawing order.</summary>
        private static IEnumerable<GameObject> Shown() =>
            Engine.Roots.SelectMany(root => root.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);

        private static string Path(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent)
            {
                names.Insert(0, t.name.Replace("(Clone)", ""));
            }
            return string.Join("/", names);
        }

        private static string[] Segments(string path) => path.Replace("(Clone)", "").Split('/', StringSplitOptions.RemoveEmptyEntries);

        private static GameObject Require(string path, int index = -1) => Find(path, index) ?? throw new ArgumentException($"no active object at {path}");

        private static float Number(string text) => float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

        private static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}

// The start: loads the first scene, runs frames of 1/60 s and takes typed commands that stand for the player's touches and keys, and for the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace ThrowIO.Host
{
    /// <summary>
    /// Static command host: each typed command becomes input or a UI action, then one 1/60 s frame
    /// is stepped, so the game moves on only when a command arrives. The one piece of state kept
    /// between commands is Fingers.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// One frame is about 0.01667 s. "wait 0.5" gives Math.Round(0.5 / 0.01667) = 30 frames.
        /// </summary>
        private const float FrameSeconds = 1f / 60f;

        // The finger held on each axis's stick.
        private static readonly Dictionary<string, int> Fingers = new Dictionary<string, int>();

        /// <summary>
        /// Every path returns 0. A game quit, end of input and "quit" all end the program the same
        /// way to the caller.
        /// </summary>
        private static int Main(string[] args)
        {
            // Resources/ and Scenes/ lie next to the program; saves go to save/ there, or to THROWIO_SAVE.
            string dataPath = AppDomain.CurrentDomain.BaseDirectory;
            string savePath = Environment.GetEnvironmentVariable("THROWIO_SAVE");
            if (string.IsNullOrEmpty(savePath))
            {
                savePath = Path.Combine(dataPath, "save");
            }

            // Reset must come before LoadScene, so the scene loads against the chosen data and
            // save folders.
            Engine.Reset(dataPath, savePath);
            Engine.LoadScene("First");
            // One frame runs before the first command is read, so the loaded scene has already
            // updated once.
            Frame();

            // Commands are echoed when they come from a file or a pipe, so the printed output
            // shows each command above its result.
            bool echo = args.Length > 0 || Console.IsInputRedirected;
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            string line;
            // QuitRequested is checked before reading, so no further line is used up once the game
            // has asked to quit.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and # comments step no frame.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }
                // Returns at once, with no frame stepped and no "The game quit." line.
                if (line == "quit")
                {
                    return 0;
                }
                // Each command is followed by one frame, even an unknown or failed one. "wait 1"
                // therefore runs 60 frames here plus this one, 61 in all.
                Run(line);
                Frame();
            }
            if (Engine.QuitRequested)
            {
                Console.WriteLine("The game quit.");
            }
            return 0;
        }

        private static void Frame()
        {
            if (!Engine.QuitRequested)
            {
                Engine.Step(FrameSeconds);
            }
        }

        private static void Run(string line)
        {
            // Main only passes non-empty trimmed lines, so words[0] always exists.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string command = words[0];
            try
            {
                // The when guards check the word count. A known command with the wrong count falls
                // through to the usage line below.
                switch (command)
                {
                    case "wait" when words.Length == 2:
                        // A zero or negative time rounds to no frames, so only Main's following
                        // frame runs.
                        int frames = (int)Math.Round(ParseFloat(words[1]) / FrameSeconds);
                        for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                        {
                            Engine.Step(FrameSeconds);
                        }
                        return;
                    case "click" when words.Length == 2:
                        Click(words[1]);
                        return;
                    case "slide" when words.Length == 3:
                        Slide(words[1], ParseFloat(words[2]));
                        return;
                    case "type" when words.Length >= 2:
                        // The text is everything after the path word, with its inner spacing kept.
                        // The search starts after the command so it finds the path. "type Name
                        // Bob  Smith" gives "Bob  Smith"; "type Name" gives an empty text.
                        string text = line.Substring(line.IndexOf(words[1], command.Length, StringComparison.Ordinal) + words[1].Length).Trim();
                        TypeText(words[1], text);
                        return;
                    case "key" when words.Length == 2:
                        // Key names match without regard to case. An unknown name throws
                        // ArgumentException, which is reported below.
                        HostInput.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                        return;
                    case "axis" when words.Length == 4:
                        Axis(words[1], new Vector2(ParseFloat(words[2]), ParseFloat(words[3])));
                        return;
                    // Any third word other than down or up falls through to the usage line.
                    case "button" when words.Length == 3 && words[2] == "down":
                        CrossPlatformInputManager.SetButtonDown(words[1]);
                        return;
                    case "button" when words.Length == 3 && words[2] == "up":
                        CrossPlatformInputManager.SetButtonUp(words[1]);
                        return;
                    case "show" when words.Length == 1:
                        Show();
                        return;
                }
                Console.WriteLine("Commands: wait SECONDS | click PATH | slide PATH VALUE | type PATH TEXT | key NAME | axis NAME X Y | button NAME down|up | show | quit");
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("Can't: " + e.Message);
            }
            catch (FormatException e)
            {
                Console.WriteLine("Can't: " + e.Message);
            }
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same under any system locale.
        /// </summary>
        private static float ParseFloat(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        // The object must be on screen (active in hierarchy, not faded out); a press of a control that throws is logged, as the event system does.
        private static GameObject FindShown(string path)
        {
            GameObject go = Engine.Find(path);
            if (go == null)
            {
                throw new ArgumentException("no object at " + path);
            }
            if (!go.activeInHierarchy)
            {
                throw new ArgumentException(path + " is not shown");
            }
            // The loop starts at the object itself and climbs to the root, so a faded-out ancestor
            // hides it as well.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (FadedOut(t.gameObject))
                {
                    throw new ArgumentException(path + " is not shown");
                }
            }
            return go;
        }

        // A CanvasGroup at alpha 0 hides its object, unless an animation plays there: a screen's
        // show animation fades it in, which the headless Animation does not.
        private static bool FadedOut(GameObject go)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            Animation animation = go.GetComponent<Animation>();
            // Only an alpha of exactly 0 counts as faded. An alpha of 0.01 is shown.
            return group != null && group.alpha == 0f && (animation == null || !animation.isPlaying);
        }

        /// <summary>
        /// The checks throw ArgumentException, which Run reports. Only exceptions from the
        /// control's own handlers are logged here.
        /// </summary>
        private static void Click(string path)
        {
            GameObject go = FindShown(path);
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            // The cast gives ?? one type. When an object has both a Button and a Toggle, the
            // Button is used.
            Selectable control = (Selectable)button ?? toggle;
            if (control == null)
            {
                throw new ArgumentException(path + " has no Button or Toggle");
            }
            if (!control.isActiveAndEnabled || !control.interactable)
            {
                throw new ArgumentException(path + " is not interactable");
            }
            try
            {
                if (button != null)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    // A toggle is clicked by flipping isOn, so handlers on its value see the new
                    // state.
                    toggle.isOn = !toggle.isOn;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // The control of that type on a shown object; it must be interactable.
        private static T ShownControl<T>(string path) where T : Selectable
        {
            T control = FindShown(path).GetComponent<T>();
            if (control == null)
            {
                throw new ArgumentException(path + " has no " + typeof(T).Name);
            }
            if (!control.isActiveAndEnabled || !control.interactable)
            {
                throw new ArgumentException(path + " is not interactable");
            }
            return control;
        }

        // Sets the slider's value as a drag to that point would; its onValueChanged fires on a change.
        private static void Slide(string path, float value)
        {
            Slider slider = ShownControl<Slider>(path);
            try
            {
                // Handler exceptions are logged rather than thrown, so the command still ends with
                // its frame stepped.
                slider.value = value;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void TypeText(string path, string text)
        {
            InputField field = ShownControl<InputField>(path);
            field.text = text;
            try
            {
                // The handler gets field.text read back, not the typed text, so it sees whatever
                // the field holds after the set.
                field.onEndEdit.Invoke(field.text);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // A finger held on the on-screen stick of that axis, pushed in the direction (x, y) from the
        // stick's centre; (0, 0) lifts it. One finger per stick.
        private static void Axis(string name, Vector2 direction)
        {
            // The field names must match Joystick's private fields. The lookups use instance,
            // non-public binding.
            const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
            Joystick[] sticks = UnityEngine.Object.FindObjectsOfType<Joystick>();
            for (int i = 0; i < sticks.Length; i++)
            {
                Joystick stick = sticks[i];
                // The first active, enabled stick with a matching axis name is used. Inactive
                // sticks are skipped.
                if ((string)typeof(Joystick).GetField("axisName", Private).GetValue(stick) != name || !stick.isActiveAndEnabled)
                {
                    continue;
                }
                // Finger ids are handed out in order of first use for the whole run. "axis
                // Horizontal 1 0" then "axis Vertical 0 1" get fingers 0 and 1.
                if (!Fingers.TryGetValue(name, out int finger))
                {
                    finger = Fingers.Count;
                    Fingers[name] = finger;
                }
                // Lifting keeps the axis's finger id, so a later push reuses it.
                if (direction == Vector2.zero)
                {
                    HostInput.ReleaseTouch(finger);
                    return;
                }
                Vector2 centre = (Vector2)typeof(Joystick).GetField("centerPosition", Private).GetValue(stick);
                // The direction is normalized, so only its angle counts. (3, 4) becomes (0.6,
                // 0.8), and "axis H 0.1 0" touches the same point as "axis H 1 0".
                HostInput.SetTouch(finger, centre + direction.normalized, Vector2.zero);
                return;
            }
            // Reached when no active stick has that axis name.
            throw new ArgumentException("no on-screen stick for axis " + name);
        }

        private static void Show()
        {
            // With a UICore, only its subtree is printed. Without one, every root object's tree is
            // printed.
            UICore ui = Core.UI;
            Console.WriteLine("state: " + (ui != null ? ui.state.ToString() : "(no UICore)"));
            if (ui != null)
            {
                ShowTree(ui.transform, 0);
                return;
            }
            foreach (GameObject root in Engine.RootObjects)
            {
                ShowTree(root.transform, 0);
            }
        }

        // Depth first over the shown objects: screens (UIBase), their texts, fields, images (with a fill below 1) and controls, indented by screen.
        private static void ShowTree(Transform t, int depth)
        {
            GameObject go = t.gameObject;
            // A hidden or faded-out object is skipped along with its whole subtree.
            if (!go.activeInHierarchy || FadedOut(go))
            {
                return;
            }
            string path = PathOf(t);
            string indent = new string(' ', depth * 2);
            // A screen indents itself at the current depth, and its texts and controls and all of
            // its descendants one level deeper.
            if (go.GetComponent<UIBase>() != null)
            {
                Console.WriteLine(indent + "screen " + path);
                depth++;
                indent += "  ";
            }
            Text text = go.GetComponent<Text>();
            if (text != null && text.isActiveAndEnabled && text.text.Length > 0)
            {
                // Newlines are escaped so each entry stays on one output line.
                Console.WriteLine(indent + "text   " + path + " = \"" + text.text.Replace("\n", "\\n") + "\"");
            }
            InputField field = go.GetComponent<InputField>();
            if (field != null && field.isActiveAndEnabled)
            {
                Console.WriteLine(indent + "field  " + path + " = \"" + field.text + "\"");
            }
            Button button = go.GetComponent<Button>();
            if (button != null && button.isActiveAndEnabled)
            {
                Console.WriteLine(indent + "button " + path + (button.interactable ? "" : " (not interactable)"));
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.isActiveAndEnabled)
            {
                Console.WriteLine(indent + "toggle " + path + (toggle.isOn ? " [on]" : " [off]") + (toggle.interactable ? "" : " (not interactable)"));
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.isActiveAndEnabled)
            {
                // A fill is printed only below 1, so 0.456 prints "fill=0.46".
                Console.WriteLine(indent + "image  " + path + (image.fillAmount < 1f ? " fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : ""));
            }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null && slider.isActiveAndEnabled)
            {
                Console.WriteLine(indent + "slider " + path + " = " + slider.value.ToString(CultureInfo.InvariantCulture) + (slider.interactable ? "" : " (not interactable)"));
            }
            // Children are visited in sibling order, the same order PathOf counts in.
            for (int i = 0; i < t.childCount; i++)
            {
                ShowTree(t.GetChild(i), depth);
            }
        }

        // Same-named siblings get "#N" from the second on, the form Engine.Find reads.
        private static string PathOf(Transform t)
        {
            if (t.parent == null) return t.name;
            int n = 0;
            for (int i = 0; i < t.parent.childCount && t.parent.GetChild(i) != t; i++)
            {
                // n counts earlier siblings with the same name. For children A, B, A of P, the
                // third is "P/A#2" and the first is "P/A".
                if (t.parent.GetChild(i).name == t.name) n++;
            }
            return PathOf(t.parent) + "/" + t.name + (n > 0 ? "#" + (n + 1) : "");
        }
    }
}

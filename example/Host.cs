/*
 * Runs text commands against a Unity scene, one line per Execute call. Execute splits the line
 * into a verb and an argument and dispatches it. The input verbs fake NGUI presses, screen taps,
 * touches, key presses, Vuforia tracking changes or scanner reads, and each is followed by
 * Player.Step before the next command. Objects are located by Find, which walks the hierarchy from
 * Player.Roots through All in depth-first order and matches a slash path against the end of each
 * object's full path. Start must run before Execute, because it registers the scenes and loads
 * "Start", which builds the hierarchy that the lookups search.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Vuforia;

namespace ARBodyHost
{
    // Does Unity's part for the app: registers the scenes, loads the first one and turns typed
    // commands into frames and input.
    public class Host
    {
        public void Start()
        {
            Scenes.Register();
            Player.LoadScene("Start");
        }

        // Runs one command; false when the program should end.
        public bool Execute(string line)
        {
            // Blank lines return true without any echo, so the caller keeps reading input.
            line = line.Trim();
            if (line.Length == 0)
            {
                return true;
            }
            Console.WriteLine("> " + line);
            // Only the first space splits, so the argument keeps its own spaces: "press
            // Btn/StartBtn" gives the verb "press" and the argument "Btn/StartBtn".
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "wait":
                    // Number gives 0 for text it cannot parse, so "wait abc" calls Player.Run(0).
                    Player.Run(Number(arg));
                    break;
                case "press":
                    Press(arg, 0);
                    break;
                case "hold":
                    int space = arg.LastIndexOf(' ');
                    // The last space splits the name from the seconds, so names may contain
                    // spaces: "hold Btn/Start 1.5" gives Press("Btn/Start", 1.5). With no space at
                    // all, the name becomes empty and the seconds 0.
                    Press(arg.Substring(0, Math.Max(space, 0)), space < 0 ? 0 : Number(arg.Substring(space + 1)));
                    break;
                case "type":
                    // The first space splits the label path from the text, so the text may contain
                    // spaces.
                    string[] pathText = arg.Split(new[] { ' ' }, 2);
                    // Inactive objects are searched too, so a label on a hidden page can be filled
                    // before that page is shown.
                    GameObject labelObj = Find(pathText[0], false);
                    UILabel label = labelObj == null ? null : labelObj.GetComponent<UILabel>();
                    if (label == null)
                    {
                        Console.WriteLine("No label " + pathText[0]);
                        break;
                    }
                    // Without any text after the path, the label is set to an empty string.
                    label.text = pathText.Length > 1 ? pathText[1] : string.Empty;
                    break;
                case "found":
                case "lost":
                    // "found" sends TRACKED and "lost" sends NOT_FOUND to the same target lookup.
                    Track(arg, parts[0] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
                    break;
                case "tap":
                    Tap(arg);
                    break;
                case "touch":
                    // The Began and Ended touches each get their own frame; no position is set, so
                    // both keep Touch's default position.
                    Player.AddTouch(new Touch { phase = TouchPhase.Began, tapCount = 1 });
                    Player.Step();
                    Player.AddTouch(new Touch { phase = TouchPhase.Ended, tapCount = 1 });
                    Player.Step();
                    break;
                case "key":
                    Key(arg);
                    break;
                case "scan":
                    if (!EasyCodeScanner.Read(arg))
                    {
                        Console.WriteLine("No scanner is open");
                    }
                    // The frame advances whether or not a scanner took the code.
                    Player.Step();
                    break;
                case "pause":
                case "resume":
                    // "pause" passes true and "resume" passes false.
                    Player.Pause(parts[0] == "pause");
                    break;
                case "show":
                    Console.WriteLine("Scene " + Player.CurrentScene);
                    // Show prints each root in Player.Roots order and skips inactive subtrees.
                    foreach (GameObject root in Player.Roots)
                    {
                        Show(root.transform, 0);
                    }
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("Unknown command " + parts[0]);
                    break;
            }
            return true;
        }

        static float Number(string text)
        {
            float value;
            // The invariant culture makes "1.5" parse the same on every locale; any failure gives
            // 0.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        // NGUI's press: OnPress(true), frames while held, OnPress(false), then OnClick.
        static void Press(string name, float seconds)
        {
            GameObject go = Find(name, true);
            if (go == null)
            {
                Console.WriteLine("No active object " + name);
                return;
            }
            // hoveredObject points at the button for the whole press and is cleared before the
            // last Step, so scripts that read it during the press see this button.
            UICamera.hoveredObject = go;
            UICamera.Notify(go, "OnPress", true);
            // A plain press passes 0 here and gets no extra frame; with seconds above 0, the
            // button stays pressed for the time Run covers.
            Player.Run(seconds);
            if (seconds > 0)
            {
                // The release is seen in the frame after the held time has passed.
                Player.Step();
            }
            UICamera.Notify(go, "OnPress", false);
            UICamera.Notify(go, "OnClick", null);
            UICamera.hoveredObject = null;
            Player.Step();
        }

        static void Track(string name, TrackableBehaviour.Status status)
        {
            // Inactive objects are searched too; only the first object whose TrackableName matches
            // receives the status and one frame.
            foreach (GameObject go in All(false))
            {
                TrackableBehaviour target = go.GetComponent<TrackableBehaviour>();
                if (target != null && target.TrackableName == name)
                {
                    target.OnTrackerUpdate(status);
                    Player.Step();
                    return;
                }
            }
            Console.WriteLine("No image target " + name);
        }

        static void Tap(string name)
        {
            GameObject go = Find(name, true);
            // A missing main camera is reported with the same message as a missing object, because
            // the tap needs it to project the position.
            if (go == null || Camera.main == null)
            {
                Console.WriteLine("No active object " + name);
                return;
            }
            // The object's world position becomes a screen point; the button goes down and up at
            // that point in two consecutive frames.
            Vector3 screen = Camera.main.WorldToScreenPoint(go.transform.position);
            Player.Mouse(0, true, screen);
            Player.Step();
            Player.Mouse(0, false, screen);
            Player.Step();
        }

        static void Key(string name)
        {
            KeyCode key;
            // A single digit maps to the top-row key, so "5" becomes KeyCode.Alpha5. Other names
            // are parsed ignoring case, so "space" gives KeyCode.Space.
            if (name.Length == 1 && char.IsDigit(name[0]))
            {
                key = (KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + name);
            }
            else if (!Enum.TryParse(name, true, out key))
            {
                Console.WriteLine("Unknown key " + name);
                return;
            }
            // Only the key-down is sent, followed by one frame.
            Player.KeyDown(key);
            Player.Step();
        }

        // The first object, in creation order, whose path ends with the given name or path.
        public static GameObject Find(string nameOrPath, bool activeOnly)
        {
            foreach (GameObject go in All(activeOnly))
            {
                string path = go.name;
                // Parent names are prefixed to build the full path, such as "UI
                // Root/Btn/StartBtn".
                for (Transform t = go.transform.parent; t != null; t = t.parent)
                {
                    path = t.name + "/" + path;
                }
                // Either the full path matches, or the path ends with "/" plus the argument. So
                // "StartBtn" and "Btn/StartBtn" both match the example path, but "tartBtn" does
                // not.
                if (path == nameOrPath || path.EndsWith("/" + nameOrPath))
                {
                    return go;
                }
            }
            return null;
        }

        static IEnumerable<GameObject> All(bool activeOnly)
        {
            // An explicit stack gives a pre-order depth-first walk.
            Stack<Transform> stack = new Stack<Transform>();
            List<GameObject> roots = Player.Roots;
            // Roots and children are pushed in reverse, so they pop in their original order, which
            // Find relies on to return the first object in creation order.
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                stack.Push(roots[i].transform);
            }
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                // A skipped inactive object never has its children pushed, so its whole subtree is
                // left out even though only activeSelf is checked.
                if (activeOnly && !t.gameObject.activeSelf)
                {
                    continue;
                }
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--)
                {
                    stack.Push(t.GetChild(i));
                }
            }
        }

        static void Show(Transform t, int depth)
        {
            // An inactive object is not printed, and neither is anything below it.
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            // Each level of depth indents by two spaces; label text is added in quotes and the
            // texture name in angle brackets.
            string line = new string(' ', depth * 2) + t.name;
            UILabel label = t.GetComponent<UILabel>();
            if (label != null)
            {
                line += " \"" + label.text + "\"";
            }
            UITexture texture = t.GetComponent<UITexture>();
            if (texture != null && texture.mainTexture != null)
            {
                line += " <" + texture.mainTexture.name + ">";
            }
            Console.WriteLine(line);
            foreach (Transform child in t)
            {
                Show(child, depth + 1);
            }
        }
    }
}

/*
 * Stand-in for the Unity player: loads scene Splash from the table (SceneTable), runs frames and takes
 * typed commands, one a line, from stdin or a script; "show" prints the screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BelvoTix;
using CnControls;
using RangerNet;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    const string Usage = @"usage: mono Player.exe [--data <folder>] [--offline] [--server <host>] [--script <file>] [--load <seconds>]
  --data     the phone's persistentDataPath: save file, PlayerPrefs.txt, device-id.txt
  --offline  no internet (internetReachability NotReachable)
  --server   the game's server host (default: src/Resources/ServerHost.txt)
  --script   read the commands from a file instead of stdin
  --load     a scene load takes that long in wall-clock time, as on a phone (for players run live)
Commands, one a line. A path is names from a root separated by '/' (Name[1]: the second of that
name; quote a path with spaces); call, click, toggle and type need the object active.
  call <path> <Method> [arg]    what a button, toggle or event trigger bound to that method does
  click <path>                  Button.onClick
  toggle <path> on|off          Toggle.isOn
  type <path> <text>            InputField.text
  axis <h> <v>                  joystick axes Horizontal and Vertical, kept until changed
  pointer down|drag|up <path> <x> <y>   the event trigger's pointer handlers
  key Escape                    press a key
  pause on|off                  send OnApplicationPause
  wait <seconds>                run the game for that long
  show                          print the active objects under every canvas
  world                         print the room, its players and the networked objects and shells: owner/view id,
                                category, position, a tank's turn, life, counts, camp and colour
  quit
The game stands still between commands; after each command but wait, show and world one frame runs.";

    public static int Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        TextReader input = Console.In;
        int load = 0;
        for (int i = 0; i < args.Length; i++)
        {
            var value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--data" when value != null:
                    Runtime.persistentDataPath = Path.GetFullPath(value);
                    i++;
                    break;
                case "--offline":
                    Runtime.internetReachability = NetworkReachability.NotReachable;
                    break;
                case "--server" when value != null:
                    GlobalManager.serverHost = value;
                    i++;
                    break;
                case "--script" when value != null:
                    input = new StreamReader(value, Encoding.UTF8);
                    i++;
                    break;
                case "--load" when value != null:
                    load = (int)(Number(value) * 1000);
                    i++;
                    break;
                default:
                    Console.WriteLine(Usage);
                    return 2;
            }
        }
        SceneTable.Load(Path.GetDirectoryName(typeof(Player).Assembly.Location));
        var build = Runtime.sceneBuilder;
        Runtime.sceneBuilder = name =>
        {
            System.Threading.Thread.Sleep(load);
            build(name);
        };
        // As the Unity player: the first scene is built at the end of a frame and starts in the next one.
        SceneManager.LoadScene("Splash");
        Runtime.Frame();
        Runtime.Frame();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length > 0 && !line.StartsWith("#"))
            {
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    break;
                }
                Run(line);
            }
        }
        Console.Out.Flush();
        Environment.Exit(0);
        return 0;
    }

    class CommandError : Exception
    {
        public CommandError(string message) : base(message)
        {
        }
    }

    static void Run(string line)
    {
        var words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Cast<Match>().ToArray();
        Func<int, string> word = i => i < words.Length ? words[i].Value.Trim('"') : null;
        try
        {
            switch (word(0))
            {
                case "call":
                    Call(Existing(word(1)), word(2), word(3));
                    break;
                case "click":
                    var button = Control<Button>(word(1));
                    if (!button.interactable)
                    {
                        throw new CommandError(word(1) + " is not interactable");
                    }
                    // onClick is invoked directly, so an object covering the button does not block
                    // it; in Unity, a tap reaches the button only through the EventSystem raycast.
                    button.onClick.Invoke();
                    break;
                case "toggle":
                    Control<Toggle>(word(1)).isOn = word(2) == "on";
                    break;
                case "type":
                    // The text is set in one step; in Unity, setting text this way does not raise
                    // onEndEdit, while real typing raises it when the edit ends.
                    Control<InputField>(word(1)).text = words.Length > 2 ? line.Substring(words[2].Index) : "";
                    break;
                case "axis":
                    CnInputManager.SetAxis("Horizontal", Number(word(1)));
                    CnInputManager.SetAxis("Vertical", Number(word(2)));
                    break;
                case "pointer":
                    Pointer(word(1), Visible(word(2)), new Vector2(Number(word(3)), Number(word(4))));
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(word(1), out key))
                    {
                        throw new CommandError("no key " + word(1));
                    }
                    Runtime.PressKey(key);
                    break;
                case "pause":
                    Runtime.Pause(word(1) == "on");
                    break;
                case "wait":
                    Runtime.Run(Number(word(1)));
                    return;
                case "show":
                    foreach (var root in Runtime.Roots())
                    {
                        Canvases(root.transform);
                    }
                    return;
                case "world":
                    World();
                    return;
                default:
                    throw new CommandError("no command " + word(0) + "\n" + Usage);
            }
        }
        catch (CommandError e)
        {
            Console.WriteLine("! " + e.Message);
            return;
        }
        catch (Exception e)
        {
            var game = e is TargetInvocationException ? e.InnerException : e;
            Runtime.exceptions.Add(game);
            Console.WriteLine(game);
        }
        Runtime.Frame();
    }

    static void World()
    {
        var room = RangerNetwork.room;
        if (room != null)
        {
            Console.WriteLine("room " + room.ID + " master " + RangerNetwork.masterClientID + Properties(room.CustomProperties));
            room.playerList.ForEach(p => Console.WriteLine("player " + p.ID + " " + p.NickName + " " + p.Camp + Properties(p.CustomProperties)));
        }
        foreach (var go in Runtime.Roots().Where(g => g.GetComponent<RangerView>() != null || g.GetComponent<Bullet>() != null))
        {
            var view = go.GetComponent<RangerView>();
            var u = go.GetComponent<Tank>();
            Console.WriteLine(go.name + (view == null ? "" : " " + view.UserID + "/" + view.ID + " " + view.ViewCategory) + " " + go.transform.position + (u == null ? "" :
                string.Format(" turn {0:0} life {1} kills {2} deaths {3} score {4} {5} {6}{7}", go.transform.rotation.eulerAngles.y, u.Life, u.KillCount, u.DeadCount,
                u.TotalScore, u.Camp, u.bodyMat.GetComponent<Renderer>().material.color, go.activeSelf ? "" : " hidden")));
        }
    }

    static string Properties(System.Collections.Hashtable table)
    {
        return string.Concat(table.Keys.Cast<string>().OrderBy(k => k).Select(k => " " + k + "=" + table[k]));
    }

    static float Number(string s)
    {
        float f;
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            throw new CommandError("not a number: " + s);
        }
        return f;
    }

    // A button may call a method on a hidden object, so call takes any object; the controls it acts
    // on directly must be visible.
    static GameObject Existing(string path)
    {
        var go = path == null ? null : SceneTable.Find(path);
        if (go == null)
        {
            throw new CommandError("no object " + path);
        }
        return go;
    }

    static GameObject Visible(string path)
    {
        var go = Existing(path);
        if (!go.activeInHierarchy)
        {
            throw new CommandError(path + " is not visible");
        }
        return go;
    }

    static T Control<T>(string path) where T : Component
    {
        var c = Visible(path).GetComponent<T>();
        if (c == null)
        {
            throw new CommandError("no " + typeof(T).Name + " on " + path);
        }
        return c;
    }

    static void Call(GameObject go, string name, string arg)
    {
        foreach (var c in go.GetComponents<MonoBehaviour>())
        {
            var m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (arg == null ? 0 : 1))
                ?? c.GetType().GetMethods().FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1 && x.GetParameters()[0].IsOptional);
            if (m != null)
            {
                var p = m.GetParameters();
                object value = null;
                try
                {
                    value = p.Length == 0 ? null : arg == null ? p[0].DefaultValue : SceneTable.Value(arg, p[0].ParameterType, go);
                }
                catch (Exception)
                {
                    throw new CommandError("not a " + p[0].ParameterType.Name + ": " + arg);
                }
                m.Invoke(c, p.Length == 0 ? null : new[] { value });
                return;
            }
        }
        throw new CommandError("no method " + name + " on " + go.name);
    }

    static void Pointer(string kind, GameObject go, Vector2 position)
    {
        var data = new PointerEventData(EventSystem.current) { position = position };
        // Only the target object's own components are searched, and a drag reaches only
        // EventTrigger; Unity also bubbles pointer events up to parent handlers, sends drags to
        // any IDragHandler, and sends a begin-drag first.
        var handlers = go.GetComponents<MonoBehaviour>().Where(c => kind == "down" ? c is IPointerDownHandler : kind == "up" ? c is IPointerUpHandler : c is EventTrigger).ToArray();
        if (handlers.Length == 0)
        {
            throw new CommandError("no pointer " + kind + " handler on " + go.name);
        }
        foreach (var h in handlers)
        {
            if (kind == "down")
            {
                ((IPointerDownHandler)h).OnPointerDown(data);
            }
            else if (kind == "up")
            {
                ((IPointerUpHandler)h).OnPointerUp(data);
            }
            else
            {
                ((EventTrigger)h).OnDrag(data);
            }
        }
    }

    // A root with a Canvas, or a canvas inside a world object.
    static void Canvases(Transform t)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        if (t.GetComponent<Canvas>() == null)
        {
            foreach (Transform child in t)
            {
                Canvases(child);
            }
            return;
        }
        var path = t.name;
        for (var p = t.parent; p != null; p = p.parent)
        {
            path = p.name + "/" + path;
        }
        Print(t, path, 0, true);
    }

    static void Print(Transform t, string label, int depth, bool always)
    {
        var state = State(t.gameObject);
        bool shown = always || state.Length > 0;
        if (shown)
        {
            Console.WriteLine(new string(' ', 2 * depth) + label + (state.Length > 0 ? ": " + state : ""));
        }
        var children = t.Cast<Transform>().ToList();
        foreach (var child in children.Where(c => c.gameObject.activeSelf))
        {
            int same = children.Where(c => c.name == child.name).ToList().IndexOf(child);
            var name = child.name + (same > 0 ? "[" + same + "]" : "");
            Print(child, shown ? name : label + "/" + name, shown ? depth + 1 : depth, false);
        }
    }

    static string State(GameObject go)
    {
        var parts = new List<string>();
        var text = go.GetComponent<Text>();
        var image = go.GetComponent<Image>();
        var toggle = go.GetComponent<Toggle>();
        var button = go.GetComponent<Button>();
        var input = go.GetComponent<InputField>();
        var slider = go.GetComponent<Slider>();
        var rect = go.transform as RectTransform;
        if (text != null)
        {
            parts.Add("\"" + text.text.Replace("\r", "").Replace("\n", "\\n") + "\"");
        }
        if (image != null && image.sprite != null)
        {
            parts.Add("[" + image.sprite.name + "]");
        }
        if (image != null && image.fillAmount < 1)
        {
            parts.Add(string.Format(CultureInfo.InvariantCulture, "fill {0:0.##}", image.fillAmount));
        }
        if (image != null && (rect.sizeDelta.x != 0 || rect.sizeDelta.y != 0))
        {
            parts.Add(string.Format(CultureInfo.InvariantCulture, "size {0:0.##}x{1:0.##}", rect.sizeDelta.x, rect.sizeDelta.y));
        }
        if (toggle != null)
        {
            parts.Add(toggle.isOn ? "on" : "off");
        }
        if (button != null)
        {
            parts.Add(button.interactable && button.enabled ? "button" : "button (not interactable)");
        }
        if (input != null)
        {
            parts.Add("input \"" + input.text + "\"");
        }
        if (slider != null)
        {
            parts.Add(string.Format(CultureInfo.InvariantCulture, "slider {0:0.##}", slider.value));
        }
        return string.Join("  ", parts);
    }
}

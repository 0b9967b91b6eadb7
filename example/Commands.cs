// The typed input of the host, one command a line:
//   frames N                  runs N frames
//   wait SECONDS              runs the loop for that long
//   click PATH                an NGUI click on that object
//   call Component.Method [ARGS]   calls a method of the active component, as an inspector-wired
//                             event does; an argument may name an object by its path
//   input PATH TEXT           types into a UIInput (its value, then submit)
//   key KEYCODE               presses a key for a frame
//   drag PATH DX DY           presses the mouse on that object, moves it by DX DY screen pixels
//                             (up is positive) and lets go
//   hold PATH SECONDS         an NGUI press on that object, held for that long, then released
//   voice UID MS              a voice clip of MS milliseconds from the player UID reaches the
//                             voice chat room (Gotye) this device is in
//   show                      prints the active objects with what a player would see
//   quit                      ends
// A path is object names joined by "/" from a scene root ("#N" picks the N-th, from 0, of
// siblings with one name; the first has none); a path's end is enough when it is unique.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

static class Commands
{
    public const string Prompt = ">";

    /// <summary>
    /// Runs one line; false once the host should end.
    /// </summary>
    public static bool Run(string line)
    {
        var parts = line.Trim().Split(new[] { ' ' }, 2);
        var arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        try
        {
            switch (parts[0])
            {
                case "":
                    break;
                case "frames":
                    EngineHost.RunFrames(int.Parse(arg));
                    break;
                case "wait":
                    EngineHost.RunFor(double.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Click(Find(arg));
                    break;
                case "call":
                    Call(arg);
                    break;
                case "input":
                    var input = arg.Split(new[] { ' ' }, 2);
                    Type(Find(input[0]).GetComponent<UIInput>(), input.Length > 1 ? input[1] : string.Empty);
                    break;
                case "drag":
                    var drag = arg.Split(' ');
                    Drag(Find(drag[0]), float.Parse(drag[1], CultureInfo.InvariantCulture), float.Parse(drag[2], CultureInfo.InvariantCulture));
                    break;
                case "hold":
                    var hold = arg.Split(' ');
                    Hold(Find(hold[0]), double.Parse(hold[1], CultureInfo.InvariantCulture));
                    break;
                case "voice":
                    var voice = arg.Split(' ');
                    gotye.GotyeAPI.GetInstance().Receive(new gotye.GotyeMessage
                    {
                        Type = gotye.GotyeMessageType.Audio,
                        Sender = new gotye.GotyeUser(voice[0]),
                        Media = new gotye.GotyeMedia { Duration = int.Parse(voice[1]) },
                    });
                    EngineHost.RunFrames(1);
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                    EngineHost.RunFrames(1);
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
        return !EngineHost.QuitRequested;
    }

    /// <summary>
    /// Names joined by "/"; among siblings of one name, each after the first gets "#" and its
    /// place (1, 2 …).
    /// </summary>
    public static string PathOf(GameObject go)
    {
        string path = null;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var name = t.name;
            if (t.parent != null)
            {
                var index = t.parent.Children().Where(c => c.name == t.name).ToList().IndexOf(t);
                if (index > 0)
                    name += "#" + index;
            }
            path = path == null ? name : name + "/" + path;
        }
        return path;
    }

    /// <summary>
    /// The active object at that path, or the only active one whose path ends so.
    /// </summary>
    public static GameObject Find(string path)
    {
        var active = EngineHost.SceneObjects(false).Where(g => g.activeInHierarchy).ToList();
        var found = active.FirstOrDefault(g => PathOf(g) == path);
        if (found != null)
            return found;
        var ends = active.Where(g => PathOf(g).EndsWith("/" + path)).ToList();
        if (ends.Count == 1)
            return ends[0];
        throw new ArgumentException(ends.Count == 0 ? "no active object " + path : "several objects end with " + path);
    }

    static IEnumerable<Transform> Children(this Transform t)
    {
        return t.Cast<Transform>();
    }

    static void Click(GameObject go)
    {
        UICamera.lastHit = new RaycastHit { point = go.transform.position };
        UICamera.Notify(go, "OnClick", null);
    }

    static void Hold(GameObject go, double seconds)
    {
        UICamera.Notify(go, "OnPress", true);
        EngineHost.RunFor(seconds);
        UICamera.Notify(go, "OnPress", false);
        EngineHost.RunFrames(1);
    }

    /// <summary>
    /// The mouse goes down on the object's screen point, moves in five steps, then comes up. An
    /// object under a scroll view drags that scroll view, as NGUI's list widgets forward their drag.
    /// </summary>
    static void Drag(GameObject go, float dx, float dy)
    {
        var camera = UICamera.mainCamera;
        var unit = camera.orthographicSize * 2 / Screen.height;
        var point = go.transform.position;
        var offset = point - camera.transform.position;
        var start = new Vector3(offset.x / unit + Screen.width / 2f, offset.y / unit + Screen.height / 2f);
        Input.SetMouse(start, true);
        EngineHost.RunFrames(2);
        for (int i = 1; i <= 5; i++)
        {
            Input.SetMouse(start + new Vector3(dx, dy) * (i / 5f), true);
            EngineHost.RunFrames(1);
        }
        Input.SetMouse(start + new Vector3(dx, dy), false);
        var scrollView = go.GetComponentInParent<UIScrollView>();
        if (scrollView != null)
            scrollView.Drag(scrollView.transform.InverseTransformPoint(point + new Vector3(dx, dy) * unit) - scrollView.transform.InverseTransformPoint(point));
        EngineHost.RunFrames(2);
    }

    static void Type(UIInput input, string text)
    {
        input.value = text;
        input.Submit();
    }

    static void Call(string arg)
    {
        var parts = arg.Split(' ');
        var name = parts[0].Split('.');
        var component = EngineHost.SceneObjects(false).Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == name[0]);
        if (component == null)
            throw new ArgumentException("no active " + name[0]);
        var args = parts.Skip(1).ToArray();
        var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.Name == name[1] && m.GetParameters().Length == args.Length);
        var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        var result = method.Invoke(component, values);
        if (result is System.Collections.IEnumerator)
            component.StartCoroutine((System.Collections.IEnumerator)result);
        else if (method.ReturnType != typeof(void))
            Console.WriteLine(result);
    }

    static object Convert(string text, System.Type type)
    {
        if (type == typeof(GameObject))
            return Find(text);
        if (typeof(Component).IsAssignableFrom(type))
            return Find(text).GetComponent(type);
        if (type.IsEnum)
            return Enum.Parse(type, text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static string Hex(Color c)
    {
        return "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => Mathf.RoundToInt(v * 255).ToString("X2")));
    }

    /// <summary>
    /// The scene, the open windows, then each active object that shows something: label texts,
    /// sprite names, textures, toggle and input values, disabled buttons.
    /// </summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene " + Application.loadedLevelName);
        var objects = EngineHost.SceneObjects(false).Where(g => g.activeInHierarchy).ToList();
        foreach (var window in objects.Select(g => g.GetComponent<UIWindow>()).Where(w => w != null && !w.IsHidden))
            sb.AppendLine("window " + window.WindowName);
        foreach (var go in objects)
        {
            var what = new List<string>();
            var label = go.GetComponent<UILabel>();
            if (label != null && !string.IsNullOrEmpty(label.text))
                what.Add("\"" + label.text.Replace("\n", "\\n") + "\"" + (label.color != Color.white ? " " + Hex(label.color) : ""));
            var sprite = go.GetComponent<UISprite>();
            if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
                what.Add("sprite " + sprite.spriteName);
            var texture = go.GetComponent<UITexture>();
            if (texture != null && texture.mainTexture != null)
                what.Add("image " + texture.mainTexture.width + "x" + texture.mainTexture.height);
            var toggle = go.GetComponent<UIToggle>();
            if (toggle != null)
                what.Add(toggle.value ? "[on]" : "[off]");
            var input = go.GetComponent<UIInput>();
            if (input != null)
                what.Add("input \"" + input.value + "\"");
            var button = go.GetComponent<UIButton>();
            if (button != null && !button.isEnabled)
                what.Add("(disabled)");
            if (what.Count > 0)
                sb.AppendLine(PathOf(go) + ": " + string.Join(" ", what));
        }
        return sb.ToString();
    }
}

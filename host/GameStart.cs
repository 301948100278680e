// The start: boots the game on the engine stand-in and runs the commands typed on stdin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start's logic, public so tests drive the game exactly as a player at the console does.
/// </summary>
public static class GameStart
{
    public const string DEFAULT_PREFS = "playerprefs.json";

    /// <summary>
    /// Clears the engine, loads the prefs file, registers the scene builders and loads "SplashScreen".
    /// </summary>
    public static void Boot(string prefsPath = DEFAULT_PREFS)
    {
        EngineHost.Reset();
        EngineHost.PlayerPrefsPath = string.IsNullOrEmpty(prefsPath) ? DEFAULT_PREFS : prefsPath;
        GameScenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(GameScenes.SPLASH);
    }

    /// <summary>
    /// Runs one command line, then one frame. Returns show's lines, a short error, or "".
    /// </summary>
    public static string Execute(string commandLine)
    {
        var parts = (commandLine ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#"))
        {
            return string.Empty;
        }
        string result;
        try
        {
            result = Run(parts[0].ToLowerInvariant(), parts, commandLine.Trim());
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            return "error: " + commandLine.Trim() + " (" + (e is IndexOutOfRangeException ? "missing argument" : e.Message) + ")";
        }
        EngineHost.Frame();
        return result;
    }

    private static string Run(string command, string[] parts, string line)
    {
        switch (command)
        {
            case "wait":
                EngineHost.Advance(Num(parts[1]));
                return string.Empty;
            case "tap":
                Tap(new Vector2(Num(parts[1]), Num(parts[2])));
                return string.Empty;
            case "drag":
                Drag(parts);
                return string.Empty;
            case "click":
                return Click(line.Substring(parts[0].Length).Trim());
            case "key":
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true));
                return string.Empty;
            case "pause":
                EngineHost.Pause();
                return string.Empty;
            case "resume":
                EngineHost.Resume();
                return string.Empty;
            case "show":
                return Show();
            case "quit":
                return string.Empty;
        }
        throw new ArgumentException("unknown command");
    }

    private static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public static void Tap(Vector2 pos)
    {
        EngineHost.PointerDown(0, pos);
        EngineHost.PointerUp(0, pos);
    }

    private static void Drag(string[] parts)
    {
        if (parts.Length < 5 || parts.Length % 2 == 0)
        {
            throw new ArgumentException("drag needs pairs of X Y");
        }
        var points = new List<Vector2>();
        for (int i = 1; i < parts.Length; i += 2)
        {
            points.Add(new Vector2(Num(parts[i]), Num(parts[i + 1])));
        }
        EngineHost.PointerDown(0, points[0]);
        for (int i = 1; i < points.Count; i++)
        {
            EngineHost.Frame();
            EngineHost.PointerMove(0, points[i]);
        }
        EngineHost.PointerUp(0, points[points.Count - 1]);
    }

    /// <summary>
    /// Taps the centre of the first active Button whose object name or label text is pName.
    /// </summary>
    private static string Click(string pName)
    {
        foreach (var go in ActiveObjects())
        {
            var button = go.GetComponent<Button>();
            if (button == null)
            {
                continue;
            }
            var label = go.GetComponentInChildren<Text>();
            if (go.name == pName || (label != null && label.text == pName))
            {
                Tap(ScreenPos(go.transform));
                return string.Empty;
            }
        }
        return "error: no active button " + pName;
    }

    /// <summary>
    /// One line per active Graphic: name, screen position of its centre, a Text's text, a Button's on/off.
    /// </summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var go in ActiveObjects())
        {
            var graphic = go.GetComponent<Graphic>();
            if (graphic == null)
            {
                continue;
            }
            var pos = ScreenPos(go.transform);
            sb.Append(go.name).Append(" (").Append(Mathf.RoundToInt(pos.x)).Append(',').Append(Mathf.RoundToInt(pos.y)).Append(')');
            var text = graphic as Text;
            if (text != null)
            {
                sb.Append(" \"").Append(text.text).Append('"');
            }
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                sb.Append(button.interactable ? " on" : " off");
            }
            sb.Append('\n');
        }
        return sb.ToString().TrimEnd('\n');
    }

    public static Vector2 ScreenPos(Transform t)
    {
        var rt = t as RectTransform;
        Vector3 world = rt != null ? rt.TransformPoint(rt.rect.center) : t.position;
        return new Vector2(world.x + Screen.width * 0.5f, world.y + Screen.height * 0.5f);
    }

    /// <summary>
    /// Active, visible objects of the loaded scenes, depth first in drawing order (a CanvasGroup at alpha 0 hides its tree).
    /// </summary>
    public static IEnumerable<GameObject> ActiveObjects()
    {
        var stack = new Stack<Transform>();
        var roots = new List<GameObject>(EngineHost.RootObjects);
        for (int i = roots.Count - 1; i >= 0; i--)
        {
            stack.Push(roots[i].transform);
        }
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            var group = t == null ? null : t.GetComponent<CanvasGroup>();
            if (t == null || !t.gameObject.activeSelf || (group != null && group.alpha <= 0))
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
}

public static class Program
{
    public static void Main(string[] args)
    {
        GameStart.Boot(args.Length > 0 ? args[0] : GameStart.DEFAULT_PREFS);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().ToLowerInvariant() == "quit")
            {
                break;
            }
            var output = GameStart.Execute(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
    }
}

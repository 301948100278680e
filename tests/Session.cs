using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>
/// A player's session through the start: a saved profile, boot to the menu, typed commands and what `show` lists.
/// </summary>
internal static class Session
{
    internal static string Pack(int packId, params int[] done)
    {
        return "{\"packId\":" + packId + ",\"isUnlocked\":true,\"listCompletedShape\":[" + string.Join(",", done) + "]}";
    }

    /// <summary>
    /// A prefs file holding a saved profile; the tutorial is marked seen unless asked.
    /// </summary>
    internal static string Prefs(int coin, string packs, int chestProgress = 0, bool tutorialSeen = true)
    {
        string user = "{\"coin\":" + coin + ",\"chestLevel\":0,\"currentChestProgress\":" + chestProgress + ",\"listPacks\":[" + packs + "]}";
        return "{" + (tutorialSeen ? "\"TUTORIAL_KEY\":1," : "") + "\"USER_DATA_KEY\":" + JsonValue.Create(user).ToJsonString() + "}";
    }

    /// <summary>
    /// Starts the game on a prefs file (a new one when null) and waits, by default until the menu shows.
    /// </summary>
    internal static string Boot(string prefsJson = null, string path = null, string wait = "wait 2")
    {
        if (path == null)
        {
            path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
            if (prefsJson != null)
            {
                File.WriteAllText(path, prefsJson);
            }
        }
        SetPausedTime(new DateTime(1970, 1, 1));
        UnityEngine.Random.InitState(1);
        GameStart.Boot(path);
        Run(wait);
        return path;
    }

    internal static void SetPausedTime(DateTime time)
    {
        typeof(AnalyticsUtils).GetField("pausedTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, time);
    }

    internal static void Run(params string[] commands)
    {
        foreach (var c in commands)
        {
            Assert.DoesNotContain("error", GameStart.Execute(c));
        }
    }

    internal static void Play(string pack, int order)
    {
        Run("click " + pack, "wait 0.5", "click " + order, "wait 2");
    }

    internal static string[] Lines()
    {
        return GameStart.Show().Split('\n');
    }

    internal static string Line(string name)
    {
        return Lines().FirstOrDefault(l => l.StartsWith(name + " ("));
    }
}

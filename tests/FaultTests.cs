using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static Session;

/// <summary>
/// The faults that broke the hint, the trace, sign-in, the comeback count, a shape set up again and the chest coin flight, each played through the start.
/// </summary>
public class FaultTests
{
    /// <summary>
    /// Opens the shape at this order of the pack from the menu, with 101 and 102 done and the tutorial seen.
    /// </summary>
    private static void Open(string pack, int order)
    {
        Boot(Prefs(100, Pack(1, 101, 102) + "," + Pack(2)));
        Run("click " + pack, "wait 1", "click " + order, "wait 2");
    }

    /// <summary>
    /// Runs the commands on a thread of their own, so a hanging game fails the test instead of stopping the run.
    /// </summary>
    private static void RunWithin(int seconds, params string[] commands)
    {
        Exception error = null;
        var thread = new Thread(() =>
        {
            try
            {
                Run(commands);
            }
            catch (Exception e)
            {
                error = e;
            }
        });
        thread.IsBackground = true;
        thread.Start();
        Assert.True(thread.Join(seconds * 1000), "the game hung on: " + string.Join(", ", commands));
        if (error != null)
        {
            throw error;
        }
    }

    /// <summary>
    /// The hand starts on a dot and moves on, so one frame after the hint it is near that dot.
    /// </summary>
    private static void AssertHandNear(int x, int y)
    {
        var pos = Line("Hint hand").Split('(', ')')[1].Split(',');
        Assert.InRange(Math.Abs(int.Parse(pos[0]) - x) + Math.Abs(int.Parse(pos[1]) - y), 0, 30);
    }

    [Fact]
    public void HintOnAChainThatCannotBeFinishedUndoesItOnce()
    {
        Open("Basic", 2);
        // Dot 0 to dot 1 of the house: no full stroke starts at dot 0.
        Run("drag 340 760 740 760");
        RunWithin(10, "click Hint");
        AssertHandNear(740, 1060);
        Assert.Equal("Coin count (980,1820) \"50\"", Line("Coin count"));

        // A lone press on dot 0 leaves it as the chain; the hint undoes it too.
        Run("wait 1.5", "tap 340 760");
        RunWithin(10, "click Hint");
        AssertHandNear(740, 1060);
        Assert.Equal("Coin count (980,1820) \"0\"", Line("Coin count"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void AFullDoubleLineIsRefusedLikeAFullLine()
    {
        Open("Double", 1);
        // 1, 0, 1 fills the double line; the fourth point would pass it a third time.
        Run("drag 540 1160 340 760 540 1160 340 760");
        // A new press goes on from the chain's last dot: 1, so 1 to 2 finishes the shape.
        Run("drag 340 760 740 760", "wait 5");
        Assert.NotNull(Line("Play") ?? Line("Coin video"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void AValidChainOnADoubleOrArrowShapeIsHintedFromItsLastDot()
    {
        Open("Double", 1);
        Run("drag 540 1160 340 760");
        RunWithin(10, "click Hint");
        AssertHandNear(340, 760);

        Open("Basic", 3);
        Run("drag 340 760 740 760");
        RunWithin(10, "click Hint");
        AssertHandNear(740, 760);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void SignInAtStartGoesThroughTheLocalUser()
    {
        typeof(SocialManager).GetField("authenticated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Boot();
        Assert.Contains(EngineHost.Printed, l => l.StartsWith("Social: signed in"));
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void AnOpenOnALaterDayCountsAComebackAndTheFirstDayStaysNew()
    {
        int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
        string path = Boot("{\"FIRST_DAY_PLAY_KEY\": 20261201, \"LAST_TIME_PLAY_KEY\": 20261201}");
        Assert.Contains("Firebase Analytics: event OpenGame_ComebackUser", EngineHost.Printed);
        Assert.Contains(EngineHost.Printed, l => l.EndsWith("MenuUser_Comeback)"));
        Assert.Equal(today, System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(path))["LAST_TIME_PLAY_KEY"].GetValue<int>());

        Boot("{\"FIRST_DAY_PLAY_KEY\": " + today + ", \"LAST_TIME_PLAY_KEY\": " + today + "}");
        Assert.Contains("Firebase Analytics: event OpenGame_Onday", EngineHost.Printed);
        Assert.Contains(EngineHost.Printed, l => l.EndsWith("MenuUser_New)"));
    }

    [Fact]
    public void AShapeSetUpAgainFromTheEditorDropsTheOldDoubleLineAndCanBeFinished()
    {
        Open("Double", 1);
        var processor = UnityEngine.Object.FindObjectOfType<DrawProcessor>();
        string shape101 = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(GameScenes.DataDir, "pack_1.json")))["shapeDatas"][0].ToJsonString();
        typeof(DrawProcessor).GetField("debugShapeJsonData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(processor, shape101);
        Array.Find(typeof(DrawProcessor).GetMethods(), m => m.GetCustomAttribute<ContextMenu>()?.menuItem == "Setup Debug By Json Data").Invoke(processor, null);
        Assert.Null(Line("repeat edge_[0-1]"));

        Run("drag 340 810 740 810 540 1160 340 810", "wait 1");
        Assert.Contains("Completed Filling", EngineHost.Printed);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void ChestCoinsFlyThroughTheMiddleToTheCounter()
    {
        Boot(Prefs(100, Pack(1, 101), 5));
        Play("Basic", 2);
        Run("drag 740 1060 540 1260 340 1060 740 1060 740 760 340 760 340 1060", "wait 7", "click ClaimText", "wait 0.5");
        // The chest opens at y 1000 and the counter sits at y 1820.
        Assert.Contains(Lines(), l => l.StartsWith("Chest coin(Clone) (") && int.Parse(l.Split(',', ')')[2]) is > 1100 and < 1720);
    }
}

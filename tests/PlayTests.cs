/*
 * Plays the game end to end as a player would and checks three things: the element lines shown on
 * screen, the lines the host printed, and the user data saved to disk. Session's commands (Boot,
 * Play, Run, Line, Lines) drive everything. The helpers in this class only read their output: Text
 * pulls quoted text from a line, Rows folds menu cell lines into readable rows, Dot reads a dot's
 * screen centre and Trace turns dot indices into one drag command. Every test boots first, usually
 * with chosen coins and finished shapes from Prefs and Pack, and ends by checking that the host
 * counted no exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Lunar.Ads;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static Session;

/// <summary>
/// The game's features, one test each, played through the start as a player does.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Store page prefix; the tests append Application.identifier or another package name to it and
    /// compare the result with the OpenURL and Facebook share prints.
    /// </summary>
    private const string STORE = "http://play.google.com/store/apps/details?id=";

    /// <summary>
    /// The quoted text of the first shown element of that name, null when none shows.
    /// </summary>
    private static string Text(string name)
    {
        // For "Coin count (980,1820) \"50\"" this returns 50: everything after the first quote,
        // with trailing quotes trimmed. A line with no quote at all gives IndexOf -1, so the whole
        // line comes back.
        var line = Line(name);
        return line == null ? null : line.Substring(line.IndexOf('"') + 1).TrimEnd('"');
    }

    /// <summary>
    /// The menu's rows as the player reads them: "on Basic 0/3", "off Double 0/2 locked".
    /// </summary>
    private static List<string> Rows()
    {
        // Each "Cell button" line starts a new row named on or off from its suffix. Title and info
        // lines that follow add their text, and a lock line adds "locked". For example, button on,
        // title Basic, info 0/3 gives "on Basic 0/3". A title or info line before any button line
        // would index rows at -1 and throw.
        var rows = new List<string>();
        foreach (var l in Lines())
        {
            if (l.StartsWith("Cell button ("))
            {
                rows.Add(l.EndsWith(" on") ? "on" : "off");
            }
            else if ((l.StartsWith("Cell title (") || l.StartsWith("Cell info (")) && !l.EndsWith("\"\""))
            {
                rows[rows.Count - 1] += " " + l.Substring(l.IndexOf('"') + 1).TrimEnd('"');
            }
            else if (l.StartsWith("Cell lock ("))
            {
                rows[rows.Count - 1] += " locked";
            }
        }
        return rows;
    }

    private static Vector2 Dot(int i)
    {
        // Reads the "x,y" between the first pair of parentheses of the dot's line; a dot that is
        // not shown makes Line return null and this throws.
        var line = Line("dot_[" + i + "]");
        var xy = line.Substring(line.IndexOf('(') + 1, line.IndexOf(')') - line.IndexOf('(') - 1).Split(',');
        return new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
    }

    /// <summary>
    /// One stroke through these dots (a single dot is a press and release on it).
    /// </summary>
    private static void Trace(params int[] dots)
    {
        // A single dot is doubled, so Trace(2) sends "drag x y x y", a press and release on the
        // same spot.
        var points = dots.Length == 1 ? new[] { dots[0], dots[0] } : dots;
        Run("drag " + string.Join(" ", points.Select(d => Dot(d).x + " " + Dot(d).y)));
    }

    /// <summary>
    /// The connect sounds printed since the mark, by their index.
    /// </summary>
    private static string Connects(int mark = 0)
    {
        // 26 is the length of "AudioSource: play connect_", so each entry is the number after it.
        // mark skips prints made before a chosen point.
        return string.Join(",", EngineHost.Printed.Skip(mark).Where(l => l.StartsWith("AudioSource: play connect_")).Select(l => l.Substring(26)));
    }

    private static int Count(string text)
    {
        // Matches anywhere in a line, so "event Rate_" also counts events that carry a suffix
        // after the underscore.
        return EngineHost.Printed.Count(l => l.Contains(text));
    }

    private static string SavedUser(string path)
    {
        // USER_DATA_KEY holds the user data as a JSON string inside the save file. The tests match
        // substrings of that string, so they depend on its field order.
        return JsonNode.Parse(File.ReadAllText(path))["USER_DATA_KEY"].GetValue<string>();
    }

    /// <summary>
    /// Leaves the game-over panel once its buttons show, by whichever the random pick offered.
    /// </summary>
    private static void CloseGameOver()
    {
        Run("wait 4");
        // The panel offers either Play or No thanks, so the test reads which one is shown before
        // clicking.
        Run(Line("Play") != null ? "click Play" : "click No thanks", "wait 2");
    }

    [Fact]
    public void SplashWaitsThenFadesIntoTheMenuAndTheManagersStayOne()
    {
        // The wait is empty here, so the timed checks below start right at boot instead of after
        // the default wait.
        Boot(wait: "");
        var loader = GameLoadManager.Instance;
        // At 0.7 s the title shows with no fog; by 0.9 s the fade fog is up; by 1.9 s both the
        // splash and the fog are gone and the menu rows show.
        Run("wait 0.7");
        Assert.Equal("One Line", Text("Splash title"));
        Assert.Null(Line("Fade fog"));
        Run("wait 0.2");
        Assert.NotNull(Line("Fade fog"));
        Run("wait 1");
        Assert.Null(Line("Splash title"));
        Assert.Null(Line("Fade fog"));
        Assert.Equal(new[] { "on Basic 0/3", "off Double 0/2 locked" }, Rows());
        // The loader from before the menu loaded is still the instance, and each manager below
        // appears exactly once among the root objects, so loading the menu adds no second copy.
        Assert.Same(loader, GameLoadManager.Instance);
        foreach (var manager in new[] { "GameLoadManager", "DataManager", "AudioManager", "SocialManager", "AdsController", "BackPressEvent" })
        {
            Assert.Single(EngineHost.RootObjects, g => g.name == manager);
        }
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void MenuListsPacksAndShapesAndAFinishedPackUnlocksTheNext()
    {
        Boot();
        Assert.Equal(new[] { "on Basic 0/3", "off Double 0/2 locked" }, Rows());
        // Double is locked, so its click changes nothing and the following Basic click opens the
        // shape list: shape 1 playable, 2 and 3 locked.
        Run("click Double", "click Basic", "wait 0.5");
        Assert.Equal(new[] { "on 1 Play", "off 2 locked", "off 3 locked" }, Rows());
        Run("click Back", "wait 0.5");
        Assert.Equal(new[] { "on Basic 0/3", "off Double 0/2 locked" }, Rows());

        // All three Basic shapes done: the menu shows 3/3, Double turns on, and the unlock is
        // written to the save, not only shown.
        var path = Boot(Prefs(100, Pack(1, 101, 102, 103)));
        Assert.Equal(new[] { "on Basic 3/3", "on Double 0/2" }, Rows());
        Assert.Contains("\"packId\":2,\"isUnlocked\":true", SavedUser(path));
        Run("click Basic", "wait 0.5");
        Assert.Equal(new[] { "on 1 Done", "on 2 Done", "on 3 Done" }, Rows());
        Run("click 2", "wait 2");
        Assert.Equal("Basic 2/3", Text("Level"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void AShapeLoadsWithItsHeaderColoursRotationAndCreateAnimation()
    {
        Boot(Prefs(120, Pack(1, 101, 102, 103) + "," + Pack(2, 201)));
        // Waits only 0.4 s so the dot is caught mid create animation (scale above 1.5); 1.6 s more
        // brings it back to 1.
        Run("click Double", "wait 0.5", "click 2", "wait 0.4");
        var dot = GameStart.ActiveObjects().First(g => g.name == "dot_[0]");
        Assert.True(dot.transform.localScale.x > 1.5f);
        Run("wait 1.6");
        Assert.Equal(1f, dot.transform.localScale.x, 3);
        Assert.Equal("Double 2/2", Text("Level"));
        Assert.Equal("120", Text("Coin count"));
        // rotateZ 90 turns the shape a quarter clockwise: (x, y) shows at (y, -x) from the centre.
        Assert.Equal(new Vector2(440, 1160), Dot(0));
        Assert.Equal(new Vector2(440, 760), Dot(1));
        Assert.Equal(new Vector2(790, 960), Dot(2));
        // Edges are named by dot indices; the "repeat" edge between 0 and 1 is a double line that
        // needs passing twice.
        Assert.NotNull(Line("edge_[1-2]"));
        Assert.NotNull(Line("edge_[2-0]"));
        Assert.NotNull(Line("repeat edge_[0-1]"));
        // Assert.Equal on Color is exact float equality, so the expected colour is parsed from the
        // same hex string rather than typed as numbers.
        ColorUtility.TryParseHtmlString("#F2A65A", out Color dotColor);
        Assert.Equal(dotColor, dot.GetComponent<Image>().color);
        // The header takes the colour of pack 2, the pack being played.
        Assert.Equal(PackResourceLoader.GetPackColor(2), GameStart.ActiveObjects().First(g => g.name == "Header").GetComponent<Image>().color);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void TracingFollowsTheLineRulesAndFinishesTheShape()
    {
        Boot(Prefs(100, Pack(1, 101, 102)));
        Play("Basic", 3);
        // Square 103: no line 0-2, the arrow goes 1 to 2 only.
        var dots = Enumerable.Range(0, 4).Select(Dot).ToArray();
        Trace(2, 1, 0);
        Trace(0, 2, 1);
        Trace(3, 2);
        // Two pointers at once. Pointer 0 presses dot 2 and a Frame runs before pointer 1 presses
        // dot 3. Pointer 0 then moves through dot 1 to a point on no dot, where the rubber band
        // shows.
        EngineHost.PointerDown(0, dots[2]);
        EngineHost.Frame();
        EngineHost.PointerDown(1, dots[3]);
        EngineHost.PointerMove(1, dots[3]);
        EngineHost.PointerMove(0, dots[1]);
        EngineHost.PointerMove(0, new Vector2(640, 960));
        EngineHost.Frame();
        Assert.StartsWith("Rubber band (690,1060)", Line("Rubber band"));
        // Both pointers lift on dot 3; the band is gone after release, and the shape is still
        // unfinished until Trace(3, 0).
        EngineHost.PointerMove(0, dots[3]);
        EngineHost.PointerUp(1, dots[3]);
        EngineHost.PointerUp(0, dots[3]);
        Run("wait 0.1");
        Assert.Null(Line("Rubber band"));
        // Connects reads every connect sound since boot, so this one string checks the three
        // refused traces and the two-pointer stroke together.
        Assert.Equal("0,0,1,2,3", Connects());
        Assert.Equal(0, Count("Completed Filling"));
        Trace(3, 0);
        Assert.Equal(1, Count("Completed Filling"));
        Assert.Equal(1, Count("AudioSource: play completed"));
        Run("wait 3");
        Assert.NotNull(Text("Praise"));
        // Once the shape is finished the Hint button is no longer shown.
        Assert.Null(Line("Hint"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void UndoTakesBackOneLineOrTheLastTwoDotsAndRestartClearsAll()
    {
        Boot(Prefs(100, Pack(1)));
        Play("Basic", 1);
        Trace(0, 1, 2);
        Run("click Undo");
        Trace(2);
        Run("click Undo", "click Undo");
        Trace(2, 0);
        Run("click Restart");
        Trace(0, 1, 2, 0);
        // One string covers the connect sounds of all four traces in order; only the last trace
        // completes the shape.
        Assert.Equal("0,1,2,2,0,1,0,1,2", Connects());
        Assert.Equal(1, Count("Completed Filling"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void HintChargesShowsTheHandAndASecondPressDrawsTheMoves()
    {
        // 150 coins buy three hints at 50 each: 150, 100, 50, then 0, when Hint turns off.
        var path = Boot(Prefs(150, Pack(1)));
        Play("Basic", 1);
        Run("click Hint", "wait 0.5");
        Assert.Equal("100", Text("Coin count"));
        Assert.NotNull(Line("Hint hand"));
        Assert.Contains("CanGo, path = 0 → 1 → 2 → 0", EngineHost.Printed);

        // Drawing hides the hand. The next hint plans from the chain's state, so its printed path
        // starts at dot 1 instead of 0.
        Trace(1, 2);
        Assert.Null(Line("Hint hand"));
        Run("wait 1.5", "click Hint", "wait 0.3");
        Assert.Equal("50", Text("Coin count"));
        Assert.NotNull(Line("Hint hand"));
        Assert.Contains("CanGo, path = 1 → 2 → 0 → 1", EngineHost.Printed);
        // A press while the hand shows charges again and draws the planned moves itself; the save
        // already holds coin 0.
        Run("click Hint", "wait 0.1");
        Assert.Equal("0", Text("Coin count"));
        Assert.EndsWith(" off", Line("Hint"));
        Assert.Contains("\"coin\":0,", SavedUser(path));
        Run("wait 0.5");
        // Connects counts sounds since boot, covering both the player's stroke and the moves the
        // second press drew.
        Assert.Equal("0,1,2", Connects());
        Trace(0, 1);
        Assert.Equal(1, Count("Completed Filling"));
        // The next shape opens with Hint still off, because the coins are still 0.
        CloseGameOver();
        Assert.Equal("Basic 2/3", Text("Level"));
        Assert.EndsWith(" off", Line("Hint"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void TheFirstGameShowsALoopingHintOnce()
    {
        // A fresh boot with no prefs counts as a first game, so shape 1 runs the tutorial.
        var path = Boot();
        Play("Basic", 1);
        Assert.Equal(1, Count("Do tutorial"));
        Assert.NotNull(Line("Hint hand"));
        // The tutorial hand hides after 2 s and is back 1.5 s later, so it loops; the coins stay
        // 100, so this hint costs nothing.
        Run("wait 2");
        Assert.Null(Line("Hint hand"));
        Run("wait 1.5");
        Assert.NotNull(Line("Hint hand"));
        Assert.Equal("100", Text("Coin count"));
        // Reopening shape 1 in the same run prints "Not first time" and shows no hand; a new boot
        // from the same save skips the tutorial too, so the flag is saved.
        Run("click Back", "wait 1");
        Run("click 1", "wait 3");
        Assert.Equal(1, Count("Not first time"));
        Assert.Null(Line("Hint hand"));
        Boot(path: path);
        Play("Basic", 1);
        Assert.Equal(0, Count("Do tutorial"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void FinishingGivesExperienceFillsTheChestPaysItAndCompletesThePack()
    {
        var path = Boot(Prefs(100, Pack(1)));
        Play("Basic", 1);
        Trace(0, 1, 2, 0);
        Run("wait 3");
        Assert.NotNull(Text("Praise"));
        // From progress 0, one finish saves 5 with no coins paid. The second finish empties the
        // chest into level 1 and pays 50, so at chest level 0 two finishes fill it.
        Assert.Contains("\"coin\":100,\"chestLevel\":0,\"currentChestProgress\":5,", SavedUser(path));
        CloseGameOver();
        Assert.Equal("Basic 2/3", Text("Level"));

        Trace(2, 4, 3, 2, 1, 0, 3);
        Run("wait 7");
        Assert.Equal("+50", Text("Chest coin text"));
        Assert.Contains("\"coin\":150,\"chestLevel\":1,\"currentChestProgress\":0,", SavedUser(path));
        Assert.NotNull(Line("ClaimText"));
        // x2 takes the coins from 150 to 200, doubling the chest's 50.
        Run("click x2", "wait 4");
        Assert.Equal("Basic 3/3", Text("Level"));
        Assert.Equal("200", Text("Coin count"));
        Assert.Contains("\"coin\":200,\"chestLevel\":1,", SavedUser(path));

        Trace(0, 1, 2, 3, 0);
        Run("wait 4");
        Assert.Equal("Pack completed!", Text("Completed text"));
        Run("click Play", "wait 2");
        Assert.Equal(new[] { "on Basic 3/3", "on Double 0/2" }, Rows());
        // Finishing shape 3 puts 5 back into the emptied chest, and the save records pack 1 with
        // all three shapes and pack 2 unlocked.
        Assert.Contains("\"currentChestProgress\":5,", SavedUser(path));
        Assert.Contains("\"packId\":1,\"isUnlocked\":true,\"listCompletedShape\":[101,102,103]}", SavedUser(path));
        Assert.Contains("\"packId\":2,\"isUnlocked\":true", SavedUser(path));

        // A full chest on the pack's last shape: its buttons leave with it for the pack screen.
        Boot(Prefs(100, Pack(1, 101, 102), 5));
        Play("Basic", 3);
        Trace(0, 1, 2, 3, 0);
        Run("wait 7", "click ClaimText", "wait 5");
        Assert.Equal("Pack completed!", Text("Completed text"));
        Assert.Null(Line("ClaimText"));
        Assert.Null(Line("x2"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void TheFooterVideoPaysItsCoinsWithTheCoinFlyAndASkippedOneNothing()
    {
        var path = Boot(Prefs(100, Pack(1)));
        Play("Basic", 1);
        // The video's 50 coins fly as a Coin(Clone) and land within 3 s; the counter and the save
        // then read 150 and Video stays on.
        Run("click Video", "wait 0.5");
        Assert.Contains("Unity Ads: show rewardedVideo -> Finished", EngineHost.Printed);
        Assert.NotNull(Line("Coin(Clone)"));
        Run("wait 3");
        Assert.Equal("150", Text("Coin count"));
        Assert.Null(Line("Coin(Clone)"));
        Assert.Contains("\"coin\":150,", SavedUser(path));
        Assert.EndsWith(" on", Line("Video"));

        // A skipped video pays nothing and turns the Video button off.
        Advertisement.nextResult = ShowResult.Skipped;
        Run("click Video", "wait 3");
        Assert.Equal("150", Text("Coin count"));
        Assert.EndsWith(" off", Line("Video"));

        // With no coins the hint is off until a video pays for one.
        Boot(Prefs(0, Pack(1)));
        Play("Basic", 1);
        Assert.EndsWith(" off", Line("Hint"));
        Run("click Video", "wait 3");
        Assert.EndsWith(" on", Line("Hint"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void BackToMenuOpensOnThatPack()
    {
        Boot(Prefs(100, Pack(1, 101, 102, 103) + "," + Pack(2)));
        Play("Double", 1);
        Assert.Equal("Double 1/2", Text("Level"));
        Run("click Back", "wait 1");
        // Back from a Double shape opens Double's shape list, not the pack list; a second Back
        // reaches the packs.
        Assert.Equal(new[] { "on 1 Play", "off 2 locked" }, Rows());
        Run("click Back", "wait 0.5");
        Assert.Equal(new[] { "on Basic 3/3", "on Double 0/2" }, Rows());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void PausePopupClosesByButtonFogOrBackKeyAndSwapsTheSoundButton()
    {
        Boot(Prefs(100, Pack(1)));
        Play("Basic", 1);
        // The popup closes by its Resume button, by a tap on the fog at (540, 250) outside it, or
        // by the back key; each way leaves neither title nor fog.
        foreach (var close in new[] { "click Resume", "tap 540 250", "key Escape" })
        {
            Run("click Settings", "wait 0.5");
            Assert.Equal("Paused", Text("Pause title"));
            Run(close, "wait 0.5");
            Assert.Null(Line("Pause title"));
            Assert.Null(Line("Pause fog"));
        }
        // With no popup open, the back key leaves the game screen in place: the level header still
        // shows.
        Run("key Escape", "wait 0.5");
        Assert.Equal("Basic 1/3", Text("Level"));
        // The sound button swaps between "Sound on" and "Sound off"; only one of the two shows at
        // a time.
        Run("click Settings", "wait 0.5", "click Sound on");
        Assert.NotNull(Line("Sound off"));
        Assert.Null(Line("Sound on"));
        Run("click Sound off");
        Assert.NotNull(Line("Sound on"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void SavedProgressSurvivesARestart()
    {
        var path = Boot(Prefs(100, Pack(1)));
        Play("Basic", 1);
        // The video raises the coins to 150 before the finish, and the fresh boot below shows both
        // the coins and the finished shape 1.
        Run("click Video", "wait 3");
        Trace(0, 1, 2, 0);
        CloseGameOver();
        Assert.Equal("Basic 2/3", Text("Level"));

        Boot(path: path);
        Assert.Equal(new[] { "on Basic 1/3", "off Double 0/2 locked" }, Rows());
        Run("click Basic", "wait 0.5");
        Assert.Equal(new[] { "on 1 Done", "on 2 Play", "off 3 locked" }, Rows());
        Run("click 2", "wait 2");
        Assert.Equal("Basic 2/3", Text("Level"));
        Assert.Equal("150", Text("Coin count"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void TheBannerShowsAtStartRewardedVideosStopAtTheirCapAndAFinishShowsAnAd()
    {
        Boot(Prefs(100, Pack(1)));
        // The Facebook banner comes first, and refreshes after Banner_FbRefreshPeriod.
        Assert.Equal(1, Count("AdView fb_banner shown at BOTTOM"));
        Assert.Equal(0, Count("Unity Ads: banner"));
        Assert.Equal(1, Count("event ShowBannerOk_"));
        // Waiting 45 s gives the Facebook banner a second showing.
        Run("wait 45");
        Assert.Equal(2, Count("AdView fb_banner shown at BOTTOM"));
        Play("Basic", 1);
        // Three videos at 50 each raise 100 to 250; after the third the button turns off, and
        // there are exactly three rewarded shows.
        for (int i = 0; i < 3; i++)
        {
            Assert.EndsWith(" on", Line("Video"));
            Run("click Video", "wait 3");
        }
        Assert.Equal("250", Text("Coin count"));
        Assert.EndsWith(" off", Line("Video"));
        Assert.Equal(3, Count("Unity Ads: show rewardedVideo"));

        Trace(0, 1, 2, 0);
        Run("wait 4");
        // Without a video to offer, the pick is an interstitial or the native panel.
        if (Count("Unity Ads: show video -> Finished") == 1)
        {
            Assert.Equal(1, Count("event ShowInterOk_"));
            Assert.Null(Line("Ad body"));
        }
        else
        {
            Assert.False(string.IsNullOrEmpty(Text("Ad body")));
        }
        Assert.NotNull(Line("Play"));
        Assert.Null(Line("Coin video"));

        // A finish listener hears the other interstitials close.
        var closed = new List<string>();
        // Each interstitial gets a finish listener, a second to load and a second after showing;
        // both report a finished close (True).
        foreach (BaseVideoAds inter in new BaseVideoAds[] { UnityEngine.Object.FindObjectOfType<FacebookInterstitialAds>(), UnityEngine.Object.FindObjectOfType<AdmobInterstitialAds>() })
        {
            inter.AddFinishVideoListener(done => closed.Add(inter.GetType().Name + " " + done));
            inter.LoadAds();
            Run("wait 1");
            inter.ShowAds();
            Run("wait 1");
        }
        Assert.Equal(new[] { "FacebookInterstitialAds True", "AdmobInterstitialAds True" }, closed);

        // With the Facebook banner clicked to its cap, the Unity banner shows through the banner API.
        Boot(Prefs(100, Pack(1)), wait: "wait 0.5");
        typeof(AdsDataLoader).GetField("mBannerFacebookClickCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AdsDataLoader.Instance, 3);
        Run("wait 1");
        Assert.Equal(1, Count("Unity Ads: banner banner shown"));
        Assert.Equal(0, Count("Unity Ads: show banner"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void RateLikeShareAndAnAppsStorePageOpenTheirLinks()
    {
        Boot(Prefs(100, Pack(1)));
        Play("Basic", 1);
        Run("click Settings", "wait 0.5", "click Rate", "click Like us", "click Share");
        // OpenApp takes a package name and opens that app's store page.
        SocialManager.Instance.OpenApp("com.example.other");
        Assert.Contains("OpenURL: " + STORE + Application.identifier, EngineHost.Printed);
        Assert.Contains("OpenURL: http://www.facebook.com/EXAMPLE_PAGE_ID/", EngineHost.Printed);
        Assert.Contains("Facebook: share " + STORE + Application.identifier, EngineHost.Printed);
        Assert.Contains("OpenURL: " + STORE + "com.example.other", EngineHost.Printed);
        // Rate and Share each log one event, even though Like us is clicked in the same run.
        Assert.Equal(1, Count("event Rate_"));
        Assert.Equal(1, Count("event Share_"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void ScreensEventsAndLevelsAreLoggedAndAnOpenAfterHalfAnHourCounts()
    {
        Boot(Prefs(100, Pack(1)));
        Assert.Equal(1, Count("event OpenGame_NewUser"));
        Assert.Contains("Firebase Analytics: screen MenuUser_New (MenuUser_New)", EngineHost.Printed);
        Play("Basic", 1);
        Assert.Contains("Firebase Analytics: screen MainGameUser_New (MainGameUser_New)", EngineHost.Printed);
        Assert.Contains("Firebase Analytics: event Play_User_New", EngineHost.Printed);
        Assert.Contains("Firebase Analytics: event Play_01", EngineHost.Printed);
        Run("click Hint");
        Assert.Contains("Firebase Analytics: event UseHint_User_New", EngineHost.Printed);

        // A pause and resume right away counts no new login. The pause time is then moved an hour
        // back, so the next resume counts as a new open: OpenGame_Onday and a second login.
        Run("pause", "resume");
        Assert.Equal(1, Count("event login"));
        Run("pause");
        SetPausedTime(DateTime.Now.AddHours(-1));
        Run("resume");
        Assert.Equal(1, Count("event OpenGame_Onday"));
        Assert.Equal(2, Count("event login"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void SoundOffIsSavedAndSilencesTheGameUntilTurnedOn()
    {
        var path = Boot(Prefs(100, Pack(1)));
        Play("Basic", 1);
        // Sound off before the strokes means the whole finish, praise included, plays nothing.
        Run("click Settings", "wait 0.5", "click Sound on", "click Resume", "wait 0.5");
        Trace(0, 1, 2, 0);
        Run("wait 4");
        Assert.NotNull(Text("Praise"));
        Assert.Equal(0, Count("AudioSource: play"));

        // The new boot reads sound off from the save, so Settings shows "Sound off". The muted
        // Trace(0, 1) plays no connect_0, and after unmuting only the tap on dot 2 sounds.
        Boot(path: path);
        Play("Basic", 1);
        Trace(0, 1);
        Run("click Settings", "wait 0.5");
        Assert.Null(Line("Sound on"));
        Run("click Sound off", "click Resume", "wait 0.5");
        Trace(2);
        Assert.Equal(0, Count("AudioSource: play connect_0"));
        Assert.Equal(1, Count("AudioSource: play connect_2"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }
}

/*
 * Exercises the game's scene-free rules against a simulated engine host, with one xUnit fact per
 * area. Every instance points PlayerPrefs at its own temporary file and resets the host, so facts
 * share no saved state. Private inspector fields are set and read through reflection helpers that
 * walk base types, and context-menu commands are invoked by their label. Pack and master data come
 * from JSON files copied beside the test binary. Most facts end by checking that the host recorded
 * no exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lunar.CrossPr;
using Lunar.UI;
using TorraRia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValdaTro.UI;
using Xunit;

/// <summary>
/// The game's rules that need no scene: hint search, data look-ups, saves, analytics, the
/// editor converter and the UI components.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// A unique file name per instance keeps saves from one fact out of another, since xUnit builds
    /// a new instance for each fact.
    /// </summary>
    private readonly string mPrefs = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N") + ".json");

    public RulesTests()
    {
        // Reset comes first so the prefs path set next lands on a clean host rather than being
        // cleared by it.
        EngineHost.Reset();
        EngineHost.PlayerPrefsPath = mPrefs;
    }

    /// <summary>
    /// Type.GetField does not return private fields declared on a base class, so the loop climbs
    /// BaseType until one matches. An unknown name throws instead of returning null, so a misspelt
    /// field fails the test at once.
    /// </summary>
    private static FieldInfo Field(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return f;
        }
        throw new ArgumentException(name);
    }

    private static void Set(object o, string name, object v) => Field(o.GetType(), name).SetValue(o, v);

    private static T Get<T>(object o, string name) => (T)Field(o.GetType(), name).GetValue(o);

    /// <summary>
    /// Picks the first method whose ContextMenu label matches exactly; First throws when no method
    /// carries that label.
    /// </summary>
    private static void Menu(object o, string label) =>
        o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.GetCustomAttributes<ContextMenu>().Any(c => c.menuItem == label)).Invoke(o, null);

    /// <summary>
    /// Data files are read from the Data folder beside the test assembly, so they must be copied to
    /// the output directory.
    /// </summary>
    private static string DataFile(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name));

    private static ShapeData Shape(int packId, int shapeId) =>
        JsonUtility.FromJson<PackData>(DataFile("pack_" + packId + ".json")).GetShapeData(shapeId);

    private static RectTransform Rect(string name, Transform parent, float w = 100, float h = 100)
    {
        var rt = new GameObject(name).AddComponent<RectTransform>();
        rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    /// <summary>
    /// Builds a DataManager that holds the parsed master data, with a PackDataLoader whose assets
    /// hold only packs 1 and 2. Look-ups go through the manager's static members afterwards, so the
    /// returned instance is often ignored.
    /// </summary>
    private static DataManager Data()
    {
        var dm = new GameObject("DataManager").AddComponent<DataManager>();
        var loader = dm.gameObject.AddComponent<PackDataLoader>();
        dm.masterData = JsonUtility.FromJson<MasterData>(DataFile("master_data.json"));
        Set(dm, "packLoader", loader);
        var assets = new List<PackDataLoader.PackAssetPair>();
        foreach (int id in new[] { 1, 2 })
        {
            assets.Add(new PackDataLoader.PackAssetPair { packId = id, textAsset = new TextAsset(DataFile("pack_" + id + ".json")) });
        }
        Set(loader, "packAssets", assets);
        return dm;
    }

    /// <summary>
    /// Checks that a hint chain draws every line exactly once: each repeat edge is listed twice,
    /// arrow edges may only be walked from x to y, and plain edges either way. Each step removes
    /// the first matching line, so a chain that reuses a line or leaves one undrawn fails.
    /// </summary>
    private static void AssertFullStroke(ShapeData s, List<int> chain)
    {
        var left = s.edges.Concat(s.repeatEdges).Concat(s.repeatEdges).Select(e => (e.x, e.y, oneWay: false))
            .Concat(s.arrowEdges.Select(e => (e.x, e.y, oneWay: true))).ToList();
        for (int i = 0; i + 1 < chain.Count; i++)
        {
            int a = chain[i], b = chain[i + 1];
            int k = left.FindIndex(e => (e.x == a && e.y == b) || (!e.oneWay && e.x == b && e.y == a));
            Assert.True(k >= 0, "no line left from " + a + " to " + b);
            left.RemoveAt(k);
        }
        Assert.Empty(left);
    }

    [Fact]
    public void HintFindsAFullStrokeFromThePlayersChain()
    {
        var hint = new GameObject("Hint").AddComponent<HintCalculator>();
        var triangle = Shape(1, 101);
        hint.SetupShape(triangle);
        // An empty chain lets the hint choose its own start point.
        Assert.True(hint.CanGoByChain(new List<int>(), out var chain));
        AssertFullStroke(triangle, chain);

        var house = Shape(1, 102);
        hint.SetupShape(house);
        // Starting from vertex 0 of the house has no complete stroke, so the search must report
        // failure rather than return a partial chain.
        Assert.False(hint.CanGoByChain(new List<int> { 0 }, out _));
        Assert.True(hint.CanGoByChain(new List<int> { 3, 4 }, out chain));
        // The vertices the player has already drawn must stay the prefix of the returned chain.
        Assert.Equal(new[] { 3, 4 }, chain.Take(2));
        AssertFullStroke(house, chain);
        Assert.True(hint.CanGoByChain(new List<int> { 2 }, out chain));
        Assert.Equal(2, chain[0]);
        AssertFullStroke(house, chain);

        var doubled = Shape(2, 202);
        hint.SetupShape(doubled);
        // Going 0 to 1 and back uses up the doubled line between them, and the rest must still be
        // drawable.
        Assert.True(hint.CanGoByChain(new List<int> { 0, 1, 0 }, out chain));
        AssertFullStroke(doubled, chain);
        Assert.False(hint.CanGoByChain(new List<int> { 2, 0 }, out _));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void PackAndMasterLookUpsLoadPackFilesOnDemand()
    {
        Data();
        Assert.Equal("Double", DataManager.GetPackShortData(2).name);
        Assert.Equal(0, DataManager.GetPackShortData(2).nShape);
        Assert.Equal(5, DataManager.GetShapeData(1, 102).vertices.Count);
        Assert.Equal(90, DataManager.GetShapeData(2, 202).rotateZ);
        Assert.Equal(2, DataManager.GetPackData(2).nShape);
        // An unknown shape id falls back to the pack's first shape, 101, instead of returning
        // null.
        Assert.Equal(101, DataManager.GetShapeData(1, 999).shapeId);
        // Shape order is one-based: 102 is the second shape of pack 1.
        Assert.Equal(2, DataManager.GetPackData(1).GetShapeOrder(102));
        Assert.Equal(102, DataManager.GetNextShapeOfShape(1, 101).shapeId);
        // 103 is pack 1's last shape, so asking for the next one gives null and prints a message
        // rather than throwing.
        Assert.Null(DataManager.GetNextShapeOfShape(1, 103));
        Assert.Contains(EngineHost.Printed, l => l.StartsWith("Not exist shape after shape 103"));
        Assert.True(DataManager.IsLastShapeOfPack(1, 103));
        Assert.False(DataManager.IsLastShapeOfPack(1, 102));
        Assert.Equal(20, DataManager.GetChestLevelExp(7));
        Assert.Equal(50, DataManager.GetBonusLevelCoin(0));
        Assert.Equal(50, DataManager.hintCost);
        Assert.Equal(60, DataManager.randomBonusCoin);

        // The editor command clears the shape counts held in the master data, yet shape 103 still
        // loads with its one arrow edge from the pack file.
        Menu(DataManager.Instance, "ClearShapeDataOnMasterData");
        Assert.Equal(0, DataManager.GetPackShortData(1).nShape);
        Assert.Single(DataManager.GetShapeData(1, 103).arrowEdges);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void ProgressIsSavedAndLoadsBack()
    {
        Data();
        // A new profile starts with 100 coins and only pack 1 unlocked; pack 2 has no state until
        // it is reached.
        Assert.Equal(100, DataManager.coin);
        Assert.True(DataManager.GetPackState(1).isUnlocked);
        Assert.Null(DataManager.GetPackState(2));
        Assert.True(DataManager.hintAvailable);
        // A hint costs 50, leaving 50, so the 60-coin purchase that follows is refused and leaves
        // the balance untouched.
        Assert.True(DataManager.UseCoinToHint());
        Assert.False(DataManager.UseCoin(60));
        Assert.Equal(50, DataManager.coin);
        Assert.True(DataManager.hintAvailable);
        DataManager.ReceiveExp(5);
        // Five experience points fill half of the first chest level.
        Assert.Equal(0.5f, DataManager.chestProgressPercent);
        DataManager.ChestLevelUp();
        Assert.Equal(2, DataManager.chestLevel);
        Assert.Equal(80, DataManager.chestCoin);
        DataManager.ReceiveRewardedCoin();
        // RefreshData returns -1 when there is nothing new to report; after the debug command
        // completes pack 1 it returns 2 once, then -1 again.
        Assert.Equal(-1, DataManager.RefreshData());
        Menu(DataManager.Instance, "Completed Debug Pack");
        Assert.Equal(2, DataManager.RefreshData());
        Assert.Equal(-1, DataManager.RefreshData());

        // Resetting the host while keeping the same prefs file simulates a restart that must read
        // the saved profile back.
        EngineHost.Reset();
        EngineHost.PlayerPrefsPath = mPrefs;
        Data();
        Assert.Equal(100, DataManager.coin);
        Assert.Equal(2, DataManager.chestLevel);
        // The chest level survives the restart while the progress toward the next level is back to
        // zero.
        Assert.Equal(0, DataManager.chestProgress);
        Assert.Equal(3, DataManager.GetPackState(1).nCompletedShape);
        // Pack 1's three completed shapes and pack 2's open state both come back from the save.
        Assert.True(DataManager.GetPackState(2).canOpen);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void ManagersReadBeforeTheirAwakeKeepThemselvesAcrossScenes()
    {
        // Another script's Awake reads both managers while the scene loads, before their own Awake.
        EngineHost.RegisterScene("Managers read early", () =>
        {
            Data();
            new GameObject("PackResourceLoader").AddComponent<PackResourceLoader>();
            Assert.Equal(100, DataManager.coin);
            Assert.NotNull(PackResourceLoader.Instance);
        });
        EngineHost.RegisterScene("Next", () => { });
        // Loading the next scene must not destroy the managers or clear the values read during the
        // first load.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Managers read early");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
        Assert.Equal(100, DataManager.coin);
        Assert.NotNull(PackResourceLoader.Instance);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void AnUnreadableSaveBecomesANewProfile()
    {
        // The stored profile JSON is cut off mid-array, so parsing it fails.
        PlayerPrefs.SetString("USER_DATA_KEY", "{\"coin\": 7, \"listPacks\": [");
        Data();
        // A failed load is printed rather than thrown, and a default profile with 100 coins and
        // pack 1 unlocked replaces it.
        Assert.Contains(EngineHost.Printed, l => l.StartsWith("Load Data error"));
        Assert.Equal(100, DataManager.coin);
        Assert.True(DataManager.GetPackState(1).isUnlocked);

        EngineHost.PlayerPrefsPath = mPrefs;
        // The replacement profile is written straight back to the prefs, so the broken save is not
        // read again on the next start.
        var saved = LitJson.JsonMapper.ToObject<UserData>(PlayerPrefs.GetString("USER_DATA_KEY"));
        Assert.Equal(100, saved.coin);
        Assert.True(saved.IsPackUnlocked(1));
    }

    [Fact]
    public void AnalyticsCountsAnOpenOnlyAfterThirtyMinutesAway()
    {
        // A pause time far in the past, together with empty prefs, makes the first start count as
        // a new user.
        Session.SetPausedTime(new DateTime(1970, 1, 1));
        int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
        new GameObject("PlayfabLogin").AddComponent<Lunar.Playfab.PlayfabLogin>();
        new GameObject("GameLoadManager").AddComponent<GameLoadManager>();
        // Creating the login and load managers logs exactly these two events in this order, and
        // records today as both the first and the last day played.
        Assert.Equal(new[] { "Firebase Analytics: event OpenGame_NewUser", "Firebase Analytics: event login" }, EngineHost.Printed);
        EngineHost.PlayerPrefsPath = mPrefs;
        Assert.Equal(today, PlayerPrefs.GetInt("LAST_TIME_PLAY_KEY"));
        Assert.Equal(today, PlayerPrefs.GetInt("FIRST_DAY_PLAY_KEY"));

        EngineHost.Printed.Clear();
        // Resuming right after pausing is less than thirty minutes away, so no open is logged.
        EngineHost.Pause();
        EngineHost.Resume();
        Assert.Empty(EngineHost.Printed);

        // Forty-five minutes away is over the thirty-minute limit, so resuming logs an ordinary
        // open for the day followed by a login.
        Session.SetPausedTime(DateTime.Now.AddMinutes(-45));
        EngineHost.Resume();
        Assert.Equal(new[] { "Firebase Analytics: event OpenGame_Onday", "Firebase Analytics: event login" }, EngineHost.Printed);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void ConverterSortsEdgesMirrorsDotsAndNumbersShapes()
    {
        // Editor graph JSON: three vertices a, b, c on a 200 by 100 graph and three edges using
        // different lock and repeat settings.
        const string json = "{\"edges\":[{\"start\":\"a\",\"end\":\"b\",\"lock\":true,\"id\":1,\"repeat\":2},"
            + "{\"start\":\"b\",\"end\":\"c\",\"lock\":false,\"id\":2,\"repeat\":2},{\"start\":\"c\",\"end\":\"a\",\"lock\":false,\"id\":3,\"repeat\":1}],"
            + "\"vertices\":[{\"id\":\"a\",\"x\":0,\"y\":0},{\"id\":\"b\",\"x\":200,\"y\":0},{\"id\":\"c\",\"x\":40,\"y\":100}],\"graph\":{\"width\":200,\"height\":100}}";
        var conv = new GameObject("Convert").AddComponent<ConvertXFlowData>();
        Set(conv, "packId", 3);
        Set(conv, "packName", "Converted");
        Set(conv, "listAsset", new List<TextAsset> { new TextAsset(json), new TextAsset(json) });
        // Converting the same file twice gives two shapes numbered packId times 100 plus their
        // one-based position: 301 and 302.
        conv.ConvertListAssetToPack();

        var pack = Get<PackData>(conv, "packData");
        Assert.Equal(3, pack.packId);
        Assert.Equal(new[] { 301, 302 }, pack.shapeDatas.Select(s => s.shapeId));
        var shape = pack.shapeDatas[0];
        // Vertices are centred on the graph and flipped vertically: x minus half the width, half
        // the height minus y. For a at (0,0) that gives (-100,50), and for c at (40,100) it gives
        // (-60,-50).
        Assert.Equal(new[] { new Vector2(-100, 50), new Vector2(100, 50), new Vector2(-60, -50) }, shape.vertices);
        // Vertex ids become indices a=0, b=1, c=2. The locked edge becomes an arrow although its
        // repeat is 2, the unlocked repeat-2 edge becomes a repeat edge, and the repeat-1 edge
        // stays plain.
        Assert.Equal(new[] { new Vector2Int(0, 1) }, shape.arrowEdges);
        Assert.Equal(new[] { new Vector2Int(1, 2) }, shape.repeatEdges);
        Assert.Equal(new[] { new Vector2Int(2, 0) }, shape.edges);
        Assert.Equal("9F66B9", shape.edgeColor);
        // The whole converted pack is printed as JSON last, so it can be parsed back from the log.
        var logged = JsonUtility.FromJson<PackData>(EngineHost.Printed.Last());
        Assert.Equal(302, logged.shapeDatas[1].shapeId);

        // One editor file to one ShapeData, kept for the inspector.
        Set(conv, "asset", new TextAsset(json));
        Menu(conv, "Convert Asset");
        // The single-file command must sort edges the same way as the list conversion.
        Assert.Equal(shape.repeatEdges, Get<ShapeData>(conv, "shapeData").repeatEdges);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void UiAnimatorsFollowGameTime()
    {
        var rotate = new GameObject("Rotate").AddComponent<UIRotate>();
        // Turning off the random values makes the start rotation and wave phase fixed, so exact
        // angles and offsets can be asserted.
        Set(rotate, "randomRotateAtStart", false);
        var wave = new GameObject("Wave").AddComponent<UIWaveMove>();
        var waveTarget = Rect("WaveTarget", null);
        waveTarget.anchoredPosition = new Vector2(7, 0);
        Set(wave, "target", waveTarget);
        Set(wave, "y0", 100f);
        Set(wave, "randomPhi0", false);
        var source = new GameObject("Source").transform;
        source.localPosition = new Vector3(1, 2, 0);
        source.localScale = new Vector3(2, 2, 1);
        source.localRotation = Quaternion.Euler(0, 0, 45);
        var copy = new GameObject("Copy").AddComponent<CopyLocalTransform>();
        Set(copy, "target", source);
        var anim = Rect("Anim", null).gameObject.AddComponent<SpriteAnimationUI>();
        var image = anim.gameObject.AddComponent<Image>();
        Set(anim, "image", image);
        Set(anim, "sprites", new List<Sprite> { Sprite.Create("a", Vector2.one), Sprite.Create("b", Vector2.one), Sprite.Create("c", Vector2.one) });

        // One frame shows the first sprite and copies the source's local position, scale and
        // rotation to the copy.
        EngineHost.Frame();
        Assert.Equal("a", image.sprite.name);
        Assert.Equal(source.localPosition, copy.transform.localPosition);
        Assert.Equal(source.localScale, copy.transform.localScale);
        Assert.True(source.localRotation == copy.transform.localRotation);
        // Each 0.1 s moves the animation on by one sprite.
        EngineHost.Advance(0.1f);
        Assert.Equal("b", image.sprite.name);
        EngineHost.Advance(0.1f);
        Assert.Equal("c", image.sprite.name);
        EngineHost.Advance(2 / 60f);
        // The wave moves only the y axis, so the x of 7 set earlier must stay.
        Assert.Equal(110f, waveTarget.anchoredPosition.y, 3);
        Assert.Equal(7f, waveTarget.anchoredPosition.x);
        Assert.True(Quaternion.Euler(0, 0, 30) == rotate.transform.localRotation);
        // The elapsed time now totals 0.3 s, which is three sprites at 0.1 s each, so the
        // animation has wrapped back to the first.
        EngineHost.Advance(4 / 60f);
        Assert.Equal("a", image.sprite.name);
        // ResetRotation sets the given angle directly rather than adding it to the current one.
        rotate.ResetRotation(10);
        Assert.True(Quaternion.Euler(0, 0, 10) == rotate.transform.localRotation);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void NumberLaysOutDigitImages()
    {
        var number = Rect("Number", null).gameObject.AddComponent<Number>();
        // Sprites 0 to 9 are the digits; sprite 10 is used as the separator.
        var sprites = Enumerable.Range(0, 11).Select(i => Sprite.Create("s" + i, new Vector2(30, 60))).ToList();
        Set(number, "_sprites", sprites);
        Set(number, "_useDot", true);
        number.aligment = Number.NumberAlignment.CENTER;
        number.numberValue = 1234567;
        var digits = number.GetComponentsInChildren<Image>();
        // With separators on, a mark goes in after every three digits counted from the right, so
        // 1234567 takes nine images.
        Assert.Equal("s1 s10 s2 s3 s4 s10 s5 s6 s7", string.Join(" ", digits.Select(d => d.sprite.name)));
        // Centred, the nine images sit 45 units apart, from four steps left of zero to four steps
        // right.
        Assert.Equal(-4 * 45f, digits[0].transform.localPosition.x, 3);
        Assert.Equal(4 * 45f, digits[8].transform.localPosition.x, 3);

        number.aligment = Number.NumberAlignment.LEFT;
        number.separateWidth = true;
        number.digitSpace = 5;
        // A negative value is shown as a single zero.
        number.numberValue = -3;
        digits = number.GetComponentsInChildren<Image>();
        Assert.Equal("s0", digits.Single().sprite.name);
        Assert.Equal(new Vector2(40, 80), digits[0].rectTransform.sizeDelta);
        // With separate widths each digit gets its own 40 by 80 size, and left alignment places
        // the first centre at half that width, 20.
        Assert.Equal(20f, digits[0].transform.localPosition.x, 3);
        // Images from the longer number are kept as children but hidden, so nine still exist.
        Assert.Equal(9, number.GetComponentsInChildren<Image>(true).Length);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void EndLessScrollerShowsOnlyRowsNearTheViewport()
    {
        var root = Rect("Scroller", null, 1080, 1000);
        var scroller = root.gameObject.AddComponent<EndLessScroller>();
        var scroll = root.gameObject.AddComponent<ScrollRect>();
        var content = Rect("Content", root);
        scroll.viewport = root;
        scroll.content = content;
        var prefab = EngineHost.MakePrefab(new GameObject("Cell").AddComponent<EndLessScrollCell>());
        Set(scroller, "cellRoot", content);
        Set(scroller, "contentRoot", content);
        Set(scroller, "cellPrefab", prefab);
        Set(scroller, "scrollRect", scroll);
        Set(scroller, "offsetTop", 50f);
        var filled = new List<int>();
        Action<EndLessScrollCell> listener = c => filled.Add(c.visibleIndex);
        scroller.AddUpdateCellListener(listener);
        // Adding the same listener twice must not report each cell twice.
        scroller.AddUpdateCellListener(listener);
        scroller.nCell = 10;
        // 3050 is ten rows of 300 plus the 50 top offset.
        Assert.Equal(3050f, content.sizeDelta.y);

        EngineHost.Frame();
        Assert.Equal(new[] { 0, 1, 2, 3 }, filled);
        var cells = content.GetComponentsInChildren<EndLessScrollCell>();
        // Only the first four rows are built for the 1000-high viewport, at 300-unit steps
        // starting 200 below the top.
        Assert.Equal(new[] { -200f, -500f, -800f, -1100f }, cells.Select(c => c.mRectTransform.anchoredPosition.y));

        filled.Clear();
        // Scrolling down 650 brings rows 4 and 5 into range; the cell for row 0 is reused, so
        // there are never more than five cells.
        content.anchoredPosition = new Vector2(0, 650);
        EngineHost.Frame();
        // Two frames are stepped, letting the scroller catch up with the new position before its
        // results are checked.
        EngineHost.Frame();
        Assert.Equal(new[] { 4, 5 }, filled);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, content.GetComponentsInChildren<EndLessScrollCell>().Select(c => c.visibleIndex).OrderBy(i => i));
        Assert.Equal(5, content.childCount);

        filled.Clear();
        // ResetScroll moves content back to the top and refills rows 0 to 3, leaving only four
        // cells.
        scroller.ResetScroll();
        EngineHost.Frame();
        Assert.Equal(0f, content.anchoredPosition.y);
        Assert.Equal(new[] { 0, 1, 2, 3 }, filled);
        Assert.Equal(4, content.GetComponentsInChildren<EndLessScrollCell>().Length);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void CrossPrCellShowsAppDataWithColourFallbacks()
    {
        var cell = new GameObject("CrossPr").AddComponent<CrossPrCell>();
        var parts = new[] { "banner", "icon", "iconBg", "bg" }.ToDictionary(n => n, n => Rect(n, cell.transform).gameObject.AddComponent<Image>());
        foreach (var p in parts)
        {
            Set(cell, p.Key, p.Value);
        }
        var title = Rect("title", cell.transform).gameObject.AddComponent<Text>();
        var info = Rect("info", cell.transform).gameObject.AddComponent<Text>();
        Set(cell, "title", title);
        Set(cell, "infoText", info);
        // The title colour has no '#', the info colour cannot be parsed, and the icon background
        // colour uses a leading '#'; the background gets none.
        cell.SetupData(new CrossPrAppData { title = "Dots", infoText = "Free", titleColor = "FF0000", infoTextColor = "zz", iconBgColor = "#00FF00" });
        cell.SetupSprite(Sprite.Create("banner", Vector2.one), Sprite.Create("icon", Vector2.one));
        Assert.Equal("Dots", title.text);
        Assert.Equal("Free", info.text);
        Assert.Equal(Color.red, title.color);
        // An unreadable colour gives black, while the background with no colour given is white.
        Assert.Equal(Color.black, info.color);
        Assert.Equal(Color.white, parts["bg"].color);
        Assert.Equal(new Color(0, 1, 0), parts["iconBg"].color);
        Assert.Equal("banner", parts["banner"].sprite.name);
        Assert.Equal("icon", parts["icon"].sprite.name);
    }

    [Fact]
    public void TestLoadChildCollectsRectsOnR()
    {
        var root = Rect("Root", null);
        var loader = root.gameObject.AddComponent<TestLoadChild>();
        Rect("Hidden", root).gameObject.SetActive(false);
        Rect("Shown", Rect("Mid", root));
        EngineHost.Frame();
        var list = Get<List<RectTransform>>(loader, "listChild");
        // Nothing is collected until R is pressed.
        Assert.Empty(list);
        EngineHost.PressKey(KeyCode.R);
        EngineHost.Frame();
        // The list holds the root itself and inactive children, in hierarchy order.
        Assert.Equal(new[] { "Root", "Hidden", "Mid", "Shown" }, list.Select(r => r.name));
        EngineHost.Frame();
        // A later frame without the key adds nothing, so no entries are duplicated.
        Assert.Equal(4, list.Count);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void PointerHitTestsSeeOnlyGraphicsUnderThePoint()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvasA = Rect("CanvasA", null, 1080, 1920).gameObject;
        canvasA.AddComponent<Canvas>();
        canvasA.AddComponent<GraphicRaycaster>();
        var target = Rect("Target", canvasA.transform, 200, 200);
        target.gameObject.AddComponent<Image>();
        var child = Rect("Child", target, 50, 50);
        child.anchoredPosition = new Vector2(300, 0);
        child.gameObject.AddComponent<Image>();
        var canvasB = Rect("CanvasB", null, 1080, 1920).gameObject;
        canvasB.AddComponent<Canvas>();
        canvasB.AddComponent<GraphicRaycaster>();
        var cover = Rect("Cover", canvasB.transform, 100, 100);
        cover.gameObject.AddComponent<Image>();

        EngineHost.PointerDown(0, new Vector2(540, 960));
        EngineHost.PointerUp(0, new Vector2(540, 960));
        // The screen centre is over the target on canvas A and the cover on canvas B, and the
        // check is made after the pointer is released.
        Assert.True(PointerUtils.IsPointerOverUIObject());
        EngineHost.PointerDown(0, new Vector2(100, 100));
        // (100,100) lies outside every graphic on both canvases.
        Assert.False(PointerUtils.IsPointerOverUIObject());
        EngineHost.PointerUp(0, new Vector2(100, 100));

        var canvas = canvasA.GetComponent<Canvas>();
        // The child sits 300 units right of the target, so (840,960) is over it.
        Assert.True(PointerUtils.IsPointerOverUIObject(canvas, new Vector2(840, 960)));
        // (700,960) is outside the 100-wide cover, the only graphic on canvas B.
        Assert.False(PointerUtils.IsPointerOverUIObject(canvasB.GetComponent<Canvas>(), new Vector2(700, 960)));
        Assert.True(RectTransformUtils.IsPointerOverObject(new Vector2(540, 960), target.gameObject));
        // The point over the child does not count as over the target.
        Assert.False(RectTransformUtils.IsPointerOverObject(new Vector2(840, 960), target.gameObject));
        Assert.True(RectTransformUtils.IsPointerOverObject(canvas, new Vector2(540, 960), target.gameObject));
        // The cover lives on canvas B, so a hit test limited to canvas A never reports it.
        Assert.False(RectTransformUtils.IsPointerOverObject(canvas, new Vector2(540, 960), cover.gameObject));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void BasePopupScalesInAndOutWithTheFog()
    {
        var popup = new GameObject("Popup").AddComponent<BasePopup>();
        var root = Rect("Root", popup.transform);
        root.gameObject.SetActive(false);
        var fog = Rect("Fog", popup.transform).gameObject.AddComponent<Image>();
        fog.gameObject.SetActive(false);
        Set(popup, "rootTransform", root);
        Set(popup, "fog", fog);

        popup.OpenPopup();
        Assert.True(root.gameObject.activeSelf && fog.gameObject.activeSelf);
        // Opening shows the root and the fog, then grows the root from a scale of 0.01.
        Assert.Equal(0.01f, root.localScale.x, 4);
        EngineHost.Advance(0.3f);
        // After 0.3 s the root is at full scale and the fog at 0.9 alpha.
        Assert.Equal(1f, root.localScale.x, 3);
        Assert.Equal(0.9f, fog.color.a, 3);

        bool activeInCallback = false;
        Action done = () => activeInCallback = root.gameObject.activeSelf;
        // CloseDialog is private and takes a callback to run when the close animation ends.
        typeof(BasePopup).GetMethod("CloseDialog", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(popup, new object[] { done });
        EngineHost.Advance(0.3f);
        // The callback runs while the root is still active; both objects are hidden only after it,
        // with the fog faded to zero.
        Assert.True(activeInCallback);
        Assert.False(root.gameObject.activeSelf || fog.gameObject.activeSelf);
        Assert.Equal(0f, fog.color.a, 3);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }
}

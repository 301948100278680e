/*
 * Runs the game scene. SetupData loads the shape named by the JSON passed between scenes, falling
 * back to pack 1 shape 101, and hands it to DrawProcessor and the UI. Start wires the UI buttons
 * and the draw-finished event to handlers, preloads ads and plays the tutorial hint on the first
 * launch. Handlers spend coins on hints, forward undo and restart, and grant rewarded-video coins.
 * On completion they update experience, chest progress and shape completion through DataManager,
 * and closing the game-over panel leads to the next shape or, when none remains, the home menu.
 */
using DG.Tweening;
using ValsarioGames;
using Lunar.Scene;
using System;
using System.Collections;
using UnityEngine;

public class GameScreenController : BaseSceneController
{
    /// <summary>
    /// A PlayerPrefs value of 0 or missing means the tutorial has not run yet.
    /// </summary>
    private const string TUTORIAL_KEY = "TUTORIAL_KEY";
    [SerializeField]
    private InGameUIController uiController;
    [SerializeField]
    private DrawProcessor drawProcessor;
    [SerializeField]
    private ShapeData shapeData;
    /// <summary>
    /// Set in SetupData; true only for a shape not yet completed, and it gates experience and the
    /// last-of-pack flag.
    /// </summary>
    private bool isNewShape;

    private bool IsHintAvaiable
    {
        get
        {
            return DataManager.hintAvailable;
        }
    }

    private int nCoin
    {
        get
        {
            return DataManager.coin;
        }
    }

    /// <summary>
    /// False when no AdsController instance exists.
    /// </summary>
    private bool rewardedVideoAvailable
    {
        get
        {
            return adsController != null && adsController.IsRewardedVideoAvailable();
        }
    }

    private AdsController adsController { get { return AdsController.Instance; } }

    public static string GetSceneName { get { return SceneConst.S1_GAME; } }

    private bool IsFirstTime
    {
        get
        {
            return PlayerPrefs.GetInt(TUTORIAL_KEY, 0) == 0;
        }
        // Only false writes anything, so the flag can be set once but never cleared here.
        set
        {
            if (!value)
            {
                PlayerPrefs.SetInt(TUTORIAL_KEY, 1);
                PlayerPrefs.Save();
            }
        }
    }

    void Start()
    {
        InitListener();
        AnalyticsUtils.LogScreen(AnalyticsUtils.Screen.MainGame);
        AnalyticsUtils.LogEvent(AnalyticsUtils.Event.Play);

        adsController.LoadInterstitialAds();
        adsController.LoadRewardedVideoAds();
        adsController.LoadNativeAds();
        CheckTutorial();
    }

    void InitListener()
    {
        uiController.AddHintClickListener(OnHintClick);
        uiController.AddUndoClickListener(OnUndoClick);
        uiController.AddRestartClickListener(OnResetClick);

        uiController.AddBackClickListener(OnBackToMenuClick);
        uiController.AddGameOverClosedListener(OnGameOverClosed);

        uiController.AddReceiveChestCoinListener(OnReceiveChestCoin);
        uiController.AddReceiveRandomCoinListener(OnReceiveRandomCoin);
        uiController.AddRewardedVideoClickListener(OnRewardedVideoPlayClick);

        drawProcessor.AddDrawFinishListener(OnCompletedShape);
    }

    private void CheckTutorial()
    {
        if (IsFirstTime)
        {
            Debug.LogError("Do tutorial");
            StartCoroutine(DoTutorial());
            // Saved right after starting the coroutine, so the tutorial is offered once even if
            // the scene is left before it plays.
            IsFirstTime = false;
        }
        else
        {
            Debug.LogError("Not first time");
        }
    }

    IEnumerator DoTutorial()
    {
        // Waits a frame and then half a second before the tutorial hint appears.
        yield return null;
        yield return new WaitForSeconds(0.5f);
        drawProcessor.HintTutorial();
    }

    private void OnHintClick()
    {
        if (IsHintAvaiable)
        {
            // The hint plays and the UI refreshes only when UseCoinToHint reports success.
            if (DataManager.UseCoinToHint())
            {
                AnalyticsUtils.LogEvent(AnalyticsUtils.Event.UseHint);
                drawProcessor.Hint();
                uiController.UpdateCoin(nCoin, false);
                uiController.SetHintAvailable(IsHintAvaiable);
            }
        }
    }
    private void OnUndoClick()
    {
        drawProcessor.Undo();
    }
    private void OnResetClick()
    {
        drawProcessor.Reset();
    }

    private void OnBackToMenuClick()
    {
        MenuController.MenuSetupData menuData = new MenuController.MenuSetupData();
        menuData.menuType = MenuController.MenuType.Pack;
        menuData.selectedPackId = shapeData.packId;
        GameLoadManager.Instance.ChangeScene(MenuController.GetSceneName, jsonData: JsonUtility.ToJson(menuData));
    }

    private void OnRewardedVideoPlayClick()
    {
        // The button is disabled first and re-enabled only in the rewarded callback, so it stays
        // off if no video plays or no reward is given.
        uiController.SetRewardVideoAvailable(false);
        if (adsController != null && adsController.IsRewardedVideoAvailable())
        {
            AnalyticsUtils.LogEvent(AnalyticsUtils.Event.ShowRewardedVideoNormal);
            adsController.PlayRewardedVideoAds(rewarded =>
            {
                if (rewarded)
                {
                    // The coin count is captured before the reward so the UI can animate from the
                    // old total to the new one.
                    int fromCoin = nCoin;
                    DataManager.ReceiveRewardedCoin();
                    uiController.CollectCoin(fromCoin, nCoin);
                    uiController.SetHintAvailable(IsHintAvaiable);
                    uiController.SetRewardVideoAvailable(rewardedVideoAvailable);
                }
            });
        }
    }

    private void OnCompletedShape()
    {
        // Read before and after the experience gain so the game-over panel can animate from the
        // old chest progress to the new.
        float curPercentBefore = DataManager.chestProgressPercent;

        if (isNewShape)
        {
            DataManager.ReceiveExp(5);
        }
        float curPercent = DataManager.chestProgressPercent;

        bool isLastShapeOfPack = DataManager.IsLastShapeOfPack(shapeData.packId, shapeData.shapeId);
        // Last-shape-of-pack is reported only on a first completion.
        isLastShapeOfPack &= isNewShape;

        // Read before ChestLevelUp so the reward uses the current level's amount.
        int chestCoin = DataManager.chestCoin;

        // Show effect points on dots
        uiController.HideHeaderAndFooter();
        uiController.SetupGameOverState(curPercentBefore, DataManager.chestLevel, nCoin, chestCoin, DataManager.randomBonusCoin);
        uiController.SetupGameOverShapePoint(drawProcessor.allDots);
        drawProcessor.transform.DOScale(0.68f, 0.35f).SetEase(Ease.InOutSine);
        
        uiController.ShowGameOver(curPercent, isLastShapeOfPack);

        // A full chest levels up and grants its coins.
        if (curPercent == 1)
        {
            DataManager.ChestLevelUp();
            DataManager.ReceiveChestCoin(chestCoin);
        }

        // Marked complete last, after the new-shape checks that rely on the earlier state.
        DataManager.CompleteShape(shapeData.packId, shapeData.shapeId);
    }

    void OnGameOverClosed()
    {
        var nextShape = DataManager.GetNextShapeOfShape(shapeData.packId, shapeData.shapeId);
        if (nextShape == null)
        {
            //back to menu
            MenuController.MenuSetupData menuData = new MenuController.MenuSetupData();
            menuData.menuType = MenuController.MenuType.Home;
            GameLoadManager.Instance.ChangeScene(MenuController.GetSceneName, jsonData: JsonUtility.ToJson(menuData));

        }
        else
        {
            //continue to next shape
            InGameSetupData inGameData = new InGameSetupData();
            inGameData.packId = nextShape.packId;
            inGameData.shapeId = nextShape.shapeId;
            GameLoadManager.Instance.ChangeScene(GetSceneName, jsonData: JsonUtility.ToJson(inGameData));
        }
        adsController.HideNativeAds();
    }

    private void OnReceiveChestCoin(int chestCoin, int multi)
    {
        // Only the extra multi - 1 copies are granted here: multi 3 with chestCoin 50 adds 100,
        // and multi 1 or less adds nothing.
        multi -= 1;
        if (multi > 0)
        {
            DataManager.ReceiveChestCoin(chestCoin * multi);
        }
    }

    private void OnReceiveRandomCoin(int randomBonusCoin)
    {
        DataManager.ReceiveRandomCoin(randomBonusCoin);
    }

    public override void SetupData(string jsonData)
    {
        var initData = GetSetupData(jsonData);

        shapeData = DataManager.GetShapeData(initData.packId, initData.shapeId);
        drawProcessor.SetupData(shapeData);
        drawProcessor.PlayCreateAnimation(0.01f);

        var packData = DataManager.GetPackData(initData.packId);
        int shapeIndex = packData.GetShapeOrder(initData.shapeId);

        UserData.PackState state = DataManager.GetPackState(initData.packId);
        // With 4 shapes completed in the pack, a shape order of 5 counts as new and 4 or less as a
        // replay.
        isNewShape = shapeIndex > state.nCompletedShape;
        uiController.SetupGameInfo(packData.name, shapeIndex, packData.nShape, nCoin, PackResourceLoader.GetPackColor(packData.packId));
        uiController.SetHintAvailable(IsHintAvaiable);
        uiController.SetRewardVideoAvailable(rewardedVideoAvailable);

        //Log analytics
        AnalyticsUtils.LogLevel(initData.packId, initData.shapeId);
    }

    /// <summary>
    /// Falls back to the default when the JSON is empty, fails to parse, or has a packId or shapeId
    /// of 0.
    /// </summary>
    private InGameSetupData GetSetupData(string jsonData)
    {
        InGameSetupData initData = BuildDefaultSetupData(); //default setup data
        Debug.LogError("GameScreen init data: " + jsonData);
        if (!string.IsNullOrEmpty(jsonData))
        {
            try
            {
                var inGameSetupData = JsonUtility.FromJson<InGameSetupData>(jsonData);
                if (inGameSetupData.packId != 0 && inGameSetupData.shapeId != 0)
                {
                    initData = inGameSetupData;
                }
            }
            catch (Exception)
            {
            }
        }

        return initData;

    }

    private InGameSetupData BuildDefaultSetupData()
    {
        InGameSetupData initData = new InGameSetupData();
        initData.packId = 1;
        initData.shapeId = 101;
        return initData;
    }

    /// <summary>
    /// Sent between scenes through JsonUtility; its field names are the JSON keys.
    /// </summary>
    public class InGameSetupData
    {
        public int packId;
        public int shapeId;
    }
}

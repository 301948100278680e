/*
 * Drives the menu scene's two views, each with its own scroller. SetupData, called through the
 * scene loader, refreshes saved data and picks Home or one pack's view. The scrollers then call
 * back for each visible row, which is filled from master data and saved progress. A row's button
 * gets a listener only when the row may be opened: tapping a pack opens its view, and tapping a
 * playable shape packs the ids into JSON and asks GameLoadManager to switch to the game scene.
 */
using System;
using Lunar.Scene;
using TorraRia.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu scene: Home lists the packs, Pack lists one pack's shapes and starts the game on a
/// playable one.
/// </summary>
public class MenuController : BaseSceneController
{
    /// <summary>
    /// Fills a pack row's info as completed/total, so 3 of 10 shapes done gives "3/10".
    /// </summary>
    private const string PACK_INFO_FORMAT = "{0}/{1}";

    public enum MenuType
    {
        Home,
        Pack
    }

    [Serializable]
    public class MenuSetupData
    {
        public MenuType menuType;
        public int selectedPackId;
    }

    public static string GetSceneName { get { return SceneConst.S0_MENU; } }

    [SerializeField] private GameObject homeView;
    [SerializeField] private GameObject packView;
    [SerializeField] private EndLessScroller homeScroller;
    [SerializeField] private EndLessScroller packScroller;
    [SerializeField] private Button backButton;

    private PackData selectedPack;

    void Start()
    {
        homeScroller.AddUpdateCellListener(OnUpdatePackCell);
        packScroller.AddUpdateCellListener(OnUpdateShapeCell);
        backButton.onClick.AddListener(ShowHome);
        AnalyticsUtils.LogScreen(AnalyticsUtils.Screen.Menu);
    }

    /// <summary>
    /// Unlocks the next pack when the last open one is done, then shows Home, or Pack for the
    /// selected pack. Missing or unreadable data shows Home.
    /// </summary>
    public override void SetupData(string jsonData)
    {
        DataManager.RefreshData();

        MenuSetupData setupData = null;
        if (!string.IsNullOrEmpty(jsonData))
        {
            try
            {
                setupData = JsonUtility.FromJson<MenuSetupData>(jsonData);
            }
            catch (Exception)
            {
            }
        }

        if (setupData != null && setupData.menuType == MenuType.Pack)
        {
            ShowPack(setupData.selectedPackId);
        }
        else
        {
            ShowHome();
        }
    }

    private void ShowHome()
    {
        homeView.SetActive(true);
        packView.SetActive(false);
        // The row count comes from the master pack list, and OnUpdatePackCell indexes that same
        // list by the row's visibleIndex, so the two must stay in step.
        homeScroller.nCell = DataManager.Instance.masterData.packDatas.Count;
        homeScroller.ResetScroll();
    }

    private void ShowPack(int packId)
    {
        // selectedPack must be set before the scroller fills any rows, because OnUpdateShapeCell
        // reads it for every shape row.
        selectedPack = DataManager.GetPackData(packId);
        homeView.SetActive(false);
        packView.SetActive(true);
        packScroller.nCell = selectedPack.nShape;
        packScroller.ResetScroll();
    }

    private void OnUpdatePackCell(EndLessScrollCell pCell)
    {
        int packId = DataManager.Instance.masterData.packDatas[pCell.visibleIndex].packId;
        PackData packData = DataManager.GetPackData(packId);
        // A pack with no saved state counts as locked, with zero shapes done.
        UserData.PackState state = DataManager.GetPackState(packId);
        bool canOpen = state != null && state.canOpen;
        int nCompleted = state != null ? state.nCompletedShape : 0;

        ((MenuScrollCell)pCell).Setup(packData.name,
            string.Format(PACK_INFO_FORMAT, nCompleted, packData.nShape),
            PackResourceLoader.GetPackIconSprite(packId),
            PackResourceLoader.GetPackColor(packId),
            canOpen ? () => ShowPack(packId) : (UnityEngine.Events.UnityAction)null);
    }

    /// <summary>
    /// Shapes are played in order: the done ones and the next one are playable.
    /// </summary>
    private void OnUpdateShapeCell(EndLessScrollCell pCell)
    {
        int packId = selectedPack.packId;
        int shapeId = selectedPack.shapeDatas[pCell.visibleIndex].shapeId;
        int order = pCell.visibleIndex + 1;
        UserData.PackState state = DataManager.GetPackState(packId);
        // A locked pack, or one with no state, gets -1, so order 1 fails both order <= -1 and
        // order <= 0 and every row stays locked. With 2 shapes done, rows 1 and 2 show Done, row 3
        // shows Play, and row 4 and later are locked.
        int nCompleted = state != null && state.canOpen ? state.nCompletedShape : -1;
        bool isDone = order <= nCompleted;
        bool isPlayable = order <= nCompleted + 1;

        ((MenuScrollCell)pCell).Setup(string.Empty + order,
            isDone ? "Done" : isPlayable ? "Play" : string.Empty,
            PackResourceLoader.GetPackIconSprite(packId),
            PackResourceLoader.GetPackColor(packId),
            isPlayable ? () => PlayShape(packId, shapeId) : (UnityEngine.Events.UnityAction)null);
    }

    private void PlayShape(int packId, int shapeId)
    {
        GameScreenController.InGameSetupData setup = new GameScreenController.InGameSetupData();
        setup.packId = packId;
        setup.shapeId = shapeId;
        // Only the pack and shape ids are passed on, serialized as JSON in the jsonData argument.
        GameLoadManager.Instance.ChangeScene(GameScreenController.GetSceneName, jsonData: JsonUtility.ToJson(setup));
    }
}

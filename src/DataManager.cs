/*
 * Routes static calls to one persistent instance that holds the MasterData configuration and the
 * player's UserData. Pack shapes are loaded lazily: any call that needs them first runs
 * CheckPackLoaded, which asks the PackDataLoader for the pack JSON when the pack has no shapes and
 * stores the result in MasterData. Every change to user data is followed by SaveUserData, which
 * writes the whole UserData as JSON to PlayerPrefs; LoadUserData reads it back or creates a fresh
 * profile. RefreshData unlocks the next pack once the last unlocked one is fully completed.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataManager : MonoBehaviour
{
    // Singleton instance
    private static DataManager _Instance;

    public MasterData masterData;
    public UserData userData;

    [SerializeField] private PackDataLoader packLoader;

    [Header("Debug")]
    [SerializeField] private int packIdDebug = 1;

    private const string USER_DATA_KEY = "USER_DATA_KEY";

    public static DataManager Instance
    {
        get
        {
            // When the getter runs before any Awake, it finds the scene object and loads user data
            // itself, so a DataManager must exist in a loaded scene.
            if (_Instance == null) {
                _Instance = FindObjectOfType<DataManager>();
                _Instance.LoadUserData();
            }
            return _Instance;
        }
    }

    private void Awake()
    {
        // The _Instance == this case covers an Awake that runs after the getter already found this
        // object: the object is kept and LoadUserData runs a second time.
        if(_Instance == null || _Instance == this) {
            _Instance = this;
            LoadUserData();
            DontDestroyOnLoad(gameObject);
        } else {
            DestroyImmediate(gameObject);
        }
    }

    public static PackData GetPackShortData(int packId)
    {
        // No load check is made here, so the returned pack may have no shapes yet. An unknown id
        // returns the first pack.
        return I_MasterData.GetPackData(packId);
    }

    public static PackData GetPackData(int packId)
    {
        Instance.CheckPackLoaded(packId);
        return I_MasterData.GetPackData(packId);
    }

    public static int GetChestLevelExp(int pLevel)
    {
        return I_MasterData.GetChestLevelExp(pLevel);
    }

    public static int GetBonusLevelCoin(int pLevel)
    {
        return I_MasterData.GetChestLevelCoin(pLevel);
    }

    public static ShapeData GetShapeData(int packId, int shapeId)
    {
        Instance.CheckPackLoaded(packId);
        return I_MasterData.GetShapeData(packId, shapeId);
    }

    public static ShapeData GetNextShapeOfShape(int packId, int shapeId)
    {
        Instance.CheckPackLoaded(packId);
        return I_MasterData.GetNextShapeOfShape(packId, shapeId);
    }

    public static bool IsLastShapeOfPack(int packId, int shapeId)
    {
        Instance.CheckPackLoaded(packId);
        return I_MasterData.IsLastShapeOfPack(packId, shapeId);
    }

    private void CheckPackLoaded(int packId)
    {
        // IsLoadedPack is true only for a pack with at least one shape, so an empty pack is
        // reloaded on every call. An unknown id resolves to the first pack, so no load happens
        // when that pack is already loaded.
        if (!masterData.IsLoadedPack(packId))
        {
            var packData = packLoader.LoadData(packId);
            // SetupPackData replaces the entry with the same id or appends a new one.
            masterData.SetupPackData(packId, packData);
        }
    }

    #region RANDOM COIN
    public static int randomBonusCoin => I_MasterData.randomBonusCoin;
    #endregion
    #region MASTER DATA INTERFACE
    private static MasterData I_MasterData => Instance.masterData;
    #endregion

    #region USER DATA INTERFACE
    public static UserData.PackState GetPackState(int packId)
    {
        return I_UserData.GetPackState(packId);
    }

    public static void UnlockPack(int packId)
    {
        I_UserData.UnlockPack(packId);
        Instance.SaveUserData();
    }

    public static void CompleteShape(int packId, int shapeId)
    {
        I_UserData.CompletedShape(packId, shapeId);
        Instance.SaveUserData();
    }

    public static void ReceiveChestCoin(int bonusCoin)
    {
        I_UserData.ReceiveBonusCoin(bonusCoin);
        Instance.SaveUserData();
    }

    public static void ReceiveRewardedCoin()
    {
        I_UserData.ReceiveBonusCoin(I_MasterData.rewardedVideoCoin);
        Instance.SaveUserData();
    }

    public static void ReceiveRandomCoin(int nCoin)
    {
        I_UserData.ReceiveBonusCoin(nCoin);
        Instance.SaveUserData();
    }

    public static bool UseCoin(int pCoin)
    {
        // The data is saved even when the purchase fails and nothing changed.
        var result = I_UserData.UseCoin(pCoin);
        Instance.SaveUserData();
        return result;
    }

    public static bool UseCoinToHint()
    {
        return UseCoin(hintCost);
    }

    public static void ChestLevelUp()
    {
        I_UserData.ChestLevelUp();
        Instance.SaveUserData();
    }

    public static void ReceiveExp(int pExp)
    {
        I_UserData.ReceivedExp(pExp);
        Instance.SaveUserData();
    }

    private static UserData I_UserData => Instance.userData;
    #endregion

    #region INFOR INTERFACE
    public static int coin => I_UserData.coin;
    /// <summary>
    /// The chest level is stored zero-based and shown one-based: a stored 0 shows level 1.
    /// chestCoin and chestProgressPercent subtract 1 to index the master tables.
    /// </summary>
    public static int chestLevel => I_UserData.chestLevel + 1;
    public static int chestCoin => I_MasterData.GetChestLevelCoin(chestLevel - 1);
    public static int chestProgress => I_UserData.currentChestProgress;
    public static float chestProgressPercent
    {
        get
        {
            // Example: progress 30 with a table entry of 120 gives 0.25.
            return (float)chestProgress / GetChestLevelExp(chestLevel - 1);
        }
    }
    public static int hintCost => I_MasterData.hintCost;
    public static bool hintAvailable => coin >= hintCost;
    #endregion
    #region USER DATA
    [ContextMenu("Save User Data")]
    private void SaveUserData()
    {
        var jsonUserData = LitJson.JsonMapper.ToJson(userData);
        PlayerPrefs.SetString(USER_DATA_KEY, jsonUserData);
        PlayerPrefs.Save();
    }

    [ContextMenu("Load User Data")]
    private void LoadUserData()
    {
        var jsonData = PlayerPrefs.GetString(USER_DATA_KEY, string.Empty);
        bool isParsed = false;
        if (!string.IsNullOrEmpty(jsonData))
        {
            try
            {
                // If parsing fails, the error is logged and the fresh profile below is saved over
                // the stored text.
                userData = LitJson.JsonMapper.ToObject<UserData>(jsonData);
                isParsed = true;
            }catch(System.Exception ex)
            {
                Debug.LogError("Load Data error: " + ex.Message);
            }
        }
        if (!isParsed)
        {
            // A new profile gets pack 1 unlocked and 100 coins, and it is saved at once so the key
            // exists on the next load.
            userData = new UserData();
            // unlock 1st pack
            userData.UnlockPack(1);

            userData.coin = 100;

            SaveUserData();
        }
    }
    #endregion
    public static int RefreshData()
    {
        return Instance.CheckUnlockNewPack();
    }
    public int CheckUnlockNewPack()
    {
        // The order of masterData.packDatas defines the unlock order.
        var listPackData = this.masterData.packDatas;
        var lastUnlockPackIndex = -1;
        
        // checking packs are unlocked
        for(int i = 0; i < listPackData.Count; i++)
        {
            var packData = listPackData[i];
            if(userData.IsPackUnlocked(packData.packId))
            {
                lastUnlockPackIndex = i;
            }
            else
            {
                break;
            }
        }

        // check complete last pack
        if (lastUnlockPackIndex >= 0 && lastUnlockPackIndex < listPackData.Count - 1)
        {
            var currentPackId = listPackData[lastUnlockPackIndex].packId;
            var packState = GetPackState(currentPackId);
            // GetPackData loads the pack's shapes here, so nShape is the real shape count.
            var packData = GetPackData(currentPackId);
            // Example: packs 1, 2 and 3 with 1 and 2 unlocked; if pack 2 has 10 shapes and 10 are
            // completed, pack 3 is unlocked and 3 is returned. Otherwise the method returns -1.
            if(packState.nCompletedShape == packData.nShape)
            {
                userData.UnlockPack(listPackData[lastUnlockPackIndex + 1].packId);
                SaveUserData();
                return listPackData[lastUnlockPackIndex + 1].packId;
            }   
        }

        return -1;
    }


    [ContextMenu("Print master Data")]
    private void PrintJsonData()
    {
        string jsonMasterData = string.Empty;
        Debug.LogError("MasterData: " + jsonMasterData);
        // Serializes masterData, parses that JSON back and serializes it again, logging each step
        // so the two outputs can be compared.
        jsonMasterData = JsonUtility.ToJson(masterData);
        Debug.LogError("MasterData: JsonUtility: " + jsonMasterData);

        var testMasterData = JsonUtility.FromJson<MasterData>(jsonMasterData);
        jsonMasterData = JsonUtility.ToJson(testMasterData);
        Debug.LogError("Test MasterData: JsonUtility: " + jsonMasterData);
    }


    [ContextMenu("Completed Debug Pack")]
    private void CompletedDebugPack()
    {
        // Each CompleteShape call saves on its own, so the data is written once per shape.
        UnlockPack(this.packIdDebug);
        var packData = GetPackData(this.packIdDebug);
        foreach (var shapeData in packData.shapeDatas)
        {
            CompleteShape(this.packIdDebug, shapeData.shapeId);
        }
    }

    [ContextMenu("ClearShapeDataOnMasterData")]
    private void ClearShapeDataOnMasterData()
    {
        foreach(var packData in this.masterData.packDatas)
        {
            // Every pack is emptied, so the next CheckPackLoaded reloads its shapes from the
            // loader.
            packData.shapeDatas = new List<ShapeData>();
        }
    }
}

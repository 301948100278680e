/*
 * Maps pack ids to JSON text assets set in the inspector and parses them with JsonUtility on
 * request. The last parsed pack is kept in curPackData, and the context menu commands load and log
 * a pack from the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class PackDataLoader : MonoBehaviour
{
    [Header("--------- Debug ---------")]
    [SerializeField] private PackData curPackData;
    [SerializeField] private TextAsset debugAsset;
    [SerializeField] private int debugPackId;
    
    [Header("Setup resource")]
    [SerializeField] private List<PackAssetPair> packAssets = new List<PackAssetPair>();

    [System.Serializable]
    public class PackAssetPair
    {
        public int packId;
        public TextAsset textAsset;
    }

    public PackData LoadData(int packId)
    {
        var json = GetTextAsset(packId).text;
        // Each call parses a new PackData and overwrites curPackData with it.
        curPackData = JsonUtility.FromJson<PackData>(json);
        return curPackData;
    }

    private TextAsset GetTextAsset(int packId)
    {
        foreach(var packAsset in this.packAssets)
        {
            if (packAsset.packId == packId)
                return packAsset.textAsset;
        }
        // An unknown id falls back to the first asset, and an empty list throws.
        return packAssets[0].textAsset;
    }

    [ContextMenu("Load debug packId")]
    public void LoadDebugPackId()
    {
        LoadData(debugPackId);
    }

    [ContextMenu("Load debug asset")]
    public void LoadDebugAsset()
    {
        var json = debugAsset.text;
        curPackData = JsonUtility.FromJson<PackData>(json);
    }

    [ContextMenu("Log Current PackData json")]
    public void LogCurPackData()
    {
        string json = JsonUtility.ToJson(curPackData);
        Debug.LogError("Cur PackData: " + json);
    }
}

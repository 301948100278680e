/*
 * Holds the static game configuration: the ordered pack list, chest level tables and fixed coin
 * amounts. A lookup by a pack id that is not present falls back to the first pack, and shape
 * lookups delegate to PackData, which has its own first-shape fallback. The level tables clamp
 * out-of-range levels to their last entry.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[System.Serializable]
public class MasterData
{
    public List<PackData> packDatas = new List<PackData>();
    /// <summary>
    /// The index is the zero-based chest level, as it is for bonusLevelExps.
    /// </summary>
    public List<int> bonusLevelCoins = new List<int>();
    public List<int> bonusLevelExps = new List<int>();
    public int hintCost = 50;
    public int rewardedVideoCoin = 50;
    public int randomBonusCoin = 60;

    private PackData GetDefaultPackData()
    {
        if (packDatas.Count > 0)
        {
            return packDatas[0];
        }
        return null;
    }

    /// <summary>
    /// An unknown id returns packDatas[0], so a miss looks like the first pack; the result is null
    /// only when the list is empty.
    /// </summary>
    public PackData GetPackData(int packId)
    {
        foreach(var pData in packDatas)
        {
            if (pData.packId == packId)
                return pData;
        }

        if (packDatas.Count > 0)
        {
            return packDatas[0];
        }

        return null;
    }

    public bool IsLoadedPack(int packId)
    {
        var pack = this.GetPackData(packId);
        return pack != null && pack.nShape > 0;
    }

    public void SetupPackData(int packId, PackData pPackData)
    {
        var pIndex = -1;
        for(int i = 0; i < packDatas.Count; i++)
        {
            if (packDatas[i].packId == packId)
            {
                pIndex = i;
                break;
            }
        }
        if (pIndex >= 0)
        {
            // Replacing the entry in place keeps its position, so the pack order is unchanged.
            packDatas[pIndex] = pPackData;
        }
        else
        {
            packDatas.Add(pPackData);
        }
    }

    public ShapeData GetDefaultShapeData()
    {
        var pack = this.GetDefaultPackData();
        if (pack != null && pack.nShape > 0)
        {
            return pack.shapeDatas[0];
        }
        return null;
    }

    public ShapeData GetShapeData(int packId, int shapeId)
    {
        var pack = this.GetPackData(packId);
        if (pack != null)
        {
            return pack.GetShapeData(shapeId);
        }
        return null;
    }

    public ShapeData GetNextShapeOfShape(int packId, int shapeId)
    {
        var pack = this.GetPackData(packId);
        var shapeIndex = -1;
        for(int i = 0; i < pack.nShape; i++)
        {
            if (pack.shapeDatas[i].shapeId == shapeId)
            {
                shapeIndex = i;
                break;
            }
        }

        // A missing shape id or the last shape logs an error and returns null. Example: with
        // shapes 101, 102 and 103, id 103 is at index 2, which equals nShape - 1.
        if (shapeIndex >= 0 && shapeIndex < pack.nShape - 1)
        {
            return pack.shapeDatas[shapeIndex + 1];
        }

        Debug.LogError("Not exist shape after shape " + shapeId + "of pack " + pack.name);
        return null;
    }

    public bool IsLastShapeOfPack(int packId, int shapeId)
    {
        var pack = this.GetPackData(packId);
        if (pack != null && pack.shapeDatas.Count > 0)
        {
            // Only the final entry is compared, so an id that is not in the pack gives false.
            return pack.shapeDatas[pack.shapeDatas.Count - 1].shapeId == shapeId;
        }

        return false;
    }


    public int GetChestLevelExp(int level)
    {
        if (0 <= level && level < this.bonusLevelExps.Count)
        {
            return this.bonusLevelExps[level];
        }

        // Negative or too-large levels use the last entry: with the table [100, 200, 300], level 5
        // gives 300. An empty table throws ArgumentOutOfRangeException.
        return this.bonusLevelExps[this.bonusLevelExps.Count - 1];
    }

    public int GetChestLevelCoin(int level)
    {
        if (0 <= level && level < this.bonusLevelCoins.Count)
        {
            return this.bonusLevelCoins[level];
        }

        return this.bonusLevelCoins[this.bonusLevelCoins.Count - 1];
    }

}

/*
 * Player progress that DataManager saves as JSON: coins, a zero-based chest level with its
 * experience progress, and one PackState for each pack touched. Only UnlockPack creates pack
 * states, so completing a shape in a pack without a state is silently ignored. The methods only
 * change fields and leave saving to the caller.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserData
{
    // List packs
    public int coin;
    public int chestLevel;
    public int currentChestProgress;
    public List<PackState> listPacks = new List<PackState>();

    [System.Serializable]
    public class PackState
    {
        public int packId;
        public bool isUnlocked;
        /// <summary>
        /// This list is set only by UnlockPack or by loading saved JSON; a PackState built any
        /// other way starts with it null.
        /// </summary>
        public List<int> listCompletedShape;

        public void CompleteShape(int shapeId)
        {
            // Duplicates are ignored, so nCompletedShape counts distinct shapes, which DataManager
            // compares with the pack's shape count.
            if (listCompletedShape.IndexOf(shapeId) == -1)
            {
                listCompletedShape.Add(shapeId);
            }
        }

        /// <summary>
        /// A pack that is still locked can open once it has any completed shape.
        /// </summary>
        public bool canOpen => isUnlocked || listCompletedShape.Count > 0;
        public int nCompletedShape => listCompletedShape.Count;
    }

    public PackState GetPackState(int packId)
    {
        foreach(var pack in listPacks)
        {
            if (pack.packId == packId)
                return pack;
        }
        return null;
    }

    public void UnlockPack(int packId)
    {
        var ind = this.FindPackIndexInSavedList(packId);
        if (ind == -1)
        {
            var packState = new PackState();
            packState.packId = packId;
            packState.isUnlocked = true;
            packState.listCompletedShape = new List<int>();
            this.listPacks.Add(packState);
        }
        else
        {
            this.listPacks[ind].isUnlocked = true;
        }
    }

    public bool IsPackUnlocked(int packId)
    {
        var pack = this.GetPackState(packId);
        return pack != null && pack.isUnlocked;
    }

    public void CompletedShape(int packId, int shapeId)
    {
        var ind = this.FindPackIndexInSavedList(packId);
        if (ind >= 0)
        {
            this.listPacks[ind].CompleteShape(shapeId);
        }
    }

    public void ReceiveBonusCoin(int pCoin)
    {
        // Nothing limits the amount, so a negative value subtracts coins.
        this.coin += pCoin;
    }

    public bool CanUseCoin(int pCoin)
    {
        return this.coin >= pCoin;
    }

    public bool UseCoin(int pCoin)
    {
        // Example: with 40 coins a cost of 50 returns false and changes nothing; with exactly 50
        // coins it succeeds and leaves 0.
        if (this.coin >= pCoin)
        {
            this.coin -= pCoin;
            return true;
        }
        return false;
    }

    public void ChestLevelUp()
    {
        this.chestLevel += 1;
        // Progress resets to 0 on level up, so any experience above the level's requirement is
        // dropped.
        this.currentChestProgress = 0;
    }

    public void ReceivedExp(int pExp)
    {
        this.currentChestProgress += pExp;
    }

    private int FindPackIndexInSavedList(int packId)
    {
        for (int i = 0; i < this.listPacks.Count; i++)
        {
            if (this.listPacks[i].packId == packId)
                return i;
        }
        return -1;
    }
}

/*
 * Gives the game logic one object to talk to instead of four panels. It passes listener
 * registration on to the footer and the game-over panel, and passes state and display calls on to
 * the header, footer and game-over panel. It wires the header's settings button to open the pause
 * popup itself. It holds no state of its own, so every call goes straight through to the panel
 * that owns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValsarioGames
{
    /// <summary>
    /// The game screen's UI in one place: header, footer, game-over panel and pause popup.
    /// </summary>
    public class InGameUIController : MonoBehaviour
    {
        [SerializeField] private InGameHeader header;
        [SerializeField] private InGameFooter footer;
        [SerializeField] private InGameGameOver gameOver;
        [SerializeField] private InGamePausePopup pausePopup;

        void Start()
        {
            // The pause popup is opened here directly, so callers never register a settings
            // listener.
            header.AddSettingClickListener(OnSettingClick);
        }

        private void OnSettingClick()
        {
            pausePopup.OpenPopup();
        }

        public void AddHintClickListener(Action pListener)
        {
            footer.AddHintClickListener(pListener);
        }

        public void AddUndoClickListener(Action pListener)
        {
            footer.AddUndoClickListener(pListener);
        }

        public void AddRestartClickListener(Action pListener)
        {
            footer.AddRestartClickListener(pListener);
        }

        public void AddBackClickListener(Action pListener)
        {
            footer.AddBackClickListener(pListener);
        }

        public void AddRewardedVideoClickListener(Action pListener)
        {
            footer.AddRewardedVideoClickListener(pListener);
        }

        public void AddGameOverClosedListener(Action pListener)
        {
            gameOver.AddClosedListener(pListener);
        }

        public void AddReceiveChestCoinListener(Action<int, int> pListener)
        {
            gameOver.AddReceiveChestCoinListener(pListener);
        }

        public void AddReceiveRandomCoinListener(Action<int> pListener)
        {
            gameOver.AddReceiveRandomCoinListener(pListener);
        }

        /// <summary>
        /// Header info is set in one call: the pack name, the shape's place as shapeOrder of
        /// totalShape, the coin count and the pack's colour.
        /// </summary>
        public void SetupGameInfo(string packName, int shapeOrder, int totalShape, int nCoin, Color packColor)
        {
            header.SetupInfo(packName, shapeOrder, totalShape, nCoin, packColor);
        }

        /// <summary>
        /// Sets the header's count at once; the caller passes false, and a count that should fly in
        /// goes through CollectCoin instead.
        /// </summary>
        public void UpdateCoin(int nCoin, bool pAnimated)
        {
            header.UpdateCoinNumber(nCoin);
        }

        public void CollectCoin(int fromCoin, int toCoin)
        {
            header.CollectCoin(fromCoin, toCoin);
        }

        public void SetHintAvailable(bool isAvailable)
        {
            footer.SetHintAvaiable(isAvailable);
        }

        public void SetRewardVideoAvailable(bool isAvailable)
        {
            footer.SetRewardedVideoAvaiable(isAvailable);
        }

        public void HideHeaderAndFooter()
        {
            header.HideOverTop();
            footer.HideGroup();
        }

        /// <summary>
        /// The chest and coin values reach the game-over panel ahead of time; ShowGameOver does not
        /// pass them again.
        /// </summary>
        public void SetupGameOverState(float lastChestPercent, int chestLevel, int nCoin, int chestCoin, int randomBonusCoin)
        {
            gameOver.SetupState(lastChestPercent, chestLevel, nCoin, chestCoin, randomBonusCoin);
        }

        public void SetupGameOverShapePoint(List<RectTransform> points)
        {
            gameOver.SetupStar(points);
        }

        public void ShowGameOver(float reachPercent, bool isLastShapeOfPack)
        {
            // The panel is activated before ShowFinish runs. This matters if ShowFinish starts
            // coroutines, which Unity refuses on an inactive object.
            gameOver.gameObject.SetActive(true);
            gameOver.ShowFinish(reachPercent, isLastShapeOfPack);
        }
    }
}

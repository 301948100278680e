/*
 * Runs the end-of-level popup. SetupState stores the coin and chest values and primes the top and
 * center panels. ShowFinish then scales the top panel in and picks one of four flows, depending on
 * whether the chest bar filled and whether this is the last pack. Each flow shows buttons whose
 * handlers lead to chest coin collection, a rewarded video, or straight to DonePopup, which raises
 * the closed callback. Coin grants are reported through the chest-coin and random-coin callbacks.
 * SetupState must run before ShowFinish because the flows read the values it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lunar;
using Lunar.Ads;

public class InGameGameOver : MonoBehaviour
{
    /// <summary>
    /// Multiplier on chestCoin when the chest-flow rewarded video reports a reward, e.g. chestCoin
    /// 50 adds 100 coins instead of 50.
    /// </summary>
    private const int REWARD_MULTI_COIN_RATE = 2;
    private Action OnClosedListener;
    private Action<int, int> OnReceiveChestCoinListener;
    private Action<int> OnReceiveRandomCoinListener;

    [SerializeField] private InGameGameOverAudio mAudio;
    [SerializeField] private InGameGameOverTop top;
    [SerializeField] private InGameGameOverChestGroup center;
    [SerializeField] private InGamePackCompleted completedEffect;
    [SerializeField] private Image fogBg;

    [Header("Bot button")]
    [SerializeField] private Button playBtn;
    [SerializeField] private Button claimBtn;
    [SerializeField] private Button playrewardedVideoX2Btn;
    [SerializeField] private Button claimTextBtn;
    [SerializeField] private Button playRewardedVideoCoinBtn;
    [SerializeField] private Button nothanksBtn;

    [Header("Debug")]
    [SerializeField] private int coin;
    [SerializeField] private int chestCoin;
    [SerializeField] private float lastChestPercent;
    [SerializeField] private int randomBonusCoin;

    public void AddClosedListener(Action pListener)
    {
        // Removing before adding means registering the same delegate twice still leaves a single
        // subscription, so it is not invoked twice.
        OnClosedListener -= pListener;
        OnClosedListener += pListener;
    }
    public void AddReceiveChestCoinListener(Action<int, int> pListener)
    {
        OnReceiveChestCoinListener -= pListener;
        OnReceiveChestCoinListener += pListener;
    }
    public void AddReceiveRandomCoinListener(Action<int> pListener)
    {
        OnReceiveRandomCoinListener -= pListener;
        OnReceiveRandomCoinListener += pListener;
    }

    /// <summary>
    /// randomBonusCoin is only paid out in the rewarded random-coin flow of ShowFinishNormal; other
    /// flows pay chestCoin.
    /// </summary>
    public void SetupState(float lastChestPercent, int chestLevel, int coin, int chestCoin, int randomBonusCoin = 60)
    {
        this.coin = coin;
        this.chestCoin = chestCoin;
        this.lastChestPercent = lastChestPercent;
        this.randomBonusCoin = randomBonusCoin;

        top.SetupChestLevelState(chestLevel, lastChestPercent);
        center.SetupState(coin, chestCoin);
    }

    public void SetupStar(List<RectTransform> points)
    {
        top.SetupStar(points);
    }

    /// <summary>
    /// reachPercent is compared against 1, so a value of 1 or more counts as a filled chest bar.
    /// </summary>
    public void ShowFinish(float reachPercent, bool isLastPack)
    {
        top.gameObject.SetActive(true);
        top.transform.localScale = Vector3.one * 0.01f;
        // The branch runs only after the 0.35 s scale-in that starts after a 0.25 s delay, so
        // flows begin about 0.6 s after the call.
        top.transform.DOScale(1, 0.35f).SetDelay(0.25f).SetEase(Ease.OutBack)
            .OnComplete(() =>
        {
            // Four cases: unfilled and last pack fills the bar then shows the pack screen;
            // unfilled otherwise goes to the normal flow; filled and last pack runs the chest flow
            // then the pack screen; filled otherwise runs the chest flow alone.
            if (reachPercent < 1)
            {
                if (isLastPack)
                {
                    Debug.LogError("finish pack and not complete chest");
                    top.Fill(lastChestPercent, reachPercent, () =>
                    {
                        ShowFinishPack();
                    });
                }
                else
                {
                    Debug.LogError("finish normal");
                    ShowFinishNormal(lastChestPercent, reachPercent);
                }
            }
            else
            {
                if (isLastPack)
                {
                    Debug.LogError("finish pack and complete chest");
                    top.Fill(lastChestPercent, reachPercent, ShowFinishUnlockChestAndFinishPack);
                }
                else
                {
                    Debug.LogError("complete chest and in processing pack");
                    top.Fill(lastChestPercent, reachPercent, ShowFinishUnlockChest);
                }
            }
        });
    }

    private void ShowFinishNormal(float lastPercent, float curPercent)
    {
        // The bar is only animated when progress grew; equal or lower values leave it as set up.
        if (lastPercent < curPercent)
        {
            top.Fill(lastPercent, curPercent, null);
        }

        // This listener is attached in every case, though playBtn is shown only in cases 0 and 2.
        playBtn.onClick.AddListener(DonePopup);
        // Options 0 and 2 are always present and 1 is added only when a rewarded video is ready
        // and the roll beats random_bonus_rate, then one is picked uniformly: with option 1 each
        // has a 1 in 3 chance, without it 0 and 2 each have 1 in 2.
        List<int> listBtn = new List<int>();
        listBtn.Add(0);
        if (AdsController.Instance.IsRewardedVideoAvailable()
            && UnityEngine.Random.Range(0f, 1f) < AdsDataLoader.Instance.random_bonus_rate)
        {
            listBtn.Add(1);
        }
        listBtn.Add(2);
        switch (listBtn[UnityEngine.Random.Range(0, listBtn.Count)])
        {
            case 0: // default interstitial
                ShowBtn(playBtn);
                AdsController.Instance.ShowInterstitialAds();
                break;
            case 1: // watch ads
                ShowRewardedVideoRandomCoin();
                break;
            case 2: // default native
            default:
                ShowBtn(playBtn);
                AdsController.Instance.ShowNativeAds();
                break;
        }
    }

    /// <summary>
    /// fadeFogBg is false when the chest flow has already faded the fog in.
    /// </summary>
    private void ShowFinishPack(bool fadeFogBg = true)
    {
        if (fadeFogBg)
            FadeFogBg();
        // The fog may already be faded when the chest flow called this, which is why fading is
        // optional.
        completedEffect.ShowPackCompleted(0.25f);
        mAudio.OnPackCompleted();
        ShowBtn(playBtn);
        playBtn.onClick.AddListener(DonePopup);
    }

    private void ShowFinishUnlockChest()
    {
        DoShowFinishUnlockChest(DonePopup);
    }

    /// <summary>
    /// Coins slide in and the fog fades at once while the chest travels to the center; buttons
    /// appear only when the chest arrives and opens. callback runs after the coin counter finishes
    /// counting up.
    /// </summary>
    private void DoShowFinishUnlockChest(Action callback)
    {
        center.gameObject.SetActive(true);
        center.MoveCoinIn(0.5f);

        top.MoveChestToCenter(center.transform, 0.5f, () =>
        {
            center.ShowOpenChest();
            if (AdsController.Instance.IsRewardedVideoAvailable())
            {
                // The plain claim option appears 1 s after the x2 video button.
                ShowBtn(claimTextBtn, 1);
                ShowBtn(playrewardedVideoX2Btn);
                claimTextBtn.onClick.AddListener(() =>
                {
                    // Both buttons are disabled first, so neither can start a second collection.
                    DisableFinishChestBtn();
                    center.CollectCoin(coin, coin + chestCoin, callback);
                    ReceiveChestCoin(1);
                });
                playrewardedVideoX2Btn.onClick.AddListener(() =>
                {
                    DisableFinishChestBtn();
                    AnalyticsUtils.LogEvent(AnalyticsUtils.Event.ShowRewardedVideoX2);
                    AdsController.Instance.PlayRewardedVideoAds((rewarded) =>
                    {
                        // A skipped or failed video still pays the base amount, since multi falls
                        // back to 1.
                        int multi = rewarded ? REWARD_MULTI_COIN_RATE : 1;
                        center.CollectCoin(coin, coin + chestCoin * multi, callback);
                        ReceiveChestCoin(multi);
                    });
                });
            }
            else
            {
                ShowBtn(claimBtn);
                claimBtn.onClick.AddListener(() =>
                {
                    // Only claimBtn is shown in this branch, so only it needs disabling.
                    claimBtn.interactable = false;
                    center.CollectCoin(coin, coin + chestCoin, callback);
                    ReceiveChestCoin(1);
                });
            }
        });
        FadeFogBg();
    }

    private void DisableFinishChestBtn()
    {
        claimTextBtn.interactable = false;
        playrewardedVideoX2Btn.interactable = false;
    }

    /// <summary>
    /// Offers an optional video for randomBonusCoin; both paths end in DonePopup, with coins only
    /// when the video reports a reward.
    /// </summary>
    private void ShowRewardedVideoRandomCoin()
    {
        ShowBtn(playRewardedVideoCoinBtn);
        ShowBtn(nothanksBtn, 1);
        playRewardedVideoCoinBtn.onClick.AddListener(() =>
        {
            DisableVideoRandomCoinBtn();
            AnalyticsUtils.LogEvent(AnalyticsUtils.Event.ShowRewardedVideoNormal);
            AdsController.Instance.PlayRewardedVideoAds((rewarded) =>
            {
                if (rewarded)
                {
                    center.gameObject.SetActive(true);
                    // The center panel was hidden in this flow, so the coin status is snapped into
                    // place rather than slid in.
                    center.MoveCoinIn(0.15f, true);
                    center.CollectCoin(coin, coin + randomBonusCoin, DonePopup);
                    ReceiveRandomCoin();
                }
                else
                {
                    DonePopup();
                }
            });
        });
        nothanksBtn.onClick.AddListener(() =>
        {
            DisableVideoRandomCoinBtn();
            DonePopup();
        });
    }

    private void DisableVideoRandomCoinBtn()
    {
        playRewardedVideoCoinBtn.interactable = false;
        nothanksBtn.interactable = false;
    }

    /// <summary>
    /// Runs the chest collection first and then the pack screen, passing false because
    /// DoShowFinishUnlockChest already faded the fog in.
    /// </summary>
    private void ShowFinishUnlockChestAndFinishPack()
    {
        DoShowFinishUnlockChest(() =>
        {
            // Hides the chest panel and claim buttons before the pack screen so they do not overlap
            // it.
            center.gameObject.SetActive(false);
            claimBtn.gameObject.SetActive(false);
            claimTextBtn.gameObject.SetActive(false);
            playrewardedVideoX2Btn.gameObject.SetActive(false);
            ShowFinishPack(false);
        });
    }
    private AdsController adsController { get { return AdsController.Instance; } }

    #region ANIM
    private void FadeFogBg(float duration = 0.25f)
    {
        // Each call restarts the fog from alpha 0 and fades it to 0.894.
        fogBg.gameObject.SetActive(true);
        SetImageAlpha(fogBg, 0);
        fogBg.DOFade(0.894f, duration);
    }
    private void SetImageAlpha(Image img, float pAlpha)
    {
        Color imgColor = img.color;
        imgColor.a = pAlpha;
        img.color = imgColor;
    }
    /// <summary>
    /// A positive delay uses a coroutine, so this object must be active for delayed buttons to
    /// appear.
    /// </summary>
    private void ShowBtn(Button btn, float delay = 0)
    {
        if (delay > 0)
        {
            StartCoroutine(DelayToShowBtn(btn, delay));
        }
        else
        {
            DoShowBtn(btn);
        }
    }

    private IEnumerator DelayToShowBtn(Button btn, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        DoShowBtn(btn);
    }

    private void DoShowBtn(Button btn)
    {
        btn.gameObject.SetActive(true);
        btn.transform.localScale = Vector3.one * 0.01f;
        // Buttons pop in from 1% scale to full size over 0.18 s.
        btn.transform.DOScale(1, 0.18f);
    }
    #endregion

    #region ACTION
    private void DonePopup()
    {
        // Only playBtn is disabled here; every other button disables itself in its own handler
        // before reaching this.
        playBtn.interactable = false;
        if (OnClosedListener != null)
        {
            OnClosedListener();
        }
    }
    private void ReceiveChestCoin(int multi)
    {
        if (OnReceiveChestCoinListener != null)
        {
            // The base amount and multiplier are passed separately, so the listener computes the
            // total itself.
            OnReceiveChestCoinListener(chestCoin, multi);
        }
    }
    private void ReceiveRandomCoin()
    {
        if (OnReceiveRandomCoinListener != null)
        {
            OnReceiveRandomCoinListener(randomBonusCoin);
        }
    }
    #endregion
}

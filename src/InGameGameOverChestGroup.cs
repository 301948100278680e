/*
 * Drives the popup's center panel: it shows the coin total and chest reward, slides the coin
 * status in, opens the chest and plays the coin-collect animation. CollectCoin spawns 7 to 14 coin
 * images that fly along curved paths to the coin status, each notifying it on arrival. Once the
 * first coin lands, the shown total counts up to the end value and the callback runs. SetupState
 * should run first so the starting total and reward text match the collection.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameGameOverChestGroup : MonoBehaviour
{
    private const string CHEST_COIN_TEXT_FORMAT = "+{0}";

    [SerializeField] private InGameGameOverAudio mAudio;
    [SerializeField] private InGameCoinStatus coinStatus;
    [SerializeField] private RectTransform openedChest;
    [SerializeField] private RectTransform chestCoinGroup;
    [SerializeField] private RectTransform coinPrefab;
    [SerializeField] private RectTransform coinRoot;
    [SerializeField] private Text chestCoinText;

    [Header("Debug")]
    [SerializeField] private List<RectTransform> coins = new List<RectTransform>();

    public void SetupState(int pCoin, int pChestCoin)
    {
        coinStatus.SetCoinNumber(pCoin);
        chestCoinText.text = string.Format(CHEST_COIN_TEXT_FORMAT, pChestCoin);
    }

    /// <summary>
    /// Slides the coin status from x 0 to x -20 with an accelerating ease; immediate jumps straight
    /// to -20.
    /// </summary>
    public void MoveCoinIn(float duration, bool immediate = false)
    {
        coinStatus.gameObject.SetActive(true);
        RectTransform rtf = coinStatus.GetComponent<RectTransform>();
        if (immediate)
        {
            Vector2 pos = rtf.anchoredPosition;
            pos.x = -20;
            rtf.anchoredPosition = pos;
        }
        else
        {
            DOTween.To(() => 0, (f) =>
            {
                Vector2 pos = rtf.anchoredPosition;
                pos.x = f;
                rtf.anchoredPosition = pos;
            }, -20, duration).SetEase(Ease.InQuad);
        }
    }

    public void ShowOpenChest()
    {
        openedChest.gameObject.SetActive(true);
        openedChest.DOScaleY(1, 0.15f).SetEase(Ease.OutQuad);
    }

    public void CollectCoin(int startCoin, int nextCoin, Action callback)
    {
        Debug.LogError("Collect Coin: from " + startCoin + " to " + nextCoin);
        StartCoroutine(DoCollectCoin(startCoin, nextCoin, callback));

        // The reward label hides at once while the coins start flying.
        chestCoinGroup.gameObject.SetActive(false);
    }

    private IEnumerator DoCollectCoin(int startCoin, int nextCoin, Action callback)
    {
        // The integer Range excludes its maximum, giving 7 to 14 coins.
        int nCoin = UnityEngine.Random.Range(7, 15);
        Vector3 targetCoinPos = coinStatus.coinPos;
        // Durations fall in 1 to 1.5, so min starting at 2 and max at 1 guarantees the first coin
        // sets both.
        float minDuration = 2;
        float maxDuration = 1;

        for (int i = 0; i < nCoin; i++)
        {
            RectTransform coin = Instantiate(coinPrefab);
            coin.SetParent(coinRoot);
            coin.localScale = Vector3.one;
            coin.localRotation = Quaternion.identity;

            Vector2 coinPos = new Vector2(
                UnityEngine.Random.Range(-120f, 120f),
                UnityEngine.Random.Range(-120f, 120f)
                );
            coin.anchoredPosition = coinPos;
            float duration = UnityEngine.Random.Range(1f, 1.5f);
            minDuration = Mathf.Min(minDuration, duration);
            maxDuration = Mathf.Max(maxDuration, duration);
            MoveCoin(coin, targetCoinPos, duration);

            coins.Add(coin);
        }

        // The two waits add up to minDuration, the moment the earliest coin lands, with the sound
        // played at 75% of it.
        yield return new WaitForSeconds(minDuration * 0.75f);
        mAudio.OnCoinCollect();
        yield return new WaitForSeconds(minDuration * 0.25f);

        // Counting lasts until shortly after the last coin lands, e.g. min 1.1 and max 1.4 give
        // 0.3 + 0.15 = 0.45 s.
        float increaseDuration = maxDuration - minDuration + 0.15f;
        DOTween
            .To(() => { return startCoin; },
                (n) => { coinStatus.SetCoinNumber(n); },
            nextCoin, increaseDuration)
            .OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        })
        ;
    }

    /// <summary>
    /// Moves the coin along a quadratic Bezier curve built from nested lerps between start, a
    /// random control point and target.
    /// </summary>
    private void MoveCoin(RectTransform coin, Vector3 target, float duration)
    {
        Vector3 startPoint = coin.position;
        Vector3 vToTarget = target - startPoint;
        // Rotating the direction 90° in the xy plane bends the path sideways by up to 1.2 times
        // the distance.
        Vector3 perpendicularVToTarget = new Vector3(-vToTarget.y, vToTarget.x, vToTarget.z);
        Vector3 midPoint = startPoint
            + perpendicularVToTarget * UnityEngine.Random.Range(0f, 1.2f)
            + vToTarget * UnityEngine.Random.Range(0f, 0.5f);
        DOTween.To(() => 0f, (f) =>
        {
            Vector2 pos1 = Vector3.Lerp(startPoint, midPoint, f);
            Vector3 pos2 = Vector3.Lerp(midPoint, target, f);
            coin.position = Vector3.Lerp(pos1, pos2, f);
        }, 1, duration)
        .OnComplete(() =>
        {
            ReachTarget();
            // After arrival the coin fades and grows over 0.1 s, then is deactivated but not
            // destroyed and stays in coins.
            coin.GetComponent<Image>().DOFade(0, 0.1f);
            coin.DOScale(1.5f, 0.1f).OnComplete(()=> {
                coin.gameObject.SetActive(false);
            });
        });
    }

    private void ReachTarget()
    {
        coinStatus.CoinCollect();
    }
}

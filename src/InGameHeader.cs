/*
 * Drives the level header: SetupInfo fills in the title, progress and coin count and tints the
 * background, and CollectCoin spawns a burst of coins that fly on curves to the coin icon. Each
 * arriving coin punches the icon, fades and is deactivated, while a timed sound and a counting
 * tween move the shown number from the old total to the new one. HideOverTop slides the header up
 * and deactivates it.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InGameHeader : MonoBehaviour
{
    /// <summary>
    /// Title, then shape order over total; title "Level" with 3 and 12 gives "Level 3/12".
    /// </summary>
    private const string LEVEL_TEXT_FORMAT = "{0} {1}/{2}";

    [SerializeField]
    private Text levelText;

    [SerializeField]
    private InGameCoinStatus coinStatus;

    [SerializeField]
    private RectTransform coinPrefab;

    [SerializeField]
    private RectTransform coinRoot;

    [SerializeField]
    private Button settingBtn;

    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip coinCollectSE;

    [Header("Debug")]
    [SerializeField]
    private List<RectTransform> coins;

    /// <summary>
    /// Listeners go straight onto the button, so adding one twice runs it twice per click.
    /// </summary>
    public void AddSettingClickListener(UnityAction pListener)
    {
        settingBtn.onClick.AddListener(pListener);
    }

    public void SetupInfo(string title, int shapeOrder, int totalShape, int nCoin, Color themeColor)
    {
        levelText.text = string.Format(LEVEL_TEXT_FORMAT, title, shapeOrder, totalShape);
        coinStatus.SetCoinNumber(nCoin);
        GetComponent<Image>().color = themeColor;
    }

    public void UpdateCoinNumber(int pCoinNumber)
    {
        coinStatus.SetCoinNumber(pCoinNumber);
    }

    public void CollectCoin(int curCoin, int nextCoin)
    {
        StartCoroutine(DoCollectCoin(curCoin, nextCoin));
    }

    private IEnumerator DoCollectCoin(int startCoin, int nextCoin)
    {
        // The integer Range excludes the upper bound, giving 5 to 9 coins.
        var nCoin = Random.Range(5, 10);
        var targetCoinPos = coinStatus.coinPos;

        // Seeded outside the 1 to 1.5 s flight range so the first coin sets both.
        var minDuration = 2f;
        var maxDuration = 1f;

        for (int i = 0; i < nCoin; i++)
        {
            var newCoin = Instantiate(coinPrefab);
            newCoin.SetParent(coinRoot);
            newCoin.localScale = Vector3.one;
            newCoin.localRotation = Quaternion.identity;

            // Random offset inside a 240-unit square around coinRoot's anchor.
            var startPoint = new Vector2(Random.Range(-120f, 120f), Random.Range(-120f, 120f));
            newCoin.anchoredPosition = startPoint;

            var duration = Random.Range(1f, 1.5f);
            minDuration = Mathf.Min(minDuration, duration);
            maxDuration = Mathf.Max(maxDuration, duration);
            MoveCoin(newCoin, targetCoinPos, duration);

            coins.Add(newCoin);
        }

        // The sound plays at 75% of the shortest flight, and the count starts as that coin lands;
        // with min 1.1 and max 1.4 the sound plays at 0.825 s and the number rises over 0.45 s.
        yield return new WaitForSeconds(minDuration * .75f);
        AudioManager.PlaySound(audioSource, coinCollectSE, true);
        yield return new WaitForSeconds(minDuration * .25f);

        var increaseDuration = maxDuration - minDuration + .15f;

        DOTween.To(() => { return startCoin; }, (n) => { coinStatus.SetCoinNumber(n); }, nextCoin, increaseDuration);
    }

    private void MoveCoin(RectTransform coin, Vector3 target, float duration)
    {
        // Read after DoCollectCoin set anchoredPosition, so the curve starts at the spawn point.
        var startPoint = coin.position;
        var vToTarget = target - startPoint;
        var perpendicularVToTarget = new Vector3(-vToTarget.y, vToTarget.x, vToTarget.z);
        // The curve's control point is this offset from startPoint.
        var midPoint = startPoint + perpendicularVToTarget * Random.Range(0f, 1.2f) + vToTarget * Random.Range(0f, .5f);

        DOTween.To(() => { return 0f; },
            (f) =>
            {
                Vector2 bezier1 = Vector3.Lerp(startPoint, midPoint, f);
                var bezier2 = Vector3.Lerp(midPoint, target, f);

                coin.position = Vector3.Lerp(bezier1, bezier2, f);
            }, 1f, duration).OnComplete(() =>
            {
                // The coin is deactivated rather than destroyed and stays in coins.
                ReachTarget();
                coin.GetComponent<Image>().DOFade(0f, .1f);
                coin.DOScale(1.5f, .1f).OnComplete(() =>
                {
                    coin.gameObject.SetActive(false);
                });
            });
    }

    private void ReachTarget()
    {
        coinStatus.CoinCollect();
    }

    public void HideOverTop(float duration = .25f)
    {
        var rect = GetComponent<RectTransform>();

        // Always tweens y from 0 to 120, whatever the current position.
        DOTween.To(
            () => { return 0f; },
            f =>
            {
                var pos = rect.anchoredPosition;
                pos.y = f;
                rect.anchoredPosition = pos;
            }, 120f, duration).SetEase(Ease.InQuad).OnComplete(() => gameObject.SetActive(false));
    }
}

/*
 * Runs the level-end reward panel: SetupStar makes one hidden mini star per given point, and
 * SetupChestLevelState shows the chest level, the current fill and a random praise word. Fill
 * flies the mini stars on curved paths into the main star while the progress bar tweens from start
 * to end, and a bar that ends full bumps the shown level. MoveChestToCenter carries the chest on a
 * curve to centerPos, wobbles it, plays the open sound and squashes it before calling back.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameGameOverTop : MonoBehaviour
{
    private string[] PRAISE_TEXT_LIST = { "Wonderful!", "Brilliant!", "Excellent!", "Sensational!", "Amazing!", "Incredible!", "Great!", "Wonderful!", "Super!", "Fantastic!" };

    [SerializeField]
    private InGameGameOverAudio mAudio;

    [SerializeField]
    private Text praiseText;

    [SerializeField]
    private Image percent;

    [SerializeField]
    private Image chest;

    [SerializeField]
    private Text chestLevel;

    [SerializeField]
    private RectTransform centerPos;

    [SerializeField]
    private Image star;

    [SerializeField]
    private RectTransform miniStarRoot;

    [SerializeField]
    private RectTransform miniStarPrefab;

    [Header("Debug")]
    [SerializeField]
    private List<RectTransform> starPoints;

    [SerializeField]
    private List<RectTransform> miniStars = new List<RectTransform>();

    /// <summary>
    /// Shown chest level; SetupChestLevelState sets it, and a fill ending at exactly 1 increments
    /// it.
    /// </summary>
    private int level = 1;

    public void SetupStar(List<RectTransform> points)
    {
        starPoints = points;

        // Fill pairs miniStars[i] with starPoints[i], so both lists share order; each star stays
        // hidden until MoveStar activates it.
        for (int i = 0; i < points.Count; i++)
        {
            var newMiniStar = Instantiate(miniStarPrefab);
            newMiniStar.SetParent(miniStarRoot);
            newMiniStar.localScale = Vector3.one;
            newMiniStar.localRotation = Quaternion.identity;
            newMiniStar.position = points[i].position;

            miniStars.Add(newMiniStar);
            newMiniStar.gameObject.SetActive(false);
        }
    }

    public void MoveChestToCenter(Transform centerRoot, float duration, Action callback)
    {
        // SetParent keeps the world position by default, so the chest changes parent without
        // jumping before the flight.
        chest.rectTransform.SetParent(centerRoot);
        StartCoroutine(DoMoveChestToCenter(duration, callback));
    }

    private IEnumerator DoMoveChestToCenter(float duration, Action callback)
    {
        var startPos = chest.rectTransform.position;
        var endPos = centerPos.position;
        // Control point sits 20% across in x but 80% up in y, so the chest climbs mostly first,
        // then drifts across.
        var midPos = new Vector3(Mathf.Lerp(startPos.x, endPos.x, .2f), Mathf.Lerp(startPos.y, endPos.y, .8f), endPos.z);
        var chestScale = chest.rectTransform.localScale.x;

        DOTween.To(
            () => { return 0f; },
            (f) =>
            {
                // A lerp between two lerps traces a quadratic Bezier from startPos toward endPos,
                // bent by midPos; scale eases from the chest's current size to 1 at the same time.
                var bezierPoint1 = Vector3.Lerp(startPos, midPos, f);
                var bezierPoint2 = Vector3.Lerp(midPos, endPos, f);
                chest.rectTransform.position = Vector3.Lerp(bezierPoint1
                    , bezierPoint2
                    , f);

                chest.rectTransform.localScale = Vector3.one * Mathf.Lerp(chestScale, 1f, f);
            },
            1f,
            duration).SetEase(Ease.InQuad);

        yield return new WaitForSeconds(duration);
        yield return null;

        DOTween.To(() => 0f, (f) =>
        {
            // f runs from 0 to 720° in radians (4π) over 0.6 s, so the sine swings the chest
            // between -12° and 12° twice and ends back at 0.
            var angle = -12f * Mathf.Sin(f);
            chest.rectTransform.localRotation = Quaternion.Euler(0, 0, angle);

        }, 720 * Mathf.Deg2Rad, .6f);

        yield return new WaitForSeconds(.6f);

        mAudio.OnChestOpen();

        // The callback runs once the Y squash finishes, before the chest is hidden.
        chest.rectTransform.DOScaleY(.68f, .25f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            if (callback != null)
                callback();

            chest.gameObject.SetActive(false);
        });
    }

    public void SetupChestLevelState(int level, float progress)
    {
        this.level = level;
        chestLevel.text = string.Empty + level;
        UpdateFill(progress);
        Debug.LogError("Setup fill amount = " + progress);

        SetupPraiseText();
    }
    private void SetupPraiseText()
    {
        var randomIndex = UnityEngine.Random.Range(0, PRAISE_TEXT_LIST.Length);
        praiseText.text = PRAISE_TEXT_LIST[randomIndex];
    }
    public void Fill(float start, float end, Action pFinishListener = null)
    {
        Debug.LogError("Setup fill amount = " + start);
        UpdateFill(start);



        // Puts each star back at its start point, since the last flight left it at the main star.
        for (int i = 0; i < miniStars.Count; i++)
        {
            miniStars[i].position = starPoints[i].position;
            // An earlier flight faded the star out on arrival.
            var starImage = miniStars[i].GetComponent<Image>();
            starImage.color = new Color(starImage.color.r, starImage.color.g, starImage.color.b, 1f);
        }

        StartCoroutine(MoveMiniStar(start, end, pFinishListener));
    }
    private IEnumerator MoveMiniStar(float fillStart, float fillEnd, Action pFinishListener)
    {
        yield return new WaitForSeconds(.05f);
        var target = star.transform.position;
        // timeWait starts high and totalDuration starts low so the first star replaces both; they
        // end as the smallest and largest delay plus flight time.
        var timeWait = 10f;
        var totalDuration = .1f;
        var randomOrder = GenRandomOrder(miniStars.Count);
        // Each delay is the star's random rank times 1/count, jittered by ±10%; with 4 stars the
        // step is 0.25, so rank 3 waits about 0.675 to 0.825 s.
        var delayAverage = 1f / miniStars.Count;

        for (int i = 0; i < miniStars.Count; i++)
        {
            var duration = UnityEngine.Random.Range(.9f, 1.1f);
            var delay = delayAverage * UnityEngine.Random.Range(.9f, 1.1f) * randomOrder[i];

            var vToTarget = target - miniStars[i].position;
            // Rotating the direction 90° in the xy plane gives a sideways vector; z is kept, so
            // the bend stays in the screen plane.
            var perpendicularVToTarget = new Vector3(-vToTarget.y, vToTarget.x, vToTarget.z);

            // The curve's control point lies off the star's own position, beside its path.
            var midPoint = miniStars[i].position + perpendicularVToTarget * UnityEngine.Random.Range(0f, 1.2f) + vToTarget * UnityEngine.Random.Range(0f, .5f);
            MoveStar(miniStars[i], midPoint, target, duration, delay);
            timeWait = Mathf.Min(timeWait, duration + delay);
            totalDuration = Mathf.Max(totalDuration, duration + delay);
        }

        // The bar starts at timeWait + 0.1 and runs fillDuration, ending 0.2 s after
        // totalDuration; with timeWait 1.0 and totalDuration 1.8 it fills from 1.1 s to 2.0 s.
        yield return new WaitForSeconds(timeWait + .1f);

        var fillDuration = totalDuration - timeWait + .1f;

        DOTween.To(
            () => { return fillStart; },
            (f) =>
            {
                UpdateFill(f);
            }, fillEnd, fillDuration).OnComplete(() =>
            {
                // Exact comparison: only a tween that targets 1 advances the level text.
                if (fillEnd == 1f)
                {
                    level++;
                    chestLevel.text = string.Empty + level;
                }

                if (pFinishListener != null)
                    pFinishListener();
            });
    }

    private void MoveStar(RectTransform miniStar, Vector3 midPoint, Vector3 target, float duration, float delay)
    {
        var starScaleDuration = .25f;

        miniStar.gameObject.SetActive(true);
        miniStar.localScale = Vector3.one * .01f;

        // The 0.25 s scale-in runs after the delay, and the flight starts from wherever the star
        // is at that point.
        miniStar.DOScale(1f, starScaleDuration).SetDelay(delay).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            var startPoint = miniStar.position;

            DOTween.To(() => { return 0f; },
                (f) =>
                {
                    var bezierPoint1 = Vector3.Lerp(startPoint, midPoint, f);
                    var bezierPoint2 = Vector3.Lerp(midPoint, target, f);
                    miniStar.position = Vector3.Lerp(bezierPoint1, bezierPoint2, f);
                }, 1f, duration).OnComplete(() =>
                {
                    ReachStar(miniStar);
                });
        });
    }

    private void ReachStar(RectTransform moveEntity)
    {
        // Killing and resetting the main star first makes overlapping arrivals restart one punch
        // instead of stacking scale offsets.
        star.transform.DOKill();
        star.transform.localScale = Vector3.one;
        star.transform.DOPunchScale(Vector3.one * .15f, .15f);
        moveEntity.DOScale(2.5f, .15f);
        moveEntity.GetComponent<Image>().DOFade(0f, .15f);

        mAudio.OnCollectExp();
    }

    private void UpdateFill(float ratio)
    {
        percent.fillAmount = ratio;
        // Slides the bar left by its unfilled share: ratio 1 puts x at 0, and ratio 0.25 puts it
        // at -0.75 times the width.
        var posX = (ratio - 1) * percent.rectTransform.sizeDelta.x;
        var pos = percent.rectTransform.anchoredPosition;
        pos.x = posX;
        percent.rectTransform.anchoredPosition = pos;
    }

    /// <summary>
    /// Shuffle that draws a random remaining index each pass; length must be at least 1 or
    /// remaining[0] throws.
    /// </summary>
    private List<int> GenRandomOrder(int length)
    {
        var remaining = new List<int>();
        for (int i = 0; i < length; i++)
            remaining.Add(i);

        var order = new List<int>();
        while (remaining.Count > 1)
        {
            var index = UnityEngine.Random.Range(0, remaining.Count);
            order.Add(remaining[index]);
            remaining.RemoveAt(index);
        }
        order.Add(remaining[0]);
        return order;

    }

    private bool RandBool { get { return UnityEngine.Random.Range(0f, 1f) > .5f; } }
}

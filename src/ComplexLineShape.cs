/*
 * Builds and animates a drawable line shape that holds arrow edges, repeat edges and a hidden
 * pulse image under each dot, on top of the base class's dots and plain edges. SetupShape clears
 * the old objects first. It then creates one pulse image and one dot per point, and one segment
 * per entry in the shape's edges, arrowEdges and repeatEdges lists, so each list index matches the
 * data index. During play, callers find or erase edges by dot pair, fill them and check
 * IsCompletedFilling. ReachDotEffect pulses the latest dot until another is reached or
 * StopReachedDotAnimation is called. CompletedEffect bursts all pulse images and then invokes the
 * registered listeners.
 */
using DG.Tweening;
using ValdaTro.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComplexLineShape : OneLineShape
{

    [Header("Complex setting")]
    [SerializeField]
    private Image dotEffectPrefab;
    [SerializeField]
    protected Image curReachedDot;
    /// <summary>
    /// Invoked by OnCompletedEffectFinished once the CompletedEffect burst has run its full second.
    /// </summary>
    private Action OnCompletedEffectFinishListener;
    [Header("Complex debug")]
    [SerializeField]
    protected List<Image> dotEffects = new List<Image>();
    [SerializeField]
    protected List<Segment> listArrowEdges = new List<Segment>();
    [SerializeField]
    protected List<Segment> listRepeatEdges = new List<Segment>();

    /// <summary>
    /// Builds a new list on every read, in listDots order, so changing it leaves the dots
    /// untouched.
    /// </summary>
    public List<RectTransform> allDots
    {
        get
        {
            List<RectTransform> rTrans = new List<RectTransform>();
            foreach(var d in listDots){
                rTrans.Add(d.rectTransform);
            }
            return rTrans;
        }
    }

    /// <summary>
    /// Removing before adding keeps a listener from being registered twice, so calling this again
    /// with the same delegate still invokes it only once.
    /// </summary>
    public void AddCompletedEffectListener(Action pListener)
    {
        OnCompletedEffectFinishListener -= pListener;
        OnCompletedEffectFinishListener += pListener;
    }

    public override void SetupShape(ShapeData shapeData, SegmentGenerator generator, Color dotColor, Color segColor)
    {
        ClearAllObject();
        mData = shapeData;

        for (int i = 0; i < mData.nPoint; ++i)
        {
            CreateDotEffect(generator, mData.PointAt(i), dotColor);
            
            CreateDot(generator, mData.PointAt(i), dotColor);
            // Index i names the items just appended, which holds only because both lists started
            // empty after ClearAllObject.
            dotEffects[i].name = "dot_eff[" + i + "]";
            listDots[i].name = "dot_[" + i + "]";
        }

        // Pulse images start hidden; ReachDotEffect and CompletedEffect are what show them.
        for (int i = 0; i < mData.nPoint; ++i) {
            dotEffects[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < mData.edges.Count; ++i)
        {
            Vector2Int edge = mData.edges[i];
            CreateEdge(generator, mData.PointAt(edge.x), mData.PointAt(edge.y), segColor);
            listEdges[i].name = "edge_[" + edge.x + "-" + edge.y + "]";
        }

        for (int i = 0; i < mData.arrowEdges.Count; ++i)
        {
            Vector2Int edge = mData.arrowEdges[i];
            CreateArrowEdge(generator, mData.PointAt(edge.x), mData.PointAt(edge.y), segColor);
            listArrowEdges[i].name = "arrow edge_[" + edge.x + "-" + edge.y + "]";
        }

        for (int i = 0; i < mData.repeatEdges.Count; ++i)
        {
            Vector2Int edge = mData.repeatEdges[i];
            CreateRepeatEdge(generator, mData.PointAt(edge.x), mData.PointAt(edge.y), segColor);
            listRepeatEdges[i].name = "repeat edge_[" + edge.x + "-" + edge.y + "]";
        }


        SetupRotate();
    }

    public override void ClearAllObject()
    {
        base.ClearAllObject();
        // Arrow and double lines are pooled like the normal lines; dot effects are made anew on
        // each set-up, so the old ones are destroyed.
        foreach (var s in listArrowEdges)
        {
            s.gameObject.SetActive(false);
        }
        listArrowEdges.Clear();

        foreach (var s in listRepeatEdges)
        {
            s.gameObject.SetActive(false);
        }
        listRepeatEdges.Clear();

        foreach (var d in dotEffects)
        {
            Destroy(d.gameObject);
        }
        dotEffects.Clear();
    }

    /// <summary>
    /// The dots are set to 2.5x at once, so they stay enlarged through the delay. The getter always
    /// returns 2.5, and the tween brings them to 1 over one second with a bounce.
    /// </summary>
    public void PlayCreateAnimation(float delay)
    {
        float startScale = 2.5f;
        UpdateCreateAnimation(startScale);
        DOTween.To(() =>
        {
            return startScale;
        }, UpdateCreateAnimation, 1, 1).SetEase(Ease.OutBounce).SetDelay(delay);
    }

    /// <summary>
    /// Applies one uniform scale to every dot; pulse images are not affected.
    /// </summary>
    private void UpdateCreateAnimation(float pScale)
    {
        Vector3 scale = pScale * Vector3.one;
        foreach (Image d in listDots)
        {
            d.transform.localScale = scale;
        }
    }

    /// <summary>
    /// The point is scaled by ratioSize into the anchored position; with a ratioSize of 400, a
    /// point (0.5, -0.2) lands at (200, -80).
    /// </summary>
    private void CreateDotEffect(SegmentGenerator generator, Vector2 pos, Color effectColor)
    {
        Image dotEffect = Instantiate(dotEffectPrefab);
        dotEffect.rectTransform.SetParent(dotRoot);
        dotEffect.rectTransform.localScale = Vector3.one;
        dotEffect.rectTransform.localRotation = Quaternion.identity;
        dotEffect.rectTransform.anchoredPosition = pos * ratioSize;
        dotEffects.Add(dotEffect);
        dotEffect.color = effectColor;
    }

    private void CreateArrowEdge(SegmentGenerator generator, Vector2 startPoint, Vector2 endPoint, Color segColor)
    {
        Segment edge = generator.GenNewSegment(SegmentGenerator.SegmentType.Arrow);
        SetupEdge(edge, startPoint, endPoint, segColor, 1);
        listArrowEdges.Add(edge);
    }
    private void CreateRepeatEdge(SegmentGenerator generator, Vector2 startPoint, Vector2 endPoint, Color segColor)
    {
        Segment edge = generator.GenNewSegment(SegmentGenerator.SegmentType.Repeat);
        SetupEdge(edge, startPoint, endPoint, segColor, 2);
        listRepeatEdges.Add(edge);
    }

    /// <summary>
    /// dotId must be a valid index into dotEffects. The pulse is reset, faded to 0 and grown to
    /// 5.4x over one second. When it completes, it passes into the smaller repeating pulse only if
    /// no later call or StopReachedDotAnimation has replaced curReachedDot. Reaching the same dot
    /// again kills the earlier tweens in ResetDotEffect, so their completion callback never runs.
    /// </summary>
    public void ReachDotEffect(int dotId)
    {
        curReachedDot = dotEffects[dotId];
        var curTurnImage = curReachedDot;
        curTurnImage.gameObject.SetActive(true);
        ResetDotEffect(curTurnImage);
        curTurnImage.DOFade(0f, 1f).SetEase(Ease.OutQuad);
        curTurnImage.transform.DOScale(5.4f, 1f).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            if (curReachedDot == curTurnImage)
            {
                DoReachedDotAnimation();
            }
            else {
                dotEffects[dotId].gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Only clears the reference: the running pulse finishes its current second and then hides its
    /// image.
    /// </summary>
    public void StopReachedDotAnimation()
    {
        curReachedDot = null;
    }

    /// <summary>
    /// One cycle of the repeating pulse (fade to 0 while growing to 2.5x over one second). Each
    /// completion starts the next cycle from the tween callback, not by direct recursion, and is
    /// only reached with a non-null curReachedDot.
    /// </summary>
    private void DoReachedDotAnimation()
    {
        var curTurnImage = curReachedDot;
        ResetDotEffect(curTurnImage);
        curTurnImage.DOFade(0f, 1f).SetEase(Ease.OutQuad);
        curTurnImage.transform.DOScale(2.5f, 1f).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            if (curReachedDot == curTurnImage)
            {
                DoReachedDotAnimation();
            }
            else {
                curTurnImage.gameObject.SetActive(false);
            }
        });
    }

    private void ResetDotEffect(Image image)
    {
        // The fade tween targets the Image and the scale tween targets its transform, so both must
        // be killed before resetting alpha and scale.
        image.DOKill();
        SetImageAlpha(image, 1f);
        image.transform.DOKill();
        image.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Killing every pulse tween also stops any reached-dot loop, whose completion callback never
    /// fires. Every pulse image is then shown at near-zero scale and full alpha, and UpdateDotFade
    /// is driven from 0 to 1 over one second.
    /// </summary>
    public void CompletedEffect()
    {
        foreach (var d in dotEffects)
        {
            d.DOKill();
            d.transform.DOKill();

            d.gameObject.SetActive(true);
            d.transform.localScale = Vector3.one * 0.01f;
            SetImageAlpha(d, 1f);
        }

        DOTween.To(() => { return 0f; }, UpdateDotFade, 1, 1).SetEase(Ease.OutQuad).OnComplete(OnCompletedEffectFinished);
    }

    /// <summary>
    /// At f = 0 the scale is 0.01 and alpha 1; at f = 0.5 the scale is 4.055 and alpha 0.5; at f =
    /// 1 the scale is 8.1 and alpha 0.
    /// </summary>
    void UpdateDotFade(float f)
    {
        Vector3 size = Mathf.Lerp(0.01f, 8.1f, f) * Vector3.one;
        foreach (var d in dotEffects)
        {
            d.transform.localScale = size;
            SetImageAlpha(d, 1 - f);
        }
    }

    /// <summary>
    /// Hides every pulse image before notifying listeners, so they see the shape without effects.
    /// </summary>
    private void OnCompletedEffectFinished()
    {
        foreach (var d in dotEffects) {
            d.gameObject.SetActive(false);
        }

        if(OnCompletedEffectFinishListener != null)
            OnCompletedEffectFinishListener();
    }

    /// <summary>
    /// Moves the segment to one past the highest sibling index under segmentRoot, placing it after
    /// those children so it draws over them.
    /// </summary>
    public void FillEdge(Segment edge)
    {
        edge.Fill();
        edge.transform.SetSiblingIndex(maxEdgeSibling + 1);
    }

    /// <summary>
    /// An index out of range is ignored silently.
    /// </summary>
    public virtual void FillEdge(SegmentGenerator.SegmentType type, int index)
    {
        var listEdge = ListEdgeOfType(type);
        if (index >= 0 && index < listEdge.Count)
        {
            listEdge[index].Fill();
        }
    }

    public virtual void EraseEdge(SegmentGenerator.SegmentType type, int index)
    {
        var listEdge = ListEdgeOfType(type);
        if (index >= 0 && index < listEdge.Count)
        {
            listEdge[index].Erase();
        }
    }

    /// <summary>
    /// Any type other than Arrow or Repeat maps to the plain edge list.
    /// </summary>
    List<Segment> ListEdgeOfType(SegmentGenerator.SegmentType type)
    {
        switch (type)
        {
            case SegmentGenerator.SegmentType.Arrow:
                return listArrowEdges;
            case SegmentGenerator.SegmentType.Repeat:
                return listRepeatEdges;
            default:
                return listEdges;
        }
    }

    /// <summary>
    /// Normal edges, then arrow edges, then repeat edges, are returned only while they still have an
    /// undrawn path. Returns null if nothing matches.
    /// </summary>
    public Segment FindDrawableEdge(int start, int end)
    {
        //normal edge
        int normalEdgeIndex = data.IsNormalEdge(start, end);
        // A negative index from the data lookup means the pair is not an edge of that kind.
        if (normalEdgeIndex >= 0 && listEdges[normalEdgeIndex].existPath)
            return listEdges[normalEdgeIndex];

        //arrow edge
        int arrowEdgeIndex = data.IsArrowEdge(start, end);
        if (arrowEdgeIndex >= 0 && listArrowEdges[arrowEdgeIndex].existPath)
            return listArrowEdges[arrowEdgeIndex];

        //repeat edge
        int repeatEdgeIndex = data.IsRepeatEdge(start, end);
        if (repeatEdgeIndex >= 0 && listRepeatEdges[repeatEdgeIndex].existPath)
            return listRepeatEdges[repeatEdgeIndex];

        return null;
    }

    /// <summary>
    /// Unlike FindDrawableEdge, this erases the first matching kind regardless of existPath and
    /// stops there. Sibling index 0 moves the erased segment behind all others; for a pair that is
    /// both a plain and a repeat edge, only the plain one is erased.
    /// </summary>
    public void EraseEdge(int start, int end)
    {
        //normal edge
        int normalEdgeIndex = data.IsNormalEdge(start, end);
        if (normalEdgeIndex >= 0)
        {
            listEdges[normalEdgeIndex].Erase();
            listEdges[normalEdgeIndex].transform.SetSiblingIndex(0);
            return;
        }

        //arrow edge
        int arrowEdgeIndex = data.IsArrowEdge(start, end);
        if (arrowEdgeIndex >= 0)
        {
            listArrowEdges[arrowEdgeIndex].Erase();
            listArrowEdges[arrowEdgeIndex].transform.SetSiblingIndex(0);
            return;
        }

        //repeat edge
        int repeatEdgeIndex = data.IsRepeatEdge(start, end);
        if (repeatEdgeIndex >= 0)
        {
            listRepeatEdges[repeatEdgeIndex].Erase();
            listRepeatEdges[repeatEdgeIndex].transform.SetSiblingIndex(0);
        }
    }

    /// <summary>
    /// Among dots under the pointer, picks the one whose anchored position is nearest localPos, or
    /// -1 if none is hit. Two overlapping dots 12 and 30 units away yield the first; on a tie the
    /// lower index wins because the test is strict.
    /// </summary>
    public int GetDotTouched(Vector2 screenPos, Vector2 localPos)
    {
        int dotTouched = -1;
        float minDistance = float.MaxValue;
        for (int i = 0; i < listDots.Count; ++i)
        {
            if (RectTransformUtils.IsPointerOverObject(screenPos, listDots[i].gameObject))
            {
                float distance = (localPos - listDots[i].rectTransform.anchoredPosition).magnitude;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    dotTouched = i;
                }
            }
        }
        return dotTouched;
    }

    /// <summary>
    /// dotId is not range-checked.
    /// </summary>
    public Vector2 DotPos(int dotId)
    {
        return listDots[dotId].rectTransform.anchoredPosition;
    }


    public bool IsCompletedFilling()
    {
        // True only when no segment of any kind still has a path; a shape with no edges counts as
        // complete.
        return !(ExistPath(listEdges) || ExistPath(listArrowEdges) || ExistPath(listRepeatEdges));
    }

    /// <summary>
    /// 0 with no children; otherwise sibling indices run 0 to childCount - 1, so the result is
    /// childCount - 1.
    /// </summary>
    public int maxEdgeSibling
    {
        get
        {
            if (segmentRoot.childCount == 0)
                return 0;
            int maxValue = segmentRoot.GetChild(0).GetSiblingIndex();
            for (int i = 1; i < segmentRoot.childCount; ++i)
            {
                maxValue = Mathf.Max(maxValue, segmentRoot.GetChild(i).GetSiblingIndex());
            }
            return maxValue;
        }
    }

    /// <summary>
    /// False for an empty list.
    /// </summary>
    bool ExistPath(List<Segment> edges)
    {
        foreach (var edge in edges)
        {
            if (edge.existPath)
                return true;
        }
        return false;
    }

    private void SetImageAlpha(Image pImage, float pAlpha)
    {
        // Keeps the RGB channels and replaces only alpha.
        Color curColor = pImage.color;
        curColor.a = pAlpha;
        pImage.color = curColor;
    }
}

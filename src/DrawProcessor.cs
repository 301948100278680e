/*
 * Runs a one-stroke drawing puzzle. Pointer events from the drag area drive a DrawState machine
 * that records visited dot indices in dotChain. When the finger crosses from the current dot to a
 * dot with an undrawn edge, that edge is filled, and drawSegment stretches from the last dot to
 * the finger. Only the pointer saved in curPointerId can extend or end a stroke. Hint asks the
 * hinter for a path, may auto-fill it in a coroutine, and undoes from the chain's end until a hint
 * can be shown. When the shape reports it is fully filled, state becomes Finished, and after the
 * shape's completion effect the draw-finish listeners run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lunar.Common;
using ValdaTro.UI;
using UnityEngine;
using UnityEngine.UI;

public class DrawProcessor : MonoBehaviour
{
    /// <summary>
    /// WaitFirstStep: no stroke, a start dot must be chosen; Drawing: a pointer is extending the
    /// chain; WaitOnDot: the chain is kept and a new touch resumes from its last dot; HintFilling:
    /// the hint coroutine is adding edges; Hinting: a hint is shown; Finished: the shape is
    /// complete.
    /// </summary>
    public enum DrawState
    {
        WaitFirstStep,
        Drawing,
        WaitOnDot,
        HintFilling,
        Hinting,
        Finished
    }
    

    /// <summary>
    /// A sentinel below every real pointer id (the mouse's negative ids and touch ids of 0 and up),
    /// so any tracked pointer compares greater than it.
    /// </summary>
    private const int PointerIdNone = -123456789;

    private Action OnDrawFinishListener;

    [Header("Setup")]
    [SerializeField] private DrawShapeAudio mAudio;
    [SerializeField] private SegmentGenerator segmentGenerator;
    [SerializeField] private ComplexLineShape shape;
    [SerializeField] protected Segment drawSegment;
    [SerializeField] private RectDrag    rectDrag;
    [SerializeField] private DrawHinter  hinter;
    [SerializeField] private CanvasScaler canvasScaler;

    [Header("--------- Debug ---------")] 
    [SerializeField] private RectTransform dotRoot;

    [SerializeField] private int curPointerId = PointerIdNone;

    [SerializeField] private DrawState        drawState;
    /// <summary>
    /// Dot indices in the order visited; each consecutive pair is a filled edge, and the last
    /// element is curDotId.
    /// </summary>
    [SerializeField] private List<int>        dotChain = new List<int>();
    [SerializeField] private ShapeData        shapeData;
    [SerializeField] private ShapeData        debugShapeData;
    [SerializeField] private string           debugShapeJsonData;
    /// <summary>
    /// Holds the last path returned by the hinter, kept so it can be inspected.
    /// </summary>
    public List<int> logFilLIndex;

    void Start()
    {
        InitListener();
    }

    public void SetupData(ShapeData shapeData)
    {
        this.shapeData = shapeData;
        hinter.SetupShape(shapeData);
        
        Color vertColor = UColorUtils.TryParseHexString(shapeData.verticeColor, Color.cyan);
        Color edgeColor = UColorUtils.TryParseHexString(shapeData.edgeColor, Color.blue);
        
        shape.SetupShape(shapeData, segmentGenerator, vertColor, edgeColor);
        
        // Without a draw colour, the stroke uses a mix 25% of the way from the edge colour toward
        // the vertex colour; with the blue and cyan defaults that is (0, 0.25, 1).
        Color drawEdge = UColorUtils.TryParseHexString(shapeData.drawColor, Color.Lerp(edgeColor, vertColor, 0.25f));
        
        SetupDrawEdge(drawEdge);
    }

    public void PlayCreateAnimation(float delay)
    {
        shape.PlayCreateAnimation(delay);
    }

    #region SETUP

    private void InitListener()
    {
        rectDrag.AddPointerDownListener(OnPointerDown);
        rectDrag.AddPointerUpListener(OnPointerUp);
        rectDrag.AddPointerExitListener(OnPointerExit);

        rectDrag.AddBeginDragListener(OnBeginDrag);
        rectDrag.AddDraggingListener(OnDragging);
        rectDrag.AddFinishDragListener(OnFinishDrag);
        
        shape.AddCompletedEffectListener(OnShapeEffectFinished);
    }

    public void AddDrawFinishListener(Action pListener)
    {
        // Removing before adding means repeated registration still invokes the listener only once.
        OnDrawFinishListener -= pListener;
        OnDrawFinishListener += pListener;
    }

    #endregion

    #region PROCESSOR

    private void OnPointerDown(int pPointerId, Vector2 pos)
    {
        // A second finger is ignored while another pointer owns the stroke.
        if (curPointerId > PointerIdNone)
        {
            return;
        }
        ProcessFirstInteract(pPointerId, pos);
    }

    private void OnPointerUp(int pPointerId)
    {
        // Pointer up, exit and drag end all funnel here; after the first of them ends the stroke,
        // the rest find the pointer no longer tracked and do nothing.
        TryFinishDraw(pPointerId);

    }

    private void OnPointerExit(int pPointerId)
    {
        TryFinishDraw(pPointerId);

    }

    private void OnBeginDrag(int pPointerId, Vector2 pos)
    {
        TryUpdateDraw(pPointerId, pos);
    }

    private void OnDragging(int pPointerId, Vector2 pos)
    {
        TryUpdateDraw(pPointerId, pos);
    }

    private void OnFinishDrag(int pPointerId)
    {
        TryFinishDraw(pPointerId);
    }

    private void OnShapeEffectFinished()
    {
        if (OnDrawFinishListener != null)
        {
            OnDrawFinishListener();
        }
    }

    private void ProcessFirstInteract(int pPointerId, Vector2 pos)
    {
        // While a hint is shown, touching a dot dismisses it and resumes from the chain's last
        // dot, or asks for a start dot if the chain is empty. Touching elsewhere keeps Hinting,
        // and the switch below then ignores the touch.
        if (drawState == DrawState.Hinting)
        {
            Vector2 localPos = ScreenPosToShapeLocalPos(pos);

            int dotTouched = shape.GetDotTouched(pos, localPos); 
            if (dotTouched >= 0)
            {
                StopHint();
                drawState = dotChain.Count > 0? DrawState.WaitOnDot: DrawState.WaitFirstStep;
            }
        }
        
        // Hinting, HintFilling and Finished have no case, so touches in those states are dropped.
        switch (drawState)
        {
            case DrawState.WaitFirstStep:
                CheckFirstDotSelect(pPointerId, pos);
                break;
            case DrawState.Drawing:
                break;
            case DrawState.WaitOnDot:
                // Resuming does not require touching the last dot: the segment starts there and
                // UpdateDrawing may at once fill an edge if the finger is on a linked dot.
                SetupContinueDraw(pPointerId, pos);
                break;
        }
    }
    
    private void TryUpdateDraw(int pPointerId, Vector2 pos)
    {
        if (IsOnPhase(pPointerId) && drawState == DrawState.Drawing)
        {
            UpdateDrawing(pos);
        }
    }

    private void TryFinishDraw(int pPointerId)
    {
        if (IsOnPhase(pPointerId) && drawState == DrawState.Drawing)
        {
            FinishInteractPhase();
        }
    }


    private void CheckFirstDotSelect(int pPointerId, Vector2 pos)
    {
        Vector2 localPos = ScreenPosToShapeLocalPos(pos);

        int dotTouched = shape.GetDotTouched(pos, localPos);
        if (dotTouched >= 0)
        {
            curPointerId = pPointerId;
            
            drawState = DrawState.Drawing;
            
            // A new start dot discards any chain left from an abandoned single-dot stroke.
            dotChain.Clear();
            dotChain.Add(dotTouched);
            
            Vector2 dotPos = shape.DotPos(dotTouched);
            
            drawSegment.gameObject.SetActive(true);
            drawSegment.SetupPoint(dotPos, localPos);
            
            OnReachPoint(dotTouched);
        }
    }

    private void SetupContinueDraw(int pPointerId, Vector2 pos)
    {
        curPointerId = pPointerId;
        drawState    = DrawState.Drawing;
        
        drawSegment.gameObject.SetActive(true);
        UpdateDrawing(pos);
    }

    private void FinishInteractPhase()
    {
        if (drawState == DrawState.Drawing)
        {
            // A stroke that drew at least one edge is kept for later resumption. A lone start dot
            // falls back to WaitFirstStep, and the next touch must pick a start dot again.
            if (dotChain.Count > 1)
            {
                drawState = DrawState.WaitOnDot;
            }
            else
            {
                ResetState();
            }
        }

        drawSegment.gameObject.SetActive(false);
        curPointerId = PointerIdNone;
    }

    private void ResetState()
    {
        drawState = DrawState.WaitFirstStep;
        shape.StopReachedDotAnimation();
    }

    #endregion

    #region DRAWING

    private int curDotId
    {
        // Returns -1 on an empty chain.
        get { return dotChain.Count==0? -1: dotChain[dotChain.Count-1]; }
    }
    

    private void UpdateDrawing(Vector2 pos)
    {
        Vector2 localPos = ScreenPosToShapeLocalPos(pos);
        
        int dotMatchId = shape.GetDotTouched(pos, localPos);
        if (dotMatchId >= 0)
        {
            // The segment restarts from the newly reached dot only when an undrawn edge links it
            // to the current dot; otherwise the segment's end just follows the finger.
            Segment drawableEdge = shape.FindDrawableEdge(curDotId, dotMatchId);
            if (drawableEdge != null)
            {
                Vector2 dotPos = shape.DotPos(dotMatchId);
                drawSegment.SetupPoint(dotPos, localPos);
                AddNewDotAndEdge(dotMatchId, drawableEdge);
                return;
            }
        }
        
        drawSegment.UpdateEndPoint(localPos);
    }

    private void AddNewDotAndEdge(int dotMatchId, Segment edge)
    {
        StopHint();
        dotChain.Add(dotMatchId);
        shape.FillEdge(edge);
        
        // On the move that completes the shape, the completion effect and sound replace the
        // connect effect.
        if(!CheckCompleted())
            OnReachPoint(dotMatchId);
    }

    #endregion

    #region API

    public void Hint()
    {
        // An active stroke is ended first, so the hint works from the chain as it stands.
        if (drawState == DrawState.Drawing)
        {
            FinishInteractPhase();
        }
        else if(drawState == DrawState.Finished || drawState == DrawState.HintFilling)
        {
            return;
        }

        // A second Hint while one is showing takes the hinted path and auto-draws the part beyond
        // the current chain; if the path adds nothing, the hint is simply shown again.
        if (hinter.isHinting)
        {
            List<int> listFillIndex = hinter.GetListFill(dotChain);
            logFilLIndex = listFillIndex;
            StopHint();
            //Is Hint correct
            if (listFillIndex.Count > dotChain.Count)
            {
                StartCoroutine(DoFillThenHint(listFillIndex));
            }
            else
            {
                Debug.LogError("Continue hint because result blank : " + listFillIndex.Count);
                DoHint();
            }
            
        }
        else
        {
            DoHint();
        }
    }

    private IEnumerator DoFillThenHint(List<int> listFillIndex)
    {
        // HintFilling blocks touches and further Hint calls until the coroutine ends.
        drawState = DrawState.HintFilling;
        if (dotChain.Count == 0)
        {
            dotChain.Add(listFillIndex[0]);
        }
        // The path is taken to start with the current chain, so filling begins at index
        // dotChain.Count. For example, chain [3,5] and path [3,5,2,7] draw 5→2 and then 2→7, 0.25
        // s apart. A step with no drawable edge is logged and skipped.
        for (int i = dotChain.Count; i < listFillIndex.Count; i++)
        {
            var nextDotId = listFillIndex[i];
            var drawableEdge = shape.FindDrawableEdge(curDotId, nextDotId); 
            if(drawableEdge != null)
            {
                AddNewDotAndEdge(nextDotId, drawableEdge);
                ResetDrawSegment();
                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                Debug.LogError("Not exist dot " + nextDotId);
            }
        }

        yield return null;
        drawState = DrawState.WaitOnDot;
        DoHint(false);
    }

    
    /// <summary>
    /// If no hint can start from the current chain, dots are popped from its end, quietly, until
    /// the hinter succeeds or the chain is empty. The state then becomes Hinting either way.
    /// </summary>
    private void DoHint(bool loop = false)
    {
        bool result = hinter.TryHintFromChain(dotChain, loop);
        while (!result && dotChain.Count>0)
        {
            // DoUndo only acts in WaitOnDot, so each step waits on the chain's last dot.
            drawState = DrawState.WaitOnDot;
            DoUndo(false);
            result = hinter.TryHintFromChain(dotChain, loop);
        }
        drawState = DrawState.Hinting;
        
        if(!result)
            Debug.LogError("Error: cannot move");

        // Looping tutorial hints play no sound.
        if(!loop)
            mAudio.OnHint();
    }


    public void HintTutorial()
    {
        DoHint(true);
    }
    
    
    public void Reset()
    {
        // n is read once because DoUndo shrinks the chain. From WaitOnDot, n calls pop n-1 edges
        // and then clear the final dot; in any other state each call only logs.
        for (int i = 0, n = dotChain.Count; i < n; i++)
        {
            DoUndo(false);
        }
    }

    public void Undo()
    {
        // With one edge drawn, two undos return straight to choosing a start dot rather than
        // leaving a lone dot.
        if (dotChain.Count == 2)
        {
            DoUndo(false);
            DoUndo(false);
        }
        else
        {
            DoUndo();
        }
    }
    
    /// <summary>
    /// isOneTime replays the reach effect on the new last dot; batch callers pass false to stop the
    /// effect instead.
    /// </summary>
    private void DoUndo(bool isOneTime = true)
    {
        if (drawState == DrawState.WaitOnDot)
        {
            if (dotChain.Count == 1)
            {
                dotChain.Clear();
                ResetState();
            }
            else
            {
                int preDotIndex = dotChain[dotChain.Count - 2];
                // The edge is erased using the second-to-last and last dots, so this must happen
                // before the last dot is removed.
                shape.EraseEdge(preDotIndex, curDotId);
                
                dotChain.RemoveAt(dotChain.Count - 1);
                if (isOneTime)
                {
                    shape.ReachDotEffect(curDotId);
                }
                else
                {
                    shape.StopReachedDotAnimation();
                }
                // Collapses the segment onto the new last dot so no stale stroke remains.
                ResetDrawSegment();
            }
        }
        else
        {
            Debug.LogError("Cannot undo");
        }
    }

    #endregion

    #region UTILS

    private void StopHint()
    {
        hinter.StopHint();
    }

    private void ResetDrawSegment()
    {
        Vector2 dotPos = shape.DotPos(curDotId);
        drawSegment.SetupPoint(dotPos, dotPos);
    }

    private bool CheckCompleted()
    {
        if (shape.IsCompletedFilling())
        {
            OnCompletedFilling();
            return true;
        }
        return false;
    }
    
    private void OnReachPoint(int dotId)
    {
        shape.ReachDotEffect(dotId);
        // Passes the number of edges in the chain: 0 for the start dot, 1 after the first edge,
        // and so on.
        mAudio.OnConnect(dotChain.Count-1);
    }
    
    private void OnCompletedFilling()
    {
        drawState = DrawState.Finished;
        drawSegment.gameObject.SetActive(false);
        curPointerId = PointerIdNone;

        Debug.LogError("Completed Filling");
        shape.CompletedEffect();
        mAudio.OnCompleted();
    }


    private bool IsOnPhase(int pPointerId)
    {
        return pPointerId == curPointerId;
    }

    private void SetupDrawEdge(Color fillColor)
    {
        drawSegment.SetupColor(fillColor);
        drawSegment.Fill();
    }

    private Vector2 ScreenPosToShapeLocalPos(Vector2 pos)
    {
        var refResolution = canvasScaler.referenceResolution;
        
        // Maps screen pixels to the canvas reference resolution with the origin at the screen
        // centre. For example, with a 1080×1920 reference on a 540×960 screen, (270, 480) maps to
        // (0, 0). The result is then offset by this object's local position and carried through
        // world space into the shape's local space.
        float resX = refResolution.x * pos.x / Screen.width - refResolution.x * 0.5f;
        float resY = refResolution.y * pos.y / Screen.height - refResolution.y * 0.5f;
        
        Vector2 posUi = new Vector2(resX, resY) - (Vector2)GetComponent<RectTransform>().localPosition;
        posUi = transform.TransformPoint(posUi);
        posUi = shape.transform.InverseTransformPoint(posUi);

        return posUi;
    }

    public List<RectTransform> allDots
    {
        get { return shape.allDots;}
    }
    
    #endregion


    #region DEBUG

    [ContextMenu("Setup debug")]
    public void SetupDebug()
    {
        SetupData(debugShapeData);
    }

    [ContextMenu("Setup Debug By Json Data")]
    public void SetupDebugByJsonData()
    {
        var data = JsonUtility.FromJson<ShapeData>(debugShapeJsonData);
        if (data != null)
        {
            SetupData(data);
        }
    }

    [ContextMenu("Convert json data to debug data")]
    public void ConvertJsonDataToDebugData()
    {
        var data = JsonUtility.FromJson<ShapeData>(debugShapeJsonData);
        if (data != null)
        {
            debugShapeData = data;
        }
    }
    
    [ContextMenu("Log Debug Shape Data")]
    public void LogDebugShapeData()
    {
        Debug.LogError(JsonUtility.ToJson(debugShapeData));
    }

    /// <summary>
    /// Rebuilds the debug vertex list from dotRoot's children, in child order, so vertex indices
    /// follow that order.
    /// </summary>
    public void ConvertDotPositionToDebugData()
    {
        debugShapeData.vertices.Clear();
        for (int i = 0; i < dotRoot.childCount; i++)
        {
            var child = dotRoot.GetChild(i);
            Debug.LogError("dot + " + child.name);
            debugShapeData.vertices.Add(child.localPosition);
        }
    }
    
    #endregion
}

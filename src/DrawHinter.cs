/*
 * Plays a hint by sliding a hand icon along a dot path that HintCalculator finds from the chain
 * the player has drawn so far. TryHintFromChain asks the calculator for a full path, logs it,
 * stops any running hint and starts a coroutine that animates up to HINT_LENGTH steps beyond the
 * chain's last dot, optionally repeating. StopHint ends the coroutine, hides the icon and resets
 * hintState.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ValsarioGames;
using UnityEngine;
using UnityEngine.UI;

public class DrawHinter : MonoBehaviour
{
    public enum HintState
    {
        Idle,
        Animation
    }

    /// <summary>
    /// Maximum number of moves shown in one pass of the hint.
    /// </summary>
    private const int HINT_LENGTH = 5;

    public bool isHinting
    {
        get
        {
            return hintState == HintState.Animation;
        }
    }

    [SerializeField]
    private HintState hintState;
    [SerializeField]
    private HintCalculator calculator;
    [SerializeField]
    private ComplexLineShape shape;
    [SerializeField]
    private Image handIcon;
    private Coroutine hintCoroutine;
    [SerializeField]
    private List<int> hintResult = new List<int>();

    void Start()
    {

    }

    public void SetupShape(ShapeData shapeData)
    {
        calculator.SetupShape(shapeData);
    }

    public bool TryHintFromChain(List<int> dotChain, bool loop = false)
    {
        hintResult = new List<int>();
        // hintResult is replaced by the calculator's path; GetListFill later reads it.
        bool canGo = calculator.CanGoByChain(dotChain, out hintResult);
        if (canGo)
        {
            string path = "" + hintResult[0];
            for (int i = 1; i < hintResult.Count; ++i)
            {
                path += " → " + hintResult[i];
            }
            Debug.LogError("CanGo, path = " + path);

            ResetAction();
            hintCoroutine = StartCoroutine(DoHintFromChain(dotChain, loop));
        }
        else
        {
            Debug.LogError("Can not go");
        }
        return canGo;
    }

    /// <summary>
    /// The only place hintState returns to Idle; the coroutine does not reset it when it ends.
    /// </summary>
    public void StopHint()
    {
        ResetAction();
        handIcon.gameObject.SetActive(false);
        hintState = HintState.Idle;
    }

    private void ResetAction()
    {
        if (hintCoroutine != null)
            StopCoroutine(hintCoroutine);
        handIcon.rectTransform.DOKill();
    }

    private IEnumerator DoHintFromChain(List<int> dotChain, bool loop = false)
    {
        hintState = HintState.Animation;
        // With a chain of 3 dots and a 10-dot path, startIndex is 2 and endIndex min(7, 9) = 7, so
        // the hand makes five moves, from path index 2 to 7.
        int startIndex = Mathf.Max(0, dotChain.Count - 1);
        int endIndex = Mathf.Min(startIndex + HINT_LENGTH, hintResult.Count - 1);
        if (startIndex >= endIndex)
            yield break;
        for (int i = startIndex; i < endIndex; ++i)
        {
            Vector2 startPos = shape.DotPos(hintResult[i]);
            Vector2 endPos = shape.DotPos(hintResult[i + 1]);
            handIcon.gameObject.SetActive(true);
            handIcon.rectTransform.anchoredPosition = startPos;
            handIcon.rectTransform.DOLocalMove(endPos, 0.8f);
            // Each move waits for the 0.8 s tween plus one frame before the next starts.
            yield return new WaitForSeconds(0.8f);
            yield return null;
        }
        handIcon.gameObject.SetActive(false);
        if (loop)
        {
            yield return new WaitForSeconds(1f);
            // The restarted coroutine replaces hintCoroutine, so ResetAction stops the newest
            // pass.
            hintCoroutine = StartCoroutine(DoHintFromChain(dotChain, loop));
        }

    }

    /// <summary>
    /// Returns the path from index 0 through endIndex. With a chain of 3 and a 10-dot path,
    /// endIndex is min(7, 8) = 7, giving eight dots.
    /// </summary>
    public List<int> GetListFill(List<int> dotChain)
    {
        int startIndex = Mathf.Max(0, dotChain.Count - 1);
        int endIndex = Mathf.Min(startIndex + HINT_LENGTH, hintResult.Count - 2);
        List<int> fillList = new List<int>();
        for (int i = 0; i <= endIndex; ++i)
        {
            fillList.Add(hintResult[i]);
        }
        return fillList;
    }
}

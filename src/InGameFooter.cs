/*
 * Relays footer button clicks: Start wires each button to a private handler, which invokes
 * whichever Action was registered through the matching Add method, if any. The hint button also
 * locks itself briefly and then reopens to the availability last stored by SetHintAvaiable.
 * HideGroup slides the bottom group down and the undo button sideways, then deactivates the whole
 * footer.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InGameFooter : MonoBehaviour
{
    /// <summary>
    /// Each listener is a multicast Action, null until something registers; the click handlers
    /// check for null before invoking.
    /// </summary>
    private Action OnBackToMenuClickListener;
    private Action OnRestartClickListener;
    private Action OnRewardedVideoClickListener;
    private Action OnHintClickListener;
    private Action OnUndoClickListener;

    [SerializeField]
    private Button backToMenuButton;

    [SerializeField]
    private Button restartButton;

    [SerializeField]
    private Button rewardedVideoButton;

    [SerializeField]
    private Button hintButton;

    [SerializeField]
    private Button undoButton;

    [SerializeField]
    private RectTransform botGroup;

    /// <summary>
    /// Kept apart from hintButton.interactable because OnHintClick forces the button off;
    /// DelayToShowHint restores the button from this value.
    /// </summary>
    private bool isHintAvailable = true;

    void Start()
    {
        InitListener();
    }

    private void InitListener()
    {
        backToMenuButton.onClick.AddListener(OnBackClick);
        restartButton.onClick.AddListener(OnRestartClick);
        rewardedVideoButton.onClick.AddListener(OnRewardedVideoClick);
        hintButton.onClick.AddListener(OnHintClick);
        undoButton.onClick.AddListener(OnUndoClick);
    }

    public void AddBackClickListener(Action pListener)
    {
        // Removing before adding means registering the same delegate twice leaves a single copy,
        // so one click never runs it twice.
        OnBackToMenuClickListener -= pListener;
        OnBackToMenuClickListener += pListener;
    }

    public void AddRestartClickListener(Action pListener)
    {
        OnRestartClickListener -= pListener;
        OnRestartClickListener += pListener;
    }

    public void AddRewardedVideoClickListener(Action pListener)
    {
        OnRewardedVideoClickListener -= pListener;
        OnRewardedVideoClickListener += pListener;
    }

    public void AddHintClickListener(Action pListener)
    {
        OnHintClickListener -= pListener;
        OnHintClickListener += pListener;
    }

    public void AddUndoClickListener(Action pListener)
    {
        OnUndoClickListener -= pListener;
        OnUndoClickListener += pListener;
    }

    private void OnBackClick()
    {
        if (OnBackToMenuClickListener != null)
            OnBackToMenuClickListener();
    }

    private void OnRestartClick()
    {
        if (OnRestartClickListener != null)
            OnRestartClickListener();
    }

    private void OnRewardedVideoClick()
    {
        if (OnRewardedVideoClickListener != null)
            OnRewardedVideoClickListener();
    }

    private void OnHintClick()
    {
        // Locks the hint button for 1.25 seconds to block repeated taps; then it takes back the
        // availability last set from outside.
        hintButton.interactable = false;
        StartCoroutine(DelayToShowHint());
        if (OnHintClickListener != null)
            OnHintClickListener();
    }

    private IEnumerator DelayToShowHint()
    {
        yield return new WaitForSeconds(1.25f);
        hintButton.interactable = isHintAvailable;
    }

    private void OnUndoClick()
    {
        if (OnUndoClickListener != null)
            OnUndoClickListener();
    }
    public void SetupRewardedVideoState(bool isAvailable)
    {
        rewardedVideoButton.interactable = isAvailable;
    }
    public void HideGroup(float duration = .25f)
    {
        var undoRect = undoButton.GetComponent<RectTransform>();
        var botGroupY = botGroup.anchoredPosition.y;
        var undoX = undoRect.anchoredPosition.x;

        // Tweens a 0..1 factor, and both offsets are lerped from positions read before the tween;
        // a group starting at y = 0 reaches -220 at f = 1 while the undo button moves to x = 90.
        DOTween.To(() => 0f, (f) =>
        {
            var botGroupPos = botGroup.anchoredPosition;
            botGroupPos.y = Mathf.Lerp(botGroupY, -220f, f);
            botGroup.anchoredPosition = botGroupPos;


            var pos = undoRect.anchoredPosition;
            pos.x = Mathf.Lerp(undoX, 90, f);
            undoRect.anchoredPosition = pos;
        }, 1f, duration).OnComplete(() => gameObject.SetActive(false));
    }

    #region OnHintShapeAvaiableChanged
    public void SetHintAvaiable(bool isAvailable)
    {
        // Setting both keeps a pending DelayToShowHint from reopening the button after
        // availability was turned off.
        isHintAvailable = isAvailable;
        hintButton.interactable = isAvailable;
    }
    #endregion

    #region OnRewardedAvaiableChanged
    public void SetRewardedVideoAvaiable(bool isAvailable)
    {
        rewardedVideoButton.interactable = isAvailable;
    }
    #endregion
}

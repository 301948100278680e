/*
 * Shows and hides a popup by scaling its root panel between 1% and full size over 0.25 s while
 * fading a fog image in parallel. OpenPopup activates both objects and calls the overridable
 * OnOpened when the scale-up ends. CloseDialog runs the reverse tweens, and only after the shrink
 * finishes does it run the optional callback and deactivate both objects.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BasePopup : MonoBehaviour
{
    [Header("Base Dialog setting")] 
    [SerializeField] private RectTransform rootTransform;
    [SerializeField] private Image fog;
    [SerializeField] private float fogAlphaMax = 0.9f;
    
    #region API
    public virtual void OpenPopup()
    {        
        rootTransform.gameObject.SetActive(true);
        rootTransform.localScale = Vector3.one*0.01f;
        rootTransform.DOScale(1, 0.25f).SetEase(Ease.OutBack).OnComplete(OnOpened);

        fog.gameObject.SetActive(true);
        // The getter returns a constant 0, so the fade starts from transparent whatever the fog's
        // current alpha is.
        DOTween.To(() => 0,
            SetFogAlpha,
            fogAlphaMax,
            0.25f);
    }

    protected virtual void OnOpened()
    {
    }

    protected virtual void CloseDialog(Action callback = null)
    {
        rootTransform.DOScale(0.01f, 0.25f).SetEase(Ease.InBack).OnComplete(
            () =>
            {
                if (callback != null)
                {
                    // The callback runs before deactivation, so it still sees the popup active.
                    callback();
                }

                rootTransform.gameObject.SetActive(false);
                fog.gameObject.SetActive(false);
            });

        DOTween.To(() => fogAlphaMax,
            SetFogAlpha,
            0,
            0.25f);
    }
    
    private void SetFogAlpha(float pAlpha)
    {
        // Color is a struct, so it is copied, edited and written back; only alpha changes and RGB
        // is kept.
        var color = fog.color;
        color.a = pAlpha;
        fog.color = color;
    }
#endregion
}

/*
 * Fades a full-screen fog image in and out by tweening its alpha. The fog is shown before a fade
 * in and hidden when a fade out ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Lunar.Scene;
using DG.Tweening;

public class FadeLoad : BaseFadeLoad
{
    [SerializeField]
    private Image fog;

    private DG.Tweening.Core.TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> tween;

    public override void FadeIn(float duration)
	{
        // Finishing the previous tween first runs a pending fade out's OnComplete, which would
        // otherwise hide the fog after it is shown here.
        CompleteTween();
        
       fog.gameObject.SetActive(true);
        
        SetAlpha(fog, 0);
        // The getter returns a fixed 0, so the fade always starts from transparent rather than
        // from the current alpha.
        tween = DOTween.To(() => 0f, (f) => SetAlpha(fog, f), 1, duration).SetEase(Ease.InQuad);
    }

    public override void FadeOut(float duration)
	{
        CompleteTween();
        
        SetAlpha(fog, 1);

        tween = DOTween.To(() => 1f, (f) => SetAlpha(fog, f), 0, duration).SetEase(Ease.InQuad).OnComplete(()=>
        {
            fog.gameObject.SetActive(false);
        });
    }

    void CompleteTween()
    {
        if (tween != null)
        {
            tween.Complete();
        }
    }
    
    void SetAlpha(Image image, float alpha)
    {
        Color c = image.color;
        c.a = alpha;
        image.color = c;
    }
}

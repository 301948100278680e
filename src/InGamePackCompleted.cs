/*
 * Shows the pack-completed badge by growing the cup evenly and unrolling the text vertically from
 * near zero to full size.
 */
using DG.Tweening;
using UnityEngine;

public class InGamePackCompleted : MonoBehaviour
{
    [SerializeField]
    private RectTransform cupRoot;

    [SerializeField]
    private RectTransform completedTextRoot;

    public void ShowPackCompleted(float duration = .25f)
    {
        gameObject.SetActive(true);
        cupRoot.localScale = Vector3.one * .01f;
        completedTextRoot.localScale = new Vector3(1f, .01f, 1f);

        DOTween.To(() =>
        {
            return 0f;
        },
        (f) =>
        {
            // OutBack lets f pass 1 briefly, so both overshoot before settling.
            cupRoot.localScale = new Vector3(f, f, f);
            completedTextRoot.localScale = new Vector3(1f, f, 1f);
        }, 1f, duration).SetEase(Ease.OutBack);
    }
}

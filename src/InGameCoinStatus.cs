/*
 * Shows the coin count and punches the coin icon on each collect; coinPos is the icon's world
 * position, used as the target for flying coins.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InGameCoinStatus : MonoBehaviour
{
    [SerializeField]
    private Image coinIcon;

    [SerializeField]
    private Text numberText;

    public void SetCoinNumber(int pCoinNumber)
    {
        numberText.text = string.Empty + pCoinNumber;
    }

    public void CoinCollect()
    {
        // Killing running tweens and resetting scale first keeps rapid collects from stacking
        // punches.
        coinIcon.rectTransform.DOKill();
        coinIcon.rectTransform.localScale = Vector3.one;
        coinIcon.rectTransform.DOPunchScale(Vector3.one * .1f, .1f);
    }

    public Vector3 coinPos { get { return coinIcon.transform.position; } }
}

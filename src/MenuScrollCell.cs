using TorraRia.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One row of the menu's lists, a pack or a shape. Rows are reused, so every update sets all of it.
/// </summary>
public class MenuScrollCell : EndLessScrollCell
{
    [SerializeField] private Button button;
    [SerializeField] private Text titleText;
    [SerializeField] private Text infoText;
    [SerializeField] private Image icon;
    [SerializeField] private Image background;
    [SerializeField] private GameObject lockObject;

    /// <summary>
    /// A null listener leaves the row locked: the lock shows and the button is off.
    /// </summary>
    public void Setup(string title, string info, Sprite iconSprite, Color color, UnityAction pListener)
    {
        titleText.text = title;
        infoText.text = info;
        icon.sprite = iconSprite;
        background.color = color;
        lockObject.SetActive(pListener == null);

        button.onClick.RemoveAllListeners();
        if (pListener != null)
        {
            button.onClick.AddListener(pListener);
        }
        button.interactable = pListener != null;
    }
}

/*
 * One cell of a cross-promotion list. SetupData copies an app record's title and info text into
 * the UI and colours the texts and backgrounds from its hex strings. SetupSprite assigns the
 * banner and icon images separately. appData returns the record last passed to SetupData, or the
 * one set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using Lunar.Common;

namespace Lunar.CrossPr
{
    public class CrossPrCell : MonoBehaviour
    {
        [SerializeField]
        private CrossPrAppData data;
        [SerializeField]
        private Image banner;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image iconBg;
        [SerializeField]
        private Text title;
        [SerializeField]
        private Text infoText;
        [SerializeField]
        private Image bg;

        public void SetupSprite(Sprite bannerSprite, Sprite iconSprite)
        {
            banner.sprite = bannerSprite;
            icon.sprite = iconSprite;
        }

        public void SetupData(CrossPrAppData data)
        {
            this.data = data;
            title.text = data.title;
            infoText.text = data.infoText;
            // Missing or unparseable colour strings fall back to black for the texts and white for
            // the backgrounds.
            title.color = UColorUtils.TryParseHexString(data.titleColor, Color.black);
            infoText.color = UColorUtils.TryParseHexString(data.infoTextColor, Color.black);
            bg.color = UColorUtils.TryParseHexString(data.bgColor, Color.white);
            iconBg.color = UColorUtils.TryParseHexString(data.iconBgColor, Color.white);
        }

        public CrossPrAppData appData => data;
    }
}

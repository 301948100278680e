using System;

namespace Lunar.CrossPr
{
    /// <summary>
    /// One promoted app as CrossPrCell shows it; colours are hex strings.
    /// </summary>
    [Serializable]
    public class CrossPrAppData
    {
        public string title;
        public string infoText;
        public string titleColor;
        public string infoTextColor;
        public string bgColor;
        public string iconBgColor;
    }
}

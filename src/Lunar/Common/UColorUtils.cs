/*
 * Parses HTML-style hex colour strings through ColorUtility, adding a leading '#' when it is
 * missing.
 */
using UnityEngine;

namespace Lunar.Common
{
    public class UColorUtils
    {
        public static void ParseHexString(string hexString, out Color color)
        {
            // Null or empty input becomes "#" and is passed on as is; whether the parse succeeds
            // is not reported.
            if (string.IsNullOrEmpty(hexString) || hexString[0] != '#')
            {
                hexString = '#' + hexString;
            }

            ColorUtility.TryParseHtmlString(hexString, out color);
        }

        public static Color TryParseHexString(string hexString, Color defaulResult)
        {
            Color result = defaulResult;
            if (string.IsNullOrEmpty(hexString))
            {
                return result;
            }

            // "FF0000" becomes "#FF0000" and parses to red; an unparseable string returns the
            // default.
            if (!ColorUtility.TryParseHtmlString(hexString[0] != '#' ? '#' + hexString : hexString, out result))
            {
                // On failure, the out value written by the parse is replaced with the default.
                result = defaulResult;
            }
            return result;
        }
    }
}

using UnityEngine.UI;

namespace SynoMex
{
    /// <summary>
    /// Localized texts: looks keys up in the loaded dictionary and fills format strings.
    /// </summary>
    public class LocalizeFormatHelper
    {
        /// <summary>
        /// The dictionary text for the key; a text the dictionary does not hold as a key (a tip
        /// already formatted, a message from the store) is given back as it is.
        /// </summary>
        public static string GetLocalizedString(string key)
        {
            return GameEntry.Localization.HasRawString(key) ? GameEntry.Localization.GetString(key) : key;
        }

        /// <summary>
        /// string.Format with the values in order, e.g. ("Lv.{0}", 3) gives "Lv.3".
        /// </summary>
        public static string FormatValue(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// The value is first written with the number format, e.g. ("{0}/s", 1.5m, "#,###.##")
        /// gives "1.5/s" and 1234.567m gives "1,234.57/s".
        /// </summary>
        public static string FormatValue(string format, decimal value, string valueFormat)
        {
            return string.Format(format, value.ToString(valueFormat));
        }

        /// <summary>
        /// Replaces the text of every Text whose text is a key of the loaded dictionary with the
        /// dictionary's text; other Texts (numbers, placeholders) are left as they are.
        /// </summary>
        public void LocalizedTexts(Text[] texts)
        {
            if (texts == null)
            {
                return;
            }

            foreach (Text text in texts)
            {
                if (text == null || string.IsNullOrEmpty(text.text))
                {
                    continue;
                }

                string key = text.text.Trim();
                if (GameEntry.Localization.HasRawString(key))
                {
                    text.text = GameEntry.Localization.GetString(key);
                }
            }
        }
    }
}

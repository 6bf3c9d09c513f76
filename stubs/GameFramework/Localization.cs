// Stand-in for GameFramework.Localization and UnityGameFramework.Runtime's LocalizationComponent and ConfigComponent (not the library): strings from XML dictionaries, configs from text.
using System;
using System.Collections.Generic;
using System.Xml;
using GameFramework.Localization;

namespace GameFramework.Localization
{
    /// <summary>
    /// Only some of the library's languages are listed, so the numeric values here differ from the
    /// library's Language enum, and an int cast to Language can name another language than it would
    /// there.
    /// </summary>
    public enum Language
    {
        Unspecified, Arabic, ChineseSimplified, ChineseTraditional, Dutch, English, French, German, Indonesian, Italian,
        Japanese, Korean, Polish, PortugueseBrazil, PortuguesePortugal, Russian, Spanish, Thai, Turkish, Vietnamese,
    }
}

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Dictionaries are read synchronously (ready when LoadDictionary returns), in the format
    /// &lt;Dictionaries&gt;&lt;Dictionary Language="English"&gt;&lt;String Key=".." Value=".."/&gt;..., keeping only the
    /// Dictionary elements of the current Language.
    /// </summary>
    public sealed class LocalizationComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, string> m_Strings = new Dictionary<string, string>();

        public Language Language { get; set; } = Language.English;

        /// <summary>The machine's language: English here.</summary>
        public Language SystemLanguage => Language.English;

        public void LoadDictionary(string dictionaryName, string dictionaryAssetName, int priority, object userData)
        {
            string text = ResourceComponent.ReadText(dictionaryAssetName);
            if (text == null)
            {
                Log.Error("Can not load dictionary '{0}' from '{1}'.", dictionaryName, dictionaryAssetName);
                return;
            }
            var xml = new XmlDocument();
            xml.LoadXml(text);
            foreach (XmlNode dictionary in xml.SelectNodes("/Dictionaries/Dictionary"))
            {
                if (dictionary.Attributes["Language"]?.Value != Language.ToString()) continue;
                foreach (XmlNode node in dictionary.SelectNodes("String"))
                {
                    string key = node.Attributes["Key"]?.Value, value = node.Attributes["Value"]?.Value;
                    if (string.IsNullOrEmpty(key) || value == null || m_Strings.ContainsKey(key))
                        Log.Warning("Can not add raw string with key '{0}' which may be invalid or duplicate.", key);
                    else m_Strings.Add(key, value);
                }
            }
        }

        /// <summary>The string formatted with args ("&lt;NoKey&gt;key" if missing); with no args the raw string.</summary>
        public string GetString(string key, params object[] args)
        {
            string value = GetRawString(key);
            if (value == null) return "<NoKey>" + key;
            if (args == null || args.Length == 0) return value;
            try
            {
                return string.Format(value, args);
            }
            catch (Exception e)
            {
                return string.Format("<Error>{0},{1},{2},{3}", key, value, string.Join(",", args), e.Message);
            }
        }

        public bool HasRawString(string key) => m_Strings.ContainsKey(key);

        public string GetRawString(string key) => m_Strings.TryGetValue(key, out string value) ? value : null;

        public void RemoveAllRawStrings() => m_Strings.Clear();
    }

    /// <summary>Configs read synchronously from text: one a line, tab-separated, name in column 1 and value in the last.</summary>
    public sealed class ConfigComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, string> m_Configs = new Dictionary<string, string>();

        public void LoadConfig(string configName, string configAssetName, int priority, object userData)
        {
            string text = ResourceComponent.ReadText(configAssetName);
            if (text == null)
            {
                Log.Warning("Can not load config '{0}' from '{1}'.", configName, configAssetName);
                return;
            }
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Length == 0 || line[0] == '#') continue;
                string[] columns = line.Split('\t');
                // Any line of three or more columns is taken, with its last column as the value,
                // and a repeated name overwrites the earlier one; the library's default config
                // helper wants exactly four columns and rejects a duplicate name.
                if (columns.Length >= 3) m_Configs[columns[1]] = columns[columns.Length - 1];
            }
        }

        public string GetString(string configName, string defaultValue = null) => m_Configs.TryGetValue(configName, out string v) ? v : defaultValue;
    }
}

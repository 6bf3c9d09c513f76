using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace SynoMex
{
    /// <summary>
    /// Music and sound switches and the language choice. A switch mutes or unmutes its sound
    /// group and keeps the choice under Setting.{Group}Muted; the language is kept under
    /// Setting.Language. ApplySavedSettings puts both back when the game starts.
    /// </summary>
    public class SettingForm : UGuiForm
    {
        /// <summary>
        /// The languages the game ships a dictionary for, in the order the language button goes
        /// through them.
        /// </summary>
        private static readonly Language[] s_Languages = { Language.English, Language.ChineseSimplified };

        [SerializeField]
        private Button MusicButton;
        [SerializeField]
        private Button SoundButton;
        [SerializeField]
        private Button LanguageButton;
        [SerializeField]
        private Button CloseButton;
        [SerializeField]
        private Text MusicStateText;
        [SerializeField]
        private Text SoundStateText;

        /// <summary>
        /// The key each Text held in the prefab, so the form can localize itself again after the
        /// language changes while it is open.
        /// </summary>
        private readonly Dictionary<Text, string> m_TextKeys = new Dictionary<Text, string>();

        /// <summary>
        /// Mutes the sound groups and sets the language as saved; run before the dictionary
        /// loads. A saved language the game does not ship is ignored.
        /// </summary>
        public static void ApplySavedSettings()
        {
            ApplyMute(SoundExtension.MusicGroup);
            ApplyMute(SoundExtension.UISoundGroup);

            string saved = GameEntry.PersistentData.GetStringValue(Constant.Setting.Language);
            Language language;
            if (Enum.TryParse(saved, out language) && Array.IndexOf(s_Languages, language) >= 0)
            {
                GameEntry.Localization.Language = language;
            }
        }

        private static string MutedKey(string soundGroupName)
        {
            return string.Format(Constant.Setting.SoundGroupMuted, soundGroupName);
        }

        private static bool IsMuted(string soundGroupName)
        {
            return GameEntry.PersistentData.GetBoolValue(MutedKey(soundGroupName));
        }

        private static void ApplyMute(string soundGroupName)
        {
            GameEntry.Sound.GetSoundGroup(soundGroupName).Mute = IsMuted(soundGroupName);
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            MusicButton.onClick.AddListener(() =>
            {
                SwitchMute(SoundExtension.MusicGroup);
            });
            SoundButton.onClick.AddListener(() =>
            {
                SwitchMute(SoundExtension.UISoundGroup);
            });
            LanguageButton.onClick.AddListener(NextLanguage);
            CloseButton.onClick.AddListener(() =>
            {
                PlaySound(Constant.Sound.ButtonTap);
                Close();
            });
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            UpdateStateTexts();
        }

        protected override void LocalizeAllTexts()
        {
            foreach (Text text in GetComponentsInChildren<Text>(true))
            {
                m_TextKeys[text] = text.text;
            }

            base.LocalizeAllTexts();
        }

        private void SwitchMute(string soundGroupName)
        {
            GameEntry.PersistentData.SetBoolValue(MutedKey(soundGroupName), !IsMuted(soundGroupName));
            ApplyMute(soundGroupName);
            // After the switch, so turning the sound on is heard and turning it off is not.
            PlaySound(Constant.Sound.ButtonTap);
            UpdateStateTexts();
        }

        /// <summary>
        /// Loads the next shipped language's dictionary in place of the current one, localizes
        /// this form again and fires ChangeLanguage for the rest of the game.
        /// </summary>
        private void NextLanguage()
        {
            PlaySound(Constant.Sound.ButtonTap);

            int index = Array.IndexOf(s_Languages, GameEntry.Localization.Language);
            Language language = s_Languages[(index + 1) % s_Languages.Length];
            GameEntry.PersistentData.SetStringValue(Constant.Setting.Language, language.ToString());
            GameEntry.Localization.Language = language;
            GameEntry.Localization.RemoveAllRawStrings();
            GameEntry.Localization.LoadDictionary(GameEntry.DictionaryName);

            foreach (KeyValuePair<Text, string> textKey in m_TextKeys)
            {
                textKey.Key.text = textKey.Value;
            }
            base.LocalizeAllTexts();
            UpdateStateTexts();

            CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
            ce.EventType = CommonEventType.ChangeLanguage;
            GameEntry.Event.Fire(this, ce);
        }

        private void UpdateStateTexts()
        {
            MusicStateText.text = StateText(IsMuted(SoundExtension.MusicGroup));
            SoundStateText.text = StateText(IsMuted(SoundExtension.UISoundGroup));
        }

        private static string StateText(bool muted)
        {
            return LocalizeFormatHelper.GetLocalizedString(muted ? "Setting_Off" : "Setting_On");
        }

        protected override void AndroidBackButtonClicked()
        {
            base.AndroidBackButtonClicked();

            Close();
        }
    }
}

/*
 * Tests the settings form and how its choices are stored and applied. Mutes are saved as
 * Setting.MusicMuted and Setting.UISoundMuted, and the language as Setting.Language. A full Game
 * toggles them and reloads its save folder. StartOn writes a PlayerPrefs.txt into a fresh
 * temporary folder and starts the game there, so a test can check how the saved values are applied
 * at start: the sound group mutes, the mute flag on the last played music, and the localization
 * language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFramework.Localization;
using UnityGameFramework.Runtime;
using Xunit;

namespace SynoMex.Tests
{
    public class SettingTests
    {
        [Fact]
        public void MutesAndLanguageAreKeptAndComeBackAfterARestart()
        {
            string saveFolder;
            using (var game = new Game())
            {
                // One click each on music, sound and language mutes both sounds and switches from
                // English to Simplified Chinese.
                game.Play("wait 2\nclick Button_Setting\nwait 1\nclick Button_Music\nclick Button_Sound\nclick Button_Language\nwait 1");
                Assert.Equal("text Text_Title: 顾客", game.Screen("text Text_Title"));
                Assert.Equal("text Text: Lv.1", game.Screen("text Text:"));
                game.Play("click Button_CloseSetting");
                Assert.DoesNotContain("SettingForm", game.Play("screen"));
                Dictionary<string, string> save = game.Save();
                Assert.Equal("1", save["Setting.MusicMuted"]);
                Assert.Equal("1", save["Setting.UISoundMuted"]);
                Assert.Equal("ChineseSimplified", save["Setting.Language"]);
                saveFolder = game.SaveFolder;
            }
            using (var again = new Game(saveFolder))
            {
                // After the restart the main form is already in Chinese, so the saved language is
                // applied at start.
                Assert.Equal("text Text_Level: 等级 0", again.Screen("text Text_Level"));
                again.Play("click Button_Setting\nwait 1");
                Assert.Equal("text Text_SoundState: 关", again.Screen("text Text_SoundState"));
                // A second language click switches back to English.
                again.Play("click Button_Language\nwait 1");
                Assert.Equal("text Text_Title: Customers", again.Screen("text Text_Title"));
                Assert.Equal("text Text_Level: Level 0", again.Screen("text Text_Level"));
                Assert.DoesNotContain("[Exception]", again.Output.ToString());
            }
        }

        static void StartOn(string prefs)
        {
            // A GUID in the folder name keeps each start apart from any other test's prefs.
            string folder = Path.Combine(Path.GetTempPath(), "synomex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "PlayerPrefs.txt"), prefs);
            Player.Program.Start(folder);
        }

        [Theory]
        [InlineData("i\tSetting.MusicMuted\t1\ns\tSetting.Language\tChineseSimplified\n", true, Language.ChineseSimplified, "等级 {0}")]
        [InlineData("s\tSetting.Language\tGerman\n", false, Language.English, "Level {0}")]
        public void TheStartAppliesTheSavedMuteAndAShippedLanguage(string prefs, bool musicMuted, Language language, string levelText)
        {
            StartOn(prefs);
            Assert.Equal(musicMuted, GameEntry.Sound.GetSoundGroup(SoundExtension.MusicGroup).Mute);
            // The music already playing must carry the saved mute, not just the group.
            Assert.Equal(musicMuted, GameEntry.Sound.Played.Last(s => s.SoundGroupName == SoundExtension.MusicGroup).Muted);
            Assert.Equal(language, GameEntry.Localization.Language);
            Assert.Equal(levelText, LocalizeFormatHelper.GetLocalizedString("Level_Level"));
        }

        [Fact]
        public void ASecondClickUnmutesAndTheTapIsHeard()
        {
            StartOn("i\tSetting.UISoundMuted\t1\n");
            var output = new StringWriter();
            Player.Program.Run("click Button_Setting", output);
            Player.Program.Wait(1);
            Player.Program.Run("click Button_Sound", output);
            Assert.False(GameEntry.PersistentData.GetBoolValue(Constant.Setting.UISoundMuted));
            Assert.False(GameEntry.Sound.GetSoundGroup(SoundExtension.UISoundGroup).Mute);
            Assert.False(GameEntry.Sound.Played.Last().Muted);
            // Nothing written means both clicks found active buttons.
            Assert.Equal("", output.ToString());
        }
    }
}

using GameFramework.DataTable;
using GameFramework.Sound;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    /// <summary>
    /// 声音组件扩展。
    /// Sound ids are DRUISound rows played in the "UISound" group; music ids are DRMusic rows
    /// played looping in the "Music" group. The group names match the Constant.Setting keys
    /// (Setting.UISoundMuted, Setting.MusicMuted).
    /// </summary>
    public static class SoundExtension
    {
        public const string MusicGroup = "Music";
        public const string UISoundGroup = "UISound";

        private static int? s_MusicSerialId = null;

        /// <summary>
        /// Stops the music playing now, then plays the DRMusic row of this id on a loop. Returns
        /// the serial id, or null when the table has no such row.
        /// </summary>
        public static int? PlayMusic(this SoundComponent soundComponent, int musicId, object userData = null)
        {
            StopMusic(soundComponent);

            IDataTable<DRMusic> dtMusic = GameEntry.DataTable.GetDataTable<DRMusic>();
            DRMusic drMusic = dtMusic.GetDataRow(musicId);
            if (drMusic == null)
            {
                Log.Warning("Can not load music '{0}' from data table.", musicId.ToString());
                return null;
            }

            PlaySoundParams playSoundParams = new PlaySoundParams();
            playSoundParams.Priority = 64;
            playSoundParams.Loop = true;
            playSoundParams.VolumeInSoundGroup = 1f;
            playSoundParams.SpatialBlend = 0f;
            s_MusicSerialId = soundComponent.PlaySound(AssetUtility.GetMusicAsset(drMusic.AssetName), MusicGroup,
                Constant.AssetPriority.MusicAsset, playSoundParams, userData);
            return s_MusicSerialId;
        }

        public static void StopMusic(this SoundComponent soundComponent)
        {
            if (!s_MusicSerialId.HasValue)
            {
                return;
            }

            soundComponent.StopSound(s_MusicSerialId.Value);
            s_MusicSerialId = null;
        }

        /// <summary>
        /// Plays the DRUISound row of this id once (see Constant.Sound for the ids). Returns the
        /// serial id, or null when the table has no such row.
        /// </summary>
        public static int? PlaySound(this SoundComponent soundComponent, int soundId, object userData = null)
        {
            IDataTable<DRUISound> dtSound = GameEntry.DataTable.GetDataTable<DRUISound>();
            DRUISound drSound = dtSound.GetDataRow(soundId);
            if (drSound == null)
            {
                Log.Warning("Can not load sound '{0}' from data table.", soundId.ToString());
                return null;
            }

            PlaySoundParams playSoundParams = new PlaySoundParams();
            playSoundParams.Priority = drSound.Priority;
            playSoundParams.Loop = false;
            playSoundParams.VolumeInSoundGroup = drSound.Volume;
            playSoundParams.SpatialBlend = 0f;
            return soundComponent.PlaySound(AssetUtility.GetUISoundAsset(drSound.AssetName), UISoundGroup,
                Constant.AssetPriority.UISoundAsset, playSoundParams, userData);
        }

        /// <summary>
        /// A SoundType's value is its DRUISound id.
        /// </summary>
        public static int? PlaySound(this SoundComponent soundComponent, SoundType soundType)
        {
            return PlaySound(soundComponent, (int)soundType);
        }
    }
}

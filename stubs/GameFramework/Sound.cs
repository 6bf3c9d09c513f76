// Stand-in for GameFramework.Sound and UnityGameFramework.Runtime.SoundComponent (not the library): records what plays in which group, honours each group's mute.
using System.Collections.Generic;
using GameFramework.Sound;

namespace GameFramework.Sound
{
    public sealed class PlaySoundParams
    {
        public float Time { get; set; }
        public bool MuteInSoundGroup { get; set; }
        public bool Loop { get; set; }
        public int Priority { get; set; }
        public float VolumeInSoundGroup { get; set; } = 1f;
        public float FadeInSeconds { get; set; }
        public float Pitch { get; set; } = 1f;
        public float SpatialBlend { get; set; }
    }

    public interface ISoundGroup
    {
        string Name { get; }
        bool Mute { get; set; }
        float Volume { get; set; }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class SoundGroup : ISoundGroup
    {
        public string Name { get; internal set; }
        public bool Mute { get; set; }
        public float Volume { get; set; } = 1f;
    }

    /// <summary>One sound asked for: Muted tells whether its group (or its params) muted it; Stopped is set by StopSound.</summary>
    public sealed class PlayedSound
    {
        public int SerialId;
        public string AssetName;
        public string SoundGroupName;
        public bool Loop;
        public bool Muted;
        public bool Stopped;
        public object UserData;
    }

    public sealed class SoundComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, SoundGroup> m_Groups = new Dictionary<string, SoundGroup>();
        private int m_Serial;

        /// <summary>Every sound asked for, in order (the host and tests read it).</summary>
        public readonly List<PlayedSound> Played = new List<PlayedSound>();

        /// <summary>The group of that name (made on first use).</summary>
        public SoundGroup GetSoundGroup(string soundGroupName)
        {
            // Any name makes a group with volume 1 and no mute; the library's GetSoundGroup gives
            // null for a group not added first, and playing into such a group fails.
            if (!m_Groups.TryGetValue(soundGroupName, out var group)) m_Groups[soundGroupName] = group = new SoundGroup { Name = soundGroupName };
            return group;
        }

        public int PlaySound(string soundAssetName, string soundGroupName, int priority = 0, PlaySoundParams playSoundParams = null, object userData = null)
        {
            SoundGroup group = GetSoundGroup(soundGroupName);
            var sound = new PlayedSound
            {
                SerialId = ++m_Serial, AssetName = soundAssetName, SoundGroupName = soundGroupName,
                Loop = playSoundParams != null && playSoundParams.Loop,
                Muted = group.Mute || (playSoundParams != null && playSoundParams.MuteInSoundGroup),
                UserData = userData,
            };
            Played.Add(sound);
            return sound.SerialId;
        }

        public bool StopSound(int serialId, float fadeOutSeconds = 0f)
        {
            PlayedSound sound = Played.Find(s => s.SerialId == serialId && !s.Stopped);
            if (sound == null) return false;
            sound.Stopped = true;
            return true;
        }

        public void StopAllLoadedSounds(float fadeOutSeconds = 0f)
        {
            foreach (var sound in Played) sound.Stopped = true;
        }
    }
}

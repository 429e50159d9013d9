/*
 * Plays, pauses, resumes and stops music and effects by sound type, looking up each type's path in
 * SoundData and passing it to the Sound singleton. Play calls and IsPlayingBgm pass the full path,
 * while pause, resume and stop pass only the file name. The current music track is remembered, so
 * starting a new track stops the old one. Playback is skipped when the player's music or effects
 * setting is off, and every method that takes a sound type ignores NONE and MAX.
 */
using UnityEngine;

namespace SOLVITIX
{
    /*
     * SndMgr(Sound Manager) class.
     */
    public class SndMgr
    {
        /// <summary>
        /// PlayBgm sets this even when music is off, so it names the requested track; it is cleared
        /// when that track is stopped.
        /// </summary>
        public static eSOUND_TYPE CURR_BGM { get; private set; }
        public static string CURR_BGM_NAME { get; private set; }

        /// <summary>
        /// Releases the loaded clips and forgets the current track.
        /// </summary>
        public static void Free()
        {
            Singleton<Sound>.Instance.FreeClip();
            CURR_BGM = eSOUND_TYPE.NONE;
            CURR_BGM_NAME = string.Empty;
        }
        public static void PlayBgm(int _id, bool _loop = true)
        {
            PlayBgm((eSOUND_TYPE)_id, _loop);
        }
        public static void PlayBgm(eSOUND_TYPE _type, bool _loop = true)
        {
            if (_type == eSOUND_TYPE.NONE || _type == eSOUND_TYPE.MAX)
                return;

            // Stops the recorded track before switching.
            StopBgm();
            CURR_BGM = _type;
            CURR_BGM_NAME = SoundData.GetPath(_type);

            // Music plays at half volume, and nothing starts when music is off.
            if (PlayerData.BGM)
                Singleton<Sound>.Instance.PlayBgm(CURR_BGM_NAME, 0.5f, _loop);
        }
        public static void PauseBgm(eSOUND_TYPE _type)
        {
            if (_type == eSOUND_TYPE.NONE || _type == eSOUND_TYPE.MAX)
                return;

            var name = SoundData.GetPath(_type);
            // Pause, resume and stop use only the file name after the last '/': "bgm/main"
            // becomes "main".
            var s_idx = name.LastIndexOf('/');
            if (s_idx >= 0)
                name = name.Substring(s_idx + 1);
            Singleton<Sound>.Instance.PauseBgm(name);
        }
        public static void ResumeBgm(eSOUND_TYPE _type)
        {
            if (_type == eSOUND_TYPE.NONE || _type == eSOUND_TYPE.MAX)
                return;

            // With music off, nothing is resumed.
            if (PlayerData.BGM)
            {
                var name = SoundData.GetPath(_type);
                var s_idx = name.LastIndexOf('/');
                if (s_idx >= 0)
                    name = name.Substring(s_idx + 1);
                Singleton<Sound>.Instance.ResumeBgm(name);
            }
        }
        public static void StopBgm()
        {
            if (CURR_BGM == eSOUND_TYPE.NONE || CURR_BGM == eSOUND_TYPE.MAX)
                return;
            StopBgm(CURR_BGM);
        }
        /// <summary>
        /// Clears the current track only if it is the one being stopped.
        /// </summary>
        public static void StopBgm(eSOUND_TYPE _type)
        {
            if (_type == eSOUND_TYPE.NONE || _type == eSOUND_TYPE.MAX)
                return;

            var name = SoundData.GetPath(_type);
            var s_idx = name.LastIndexOf('/');
            if (s_idx >= 0)
                name = name.Substring(s_idx + 1);
            Singleton<Sound>.Instance.StopBgm(name);
            if (CURR_BGM == _type)
            {
                CURR_BGM = eSOUND_TYPE.NONE;
                CURR_BGM_NAME = string.Empty;
            }
        }
        public static bool IsPlayingBgm(eSOUND_TYPE _type)
        {
            if (_type == eSOUND_TYPE.NONE || _type == eSOUND_TYPE.MAX)
                return false;

            // Sound keys its loaded clips by the full Resources path.
            return Singleton<Sound>.Instance.IsPlayingBgm(SoundData.GetPath(_type));
        }
        /// <summary>
        /// Effects do not loop by default and are skipped when effects are off.
        /// </summary>
        public static void PlayEff(eSOUND_TYPE _type, bool _loop = false)
        {
            if (_type == eSOUND_TYPE.NONE || _type == eSOUND_TYPE.MAX)
                return;

            if (PlayerData.FX)
                Singleton<Sound>.Instance.PlayEff(SoundData.GetPath(_type), _loop);
        }
        public static void StopEff(eSOUND_TYPE _type)
        {
            if (_type == eSOUND_TYPE.NONE || _type == eSOUND_TYPE.MAX)
                return;

            var name = SoundData.GetPath(_type);
            var s_idx = name.LastIndexOf('/');
            if (s_idx >= 0)
                name = name.Substring(s_idx + 1);
            Singleton<Sound>.Instance.StopEff(name);
        }
    }
}

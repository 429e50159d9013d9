/*
 * Singleton audio manager that plays background music and effects through pools of AudioSource
 * components on its own GameObject. Static arrays indexed by type hold the source lists (music,
 * effects) and the clip caches (Resources loads and file loads, both keyed by path), and OnInit,
 * run from Awake, rebuilds them. A play request resolves a clip, takes the first idle source of
 * that type or adds a new one, and starts it. File paths are loaded in a coroutine first. Stop,
 * pause and playing checks find sources by clip name, and FreeClip empties both caches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SOLVITIX
{
    /// <summary>
    /// 사운드 매니저
    /// </summary>
    public class Sound : Singleton<Sound>
    {
        // 볼륨
        static float mBgmVolume = 1.0f;

        /// <summary>
        /// Default volumes for new plays of each type. They are static, so they outlive the
        /// instance, and the setters keep them within 0..1.
        /// </summary>
        static float mEffVolume = 1.0f;

        // 타입
        private const byte TYPE_BGM = 0;
        private const byte TYPE_EFF = 1;

        // 리소스 타입
        private const byte CLIP_RES = 0;
        /// <summary>
        /// Index into mAudioClips: 0 caches Resources loads and 1 caches clips read from files.
        /// </summary>
        private const byte CLIP_EXTERNAL = 1;

        // 오디오들
        static List<AudioSource>[] mAudioSources = new List<AudioSource>[2];
        /// <summary>
        /// The two slots of each array stay null until OnInit fills them, so any use before OnInit
        /// would reach a null list.
        /// </summary>
        static Dictionary<string, AudioClip>[] mAudioClips = new Dictionary<string, AudioClip>[2];

        /// <summary>
        /// Carries the listener and every pooled AudioSource.
        /// </summary>
        GameObject mGo;
        public static float BGM_VOLUME
        {
            get
            {
                return mBgmVolume;
            }
        }
        public static float EFF_VOLUME
        {
            get
            {
                return mEffVolume;
            }
        }

        protected override void OnInit()
        {
            mGo = gameObject;
            mGo.AddComponent<AudioListener>();
            // Each OnInit replaces the static lists and caches with empty ones. It then
            // pre-creates one idle effect source and one idle music source, each with no clip.
            for (int i = 0; i < mAudioSources.Length; ++i)
            {
                mAudioSources[i] = new List<AudioSource>();
            }
            for (int i = 0; i < mAudioClips.Length; ++i)
            {
                mAudioClips[i] = new Dictionary<string, AudioClip>();
            }
            // 처음 두개 에셋 생성
            AddAudioSource(TYPE_EFF, null, EFF_VOLUME, false);
            AddAudioSource(TYPE_BGM, null, BGM_VOLUME, false);
        }

        protected override void OnFree()
        {
            // Stops and releases clips and forgets the pooled sources, then asks Unity to unload
            // unreferenced assets, so the Resources clips FreeClip dropped can go if nothing else
            // holds them.
            FreeClip();
            if (mAudioSources != null) {
                for (int i = 0; i < mAudioSources.Length; ++i) {
                    if (null != mAudioSources[i])
                        mAudioSources[i].Clear();
                }
            }
            Resources.UnloadUnusedAssets();
        }
        // 오디오 소스 추가
        private AudioSource AddAudioSource(byte _type, AudioClip _clip, float _volume, bool _loop)
        {
            // New sources start idle with playOnAwake off and stay in the list. Nothing removes
            // them, so a list grows to the peak number of overlapping sounds.
            AudioSource source = mGo.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.mute = false;
            source.clip = _clip;
            source.volume = _volume;
            source.loop = _loop;
            mAudioSources[_type].Add(source);
            return source;
        }
        // 오디오 소스 얻기
        private AudioSource GetAudioSource(byte _type, AudioClip _clip, float _volume, bool _loop)
        {
            AudioSource source = null;
            // Reuses the first source that has no clip or is not playing, overwriting its clip,
            // volume and loop. Unity reports a paused source as not playing, so it can be taken
            // over. When all are busy a source is added: three overlapping effects starting from
            // one pooled source end with three.
            for (int i = 0; i < mAudioSources[_type].Count; ++i)
            {
                source = mAudioSources[_type][i];
                if (source.clip == null || !source.isPlaying)
                {
                    source.clip = _clip;
                    source.volume = _volume;
                    source.loop = _loop;
                    return source;
                }
            }
            return AddAudioSource(_type, _clip, _volume, _loop);
        }
        /// <summary>
        /// 볼륨 조절 (배경음)
        /// </summary>
        public void SetBgmVolume(float _volume)
        {
            // Clamped to 0..1 and pushed to every music source, including ones started with an
            // explicit volume, so a per-call volume lasts only until the next setter call. For
            // example, 1.5 becomes 1.
            mBgmVolume = _volume;
            if (mBgmVolume <= 0)
                mBgmVolume = 0;
            else if (mBgmVolume >= 1)
                mBgmVolume = 1;

            for (int i = 0; i < mAudioSources[TYPE_BGM].Count; i++)
            {
                mAudioSources[TYPE_BGM][i].volume = mBgmVolume;
            }
        }

        /// <summary>
        /// 볼륨 조절 (효과음)
        /// </summary>
        public void SetEffVolume(float _volume)
        {
            // Same clamp and push as for music, applied to the effect list.
            mEffVolume = _volume;
            if (mEffVolume <= 0)
                mEffVolume = 0;
            else if (mEffVolume >= 1)
                mEffVolume = 1;

            for (int i = 0; i < mAudioSources[TYPE_EFF].Count; ++i)
            {
                mAudioSources[TYPE_EFF][i].volume = mEffVolume;
            }
        }

        #region 음악 재생
        /// <summary>
        /// Common path for all plays: pick a source, then start it.
        /// </summary>
        private void Play(byte _type, AudioClip _clip, float _volume, bool _loop)
        {
            AudioSource source = GetAudioSource(_type, _clip, _volume, _loop);
            source.Play();
        }
        // 음악 재생
        public void PlayBgm(string _filepath, bool _loop = true)
        {
            // Path overloads load through GetResClip, and a path Resources cannot find yields a
            // null clip.
            Play(TYPE_BGM, GetResClip(_filepath), BGM_VOLUME, _loop);
        }
        // 음악 재생 (볼륨)
        public void PlayBgm(string _filepath, float _volume, bool _loop = true)
        {
            Play(TYPE_BGM, GetResClip(_filepath), _volume, _loop);
        }
        public void PlayBgm(AudioClip _clip, bool _loop = true)
        {
            Play(TYPE_BGM, _clip, BGM_VOLUME, _loop);
        }
        // 음악 재생 (볼륨)
        public void PlayBgm(AudioClip _clip, float _volume, bool _loop = true)
        {
            Play(TYPE_BGM, _clip, _volume, _loop);
        }
        // 음악 재생
        public void PlayBgm(bool _external, string _filepath, bool _loop = true)
        {
            // When the file is not yet cached, playback starts only after the load finishes, some
            // frames after this call returns.
            if (_external)
                StartCoroutine(PlayExternal(TYPE_BGM, _filepath, BGM_VOLUME, _loop));
            else
                Play(TYPE_BGM, GetResClip(_filepath), BGM_VOLUME, _loop);
        }
        // 음악 재생 (볼륨)
        public void PlayBgm(bool _external, string _filepath, float _volume, bool _loop = true)
        {
            if (_external)
                StartCoroutine(PlayExternal(TYPE_BGM, _filepath, _volume, _loop));
            else
                Play(TYPE_BGM, GetResClip(_filepath), _volume, _loop);
        }

        // 효과음 재생
        public void PlayEff(string _filepath, bool _loop = false)
        {
            // Effects default to no loop and the effect volume, and otherwise mirror the music
            // overloads.
            Play(TYPE_EFF, GetResClip(_filepath), EFF_VOLUME, _loop);
        }
        // 효과음 재생 (볼륨)
        public void PlayEff(string _filepath, float _volume, bool _loop = false)
        {
            Play(TYPE_EFF, GetResClip(_filepath), _volume, _loop);
        }
        public void PlayEff(AudioClip _clip, bool _loop = false)
        {
            Play(TYPE_EFF, _clip, EFF_VOLUME, _loop);
        }
        // 효과음 재생 (볼륨)
        public void PlayEff(AudioClip _clip, float _volume, bool _loop = false)
        {
            Play(TYPE_EFF, _clip, _volume, _loop);
        }
        // 효과음 재생
        public void PlayEff(bool _external, string _filepath, bool _loop = false)
        {
            if (_external)
                StartCoroutine(PlayExternal(TYPE_EFF, _filepath, EFF_VOLUME, _loop));
            else
                Play(TYPE_EFF, GetResClip(_filepath), EFF_VOLUME, _loop);
        }
        // 효과음 재생 (볼륨)
        public void PlayEff(bool _external, string _filepath, float _volume, bool _loop = false)
        {
            if (_external)
                StartCoroutine(PlayExternal(TYPE_EFF, _filepath, _volume, _loop));
            else
                Play(TYPE_EFF, GetResClip(_filepath), _volume, _loop);
        }
        #endregion

        #region 음악 정지
        // 정지
        public void Stop(string _name)
        {
            // Matches clip names in both lists. Names are Resources asset names or, for files, the
            // file name without folder and extension.
            StopBgm(_name);
            StopEff(_name);
        }
        // 배경음악 정지
        public void StopBgm(string _name)
        {
            Stop(TYPE_BGM, _name);
        }
        // 효과음 정지
        public void StopEff(string _name)
        {
            Stop(TYPE_EFF, _name);
        }
        // 정지
        private void Stop(byte _type, string _name)
        {
            // Each matching source is stopped and its clip cleared, which makes it free for
            // GetAudioSource.
            List<AudioSource> sources = mAudioSources[_type];
            for (int i = 0; i < sources.Count; ++i)
            {
                AudioSource source = sources[i];
                if (source.clip != null && source.clip.name.Equals(_name))
                {
                    source.Stop();
                    source.clip = null;
                }
            }
        }
        // 모두 정지
        public void Stop()
        {
            StopBgm();
            StopEff();
        }
        // 배경음악 정지
        public void StopBgm()
        {
            Stop(TYPE_BGM);
        }
        // 효과음 정지
        public void StopEff()
        {
            Stop(TYPE_EFF);
        }
        // 정지
        private void Stop(byte _type)
        {
            // Clearing the clip after Stop leaves every source of the type idle and reusable.
            List<AudioSource> sources = mAudioSources[_type];
            for (int i = 0; i < sources.Count; ++i)
            {
                AudioSource source = sources[i];
                if (source.clip != null)
                {
                    source.Stop();
                    source.clip = null;
                }
            }
        }
        // 배경음악 일시정지
        public void PauseBgm(string _name)
        {
            // Pause and resume touch only music sources whose clip has this name. Sources with no
            // clip are skipped.
            List<AudioSource> sources = mAudioSources[TYPE_BGM];
            for (int i = 0; i < sources.Count; ++i)
            {
                AudioSource source = sources[i];
                if (source.clip != null && source.clip.name.Equals(_name))
                    source.Pause();
            }
        }
        // 배경음악 재시작
        public void ResumeBgm(string _name)
        {
            List<AudioSource> sources = mAudioSources[TYPE_BGM];
            for (int i = 0; i < sources.Count; ++i)
            {
                AudioSource source = sources[i];
                if (source.clip != null && source.clip.name.Equals(_name))
                    source.UnPause();
            }
        }
        #endregion

        #region 메모리 관리
        /// <summary>
        /// Resources 사운드 얻기
        /// </summary>
        private AudioClip GetResClip(string _filepath)
        {
            // Caches whatever Resources.Load returns, including null for a missing path, so later
            // calls return the cached result without loading again.
            if (!mAudioClips[CLIP_RES].ContainsKey(_filepath))
            {
                mAudioClips[CLIP_RES].Add(_filepath, (AudioClip)Resources.Load(_filepath, typeof(AudioClip)));
            }
            return mAudioClips[CLIP_RES][_filepath];
        }

        /// <summary>
        /// 오디오 클립 해제
        /// </summary>
        public void FreeClip()
        {
            // Stops everything first, so no source keeps playing a clip that is being released.
            Stop();
            List<string> protoKeys = new List<string>(mAudioClips[CLIP_RES].Keys);
            foreach (string key in protoKeys)
            {
                // Resources clips are only dereferenced, not destroyed, since they remain assets
                // managed by Unity.
                mAudioClips[CLIP_RES][key] = null;
            }
            mAudioClips[CLIP_RES].Clear();

            protoKeys = new List<string>(mAudioClips[CLIP_EXTERNAL].Keys);
            foreach (string key in protoKeys)
            {
                // File clips were created at runtime, so they are destroyed explicitly before the
                // cache is emptied.
                if (null != mAudioClips[CLIP_EXTERNAL][key])
                {
                    Destroy(mAudioClips[CLIP_EXTERNAL][key]);
                }
                mAudioClips[CLIP_EXTERNAL][key] = null;
            }
            mAudioClips[CLIP_EXTERNAL].Clear();
        }
        #endregion

        #region 로드 관련
        // 오디오 다운로드 및 캐싱
        private IEnumerator PlayExternal(byte _type, string _filepath, float _volume, bool _loop = false)
        {
            if (mAudioClips[CLIP_EXTERNAL].ContainsKey(_filepath))
            {
                Play(_type, mAudioClips[CLIP_EXTERNAL][_filepath], _volume, _loop);
                yield break;
            }
            using (WWW www = new WWW("file:///" + _filepath))
            {
                yield return www;
                if (null != www) {
                    // On an error, or when no clip comes back, nothing plays and nothing is
                    // cached, so a later call tries the file again.
                    if (string.IsNullOrEmpty(www.error) && www.GetAudioClip() != null)
                    {
                        AudioClip clip = www.GetAudioClip();
                        string name = _filepath;
                        // Names the clip after the file, so the path music/intro.ogg gives intro.
                        // That is the name the stop, pause and resume methods match.
                        int last = name.LastIndexOf('/');
                        if (last >= 0)
                            name = name.Substring(last + 1);
                        last = name.LastIndexOf('.');
                        if (last >= 0)
                            name = name.Remove(last);
                        clip.name = name;
                        // When the same path finished loading twice, the clip cached first is
                        // played and this copy destroyed.
                        if (mAudioClips[CLIP_EXTERNAL].ContainsKey(_filepath))
                        {
                            Destroy(clip);
                            clip = mAudioClips[CLIP_EXTERNAL][_filepath];
                        }
                        else
                            mAudioClips[CLIP_EXTERNAL].Add(_filepath, clip);
                        Play(_type, clip, _volume, _loop);
                    }
                    www.Dispose();
                }
            }
        }
        #endregion

        #region 음악 재생 중인지 체크
        // 음악 재생중인 체크
        public bool IsPlayingBgm(string _filepath)
        {
            // Answers only for paths already loaded through GetResClip. File paths and paths never
            // loaded give false.
            if (!mAudioClips[CLIP_RES].ContainsKey(_filepath))
                return false;

            if (null == mAudioClips[CLIP_RES][_filepath])
                return false;

            AudioSource source = null;
            string audioName = mAudioClips[CLIP_RES][_filepath].name;
            // Returns the state of the first music source whose clip has the same name, without
            // looking further. A paused source reports false.
            for (int i = 0; i < mAudioSources[TYPE_BGM].Count; ++i)
            {
                source = mAudioSources[TYPE_BGM][i];
                if (null != source.clip && source.clip.name == audioName)
                {
                    return source.isPlaying;
                }
            }
            return false;
        }
        #endregion
    }
}

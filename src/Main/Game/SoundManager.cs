/*
 * Plays looping background music chosen per world and short sound effects through AudioSources it
 * creates itself, and keeps one shared volume level. Awake publishes the static Instance and adds
 * one music source plus eight effect sources to the same GameObject, so every other method needs
 * Awake to have run first. PlayBGM takes a clip from the world's AudioClipSet and fades the music
 * source to silence with DOTween. It then swaps the clip and restores the volume last given to
 * SetVolume. PlaySE plays a one-shot on the first idle effect source, and FadeVolume tweens every
 * source at once.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Main.Game
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake with no check, so if several instances wake, the last one to run holds
        /// it.
        /// </summary>
        public static SoundManager Instance { get; private set; }

        public enum BGMType
        {
            Main,
            Game,
            Clear,
        }

        public enum SEType
        {
            Select,
            ConnectOne,
            ConnectAll,
            Hint,
        }

        /// <summary>
        /// Serializable so each world's clips can be filled in the Inspector; PlayBGM finds a set
        /// by its list position, not by WorldNubmer.
        /// </summary>
        [System.Serializable]
        public class AudioClipSet
        {
            #region Member Variables

            public int WorldNubmer;

            public AudioClip MainBgmAudioClip;

            public List<AudioClip> GameBgmAudioClipList;

            #endregion Member Variables

            #region Method

            public AudioClip GetRandomGameBgm()
            {
                return GameBgmAudioClipList.Random();
            }

            #endregion Method
        }

        #region Member Variables

        [SerializeField]
        private List<AudioClipSet> audioClipSetList;

        [SerializeField]
        private AudioClip selectSE;

        [SerializeField]
        private AudioClip connectOneSE;

        [SerializeField]
        private AudioClip connectAllSE;

        [SerializeField]
        private AudioClip hintSE;

        private AudioSource bgmAudioSource;

        /// <summary>
        /// Eight sources cap how many effects sound at once; a request made while all eight are
        /// busy is dropped by PlaySE.
        /// </summary>
        private readonly AudioSource[] seAudioSources = new AudioSource[8];

        /// <summary>
        /// Starts at 0 and changes only in SetVolume; PlayBGM restores the music source to this
        /// value after its fade-out.
        /// </summary>
        private float currentVolume;

        #endregion Member Variables

        #region Unity Lifecycle

        public SoundManager()
        { }

        private void Awake()
        {
            Instance = this;

            bgmAudioSource = gameObject.AddComponent<AudioSource>();
            for (int i = 0; i < seAudioSources.Length; i++ )
            {
                seAudioSources[i] = gameObject.AddComponent<AudioSource>();
            }
        }

        #endregion Unity Lifecycle

        #region Method

        public void PlayBGM(BGMType type, int worldNumber)
        {
            AudioClip clip = null;
            // Looked up for every type, Clear included, so a worldNumber outside the list throws
            // before any playback.
            var set = audioClipSetList[worldNumber];
            switch(type)
            {
            case BGMType.Main:
                clip = set.MainBgmAudioClip;
                break;
            case BGMType.Game:
                clip = set.GetRandomGameBgm();
                break;
            case BGMType.Clear:
                StopBGM();
                break;
            }
            // Requesting the clip that is already playing leaves the music running without a fade,
            // e.g. calling Main twice on one world.
            if((bgmAudioSource.clip == clip) && bgmAudioSource.isPlaying)
            {
                return;
            }

            // The 0.1 second fade leaves volume at 0, which is why the callback sets volume back
            // before Play.
            bgmAudioSource.DOFade(0f, 0.1f).OnComplete(()=>
            {
                bgmAudioSource.clip = clip;
                bgmAudioSource.loop = true;
                bgmAudioSource.volume = currentVolume;
                bgmAudioSource.Play();
            });
        }

        public void StopBGM()
        {
            bgmAudioSource.Stop();
        }

        public void PlaySE(SEType type)
        {
            AudioClip clip = null;
            switch(type)
            {
            case SEType.Select:
                clip = selectSE;
                break;
            case SEType.ConnectOne:
                clip = connectOneSE;
                break;
            case SEType.ConnectAll:
                clip = connectAllSE;
                break;
            case SEType.Hint:
                clip = hintSE;
                break;
            }

            // Uses only the first idle source, so overlapping effects spread across the pool.
            foreach(AudioSource source in seAudioSources)
            {
                if(!source.isPlaying)
                {
                    source.PlayOneShot(clip);
                    break;
                }
            }
        }

        public void SetVolume(float volume)
        {
            currentVolume = volume;
            bgmAudioSource.volume = volume;

            foreach(AudioSource source in seAudioSources)
            {
                source.volume = volume;
            }
        }

        /// <summary>
        /// Leaves currentVolume unchanged, so the next PlayBGM resets the music to the SetVolume
        /// level.
        /// </summary>
        public void FadeVolume(float volume, float duration = 1.0f)
        {
            bgmAudioSource.DOFade(volume, duration);

            foreach(AudioSource source in seAudioSources)
            {
                source.DOFade(volume, duration);
            }
        }

        #endregion Method
    }
}

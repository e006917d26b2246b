using UnityEngine;

namespace ChildPaintGame
{
    /// <summary>
    /// The one sound player, kept across scenes. Effects play only while sound is on, and the
    /// music is muted while it is off.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager instance;
        public static bool isSoundOn = true;

        public AudioSource musicSource;
        public AudioSource effectSource;
        public AudioClip btnClip;
        public AudioClip btnClip2;
        public AudioClip clickClip;
        public AudioClip winClip;
        public AudioClip popClip;

        void Awake()
        {
            // A copy brought in by a later scene gives way to the one already kept.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
            UpdateMusic();
        }

        public void UpdateMusic()
        {
            if (musicSource != null)
            {
                musicSource.mute = !isSoundOn;
            }
        }

        void Play(AudioClip clip)
        {
            if (isSoundOn && clip != null && effectSource != null)
            {
                effectSource.PlayOneShot(clip);
            }
        }

        public void PlayBtnSound()
        {
            Play(btnClip);
        }

        public void PlayBtnSound2()
        {
            Play(btnClip2);
        }

        public void GamePlayCilck()
        {
            Play(clickClip);
        }

        public void PlayWin()
        {
            Play(winClip);
        }

        public void PlayPop()
        {
            Play(popClip);
        }
    }
}

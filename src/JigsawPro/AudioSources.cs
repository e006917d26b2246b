using UnityEngine;

namespace JigsawPro
{
    /// <summary>
    /// Holds the level picker's background music source, muted while sound is off.
    /// </summary>
    public class AudioSources : MonoBehaviour
    {
        public static AudioSources instance;
        public AudioSource music;

        void Awake()
        {
            instance = this;
            if (music != null)
            {
                music.mute = !ChildPaintGame.SoundManager.isSoundOn;
            }
        }

        public AudioSource MusicAudioSource()
        {
            return music;
        }
    }
}

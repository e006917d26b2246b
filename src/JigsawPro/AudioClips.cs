/*
 * Plays jigsaw effects by clip name through one AudioSource, unless ChildPaintGame sound is off.
 */
using UnityEngine;

namespace JigsawPro
{
    /// <summary>
    /// The jigsaw sound effects, played by clip name through this object's AudioSource while sound
    /// is on.
    /// </summary>
    public class AudioClips : MonoBehaviour
    {
        /// <summary>
        /// Whichever instance woke last.
        /// </summary>
        public static AudioClips instance;
        public AudioSource source;
        /// <summary>
        /// Empty rather than null, so a search with no clips only logs.
        /// </summary>
        public AudioClip[] clips = new AudioClip[0];

        void Awake()
        {
            instance = this;
            if (source == null)
            {
                source = GetComponent<AudioSource>();
            }
        }

        public void JigsawSFX(string name)
        {
            if (!ChildPaintGame.SoundManager.isSoundOn)
            {
                return;
            }
            // The first clip with a matching name plays; a missing name only logs.
            foreach (AudioClip clip in clips)
            {
                if (clip != null && clip.name == name)
                {
                    source.PlayOneShot(clip);
                    return;
                }
            }
            Debug.Log("No jigsaw sound named " + name);
        }
    }
}

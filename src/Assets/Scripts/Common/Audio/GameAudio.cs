/*
 * Plays the clip on a temporary clone of source's object, leaving source itself untouched.
 */
using UnityEngine;

namespace Audio
{
    public class GameAudio : MonoBehaviour
    {
        public string id;
        public AudioSource source;

        /// <param name="loop">注意：不要超过99</param>
        public void Play(int loop)
        {
            if (source == null) return;

            var s = Instantiate(source);
            s.loop = loop > 1;
            s.Play();
            // The clone loops when loop exceeds 1 and is destroyed after clip length times loop,
            // so a 2 s clip with loop 3 plays for 6 s.
            Destroy(s.gameObject, s.clip.length * loop);
        }
    }
}

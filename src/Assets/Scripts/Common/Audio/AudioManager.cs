/*
 * Plays a sound by id: the first GameAudio in audios whose id matches is played, and when no id
 * matches nothing plays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Audio
{
    public class AudioManager : MonoBehaviour
    {
        public List<GameAudio> audios;

        /// <param name="loop">注意：不要超过99</param>
        public void Play(string id, int loop = 1)
        {
            var audio = audios.FirstOrDefault(s => s.id == id);
            if (audio)
            {
                audio.Play(loop);
            }
        }

   
    }
}

/*
 * Plays a random impact clip at a pitch between 0.9 and 1.0 on hard collisions.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class ImpactAudio : MonoBehaviour
    {
        AudioSource myaudio;

        void Awake()
        {
            myaudio = GetComponent<AudioSource>();
        }

        public AudioClip[] impactSounds;

        void OnCollisionEnter(Collision collision)
        {
            // Reacts only to hits faster than 2 units per second, and only when no clip is already
            // playing.
            if (collision.relativeVelocity.magnitude > 2f && !myaudio.isPlaying)
            {
                // Picks from indexes 1 to Length-1 (index 0 when only one clip is assigned), then
                // swaps the played clip into slot 0 so it cannot be picked next time.
                int soundIndex = impactSounds.Length > 1 ? Random.Range(1, impactSounds.Length) : 0;
                myaudio.clip = impactSounds[soundIndex];
                myaudio.pitch = 0.9f + 0.1f * Random.value;
                myaudio.PlayOneShot(myaudio.clip);
                impactSounds[soundIndex] = impactSounds[0];
                impactSounds[0] = myaudio.clip;
            }
        }
    }
}

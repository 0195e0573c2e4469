/*
 * Plays a random footstep clip with a slight pitch change whenever the object collides, unless the
 * audio source is still playing.
 */
using System;
using UnityEngine;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class footsounds : MonoBehaviour
	{
		private AudioSource myaudio;
		public AudioClip[] Sounds;

		private void Start()
		{
			myaudio = GetComponent<AudioSource>();
		}

		private void OnCollisionEnter()
		{
			if (!myaudio.isPlaying)
			{
				// Picks an index from 1 to Length-1 (0 when there is only one clip). After playing, the clip is swapped into slot
				// 0 so the next collision cannot repeat it. For example, [A,B,C] with pick 2
				// becomes [C,B,A].
				int num = UnityEngine.Random.Range(Sounds.Length > 1 ? 1 : 0, Sounds.Length);
				myaudio.clip = Sounds[num];
				// Pitch ranges from 0.9 to 1.0.
				myaudio.pitch = 0.9f + 0.1f * UnityEngine.Random.value;
				myaudio.PlayOneShot(myaudio.clip);
				Sounds[num] = Sounds[0];
				Sounds[0] = myaudio.clip;
			}
		}
	}
}

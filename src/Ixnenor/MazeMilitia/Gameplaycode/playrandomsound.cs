/*
 * Plays one clip at pitch 0.9 to 1.0, picking only from index 1 upward, then swaps the pick into
 * slot 0 so it is skipped on the next pick.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class playrandomsound : MonoBehaviour
	{
		AudioSource myaudio;
		public AudioClip[] Sounds;
		void Start () {
			myaudio = GetComponent<AudioSource>();
			int chosen = Sounds.Length > 1 ? UnityEngine.Random.Range (1, Sounds. Length) : 0;
			myaudio.clip = Sounds [chosen];
			myaudio.pitch = 0.9f + 0.1f * UnityEngine.Random.value;
			myaudio.PlayOneShot (myaudio.clip);
			Sounds [chosen] = Sounds [0];
			Sounds [0] = myaudio.clip;
			
		}
	}
}

/*
 * Wraps the AudioController toolkit in a scene singleton that gates playback on enableAudio and
 * ignores null or empty ids. Music, sound effects, category volumes and stops all go straight to
 * AudioController's static calls. The component keeps no audio state of its own beyond that flag.
 * On the first enable of any AudioManager in the run it sets the Music category volume from saved
 * settings, which relies on Awake having already assigned Instance.
 */
#region Header

namespace Ixnenor.MazeMilitia.Gameplaycode {
    using torrelio.ui.mazemilitia;
    using UnityEngine;

#endregion

    public class AudioManager : MonoBehaviour {

        public bool enableAudio = true;
        public static AudioManager Instance;
        private static bool _intializedOnce = false;

        /// <summary>
        /// Skips the call when this id is already playing, so repeated requests leave the current
        /// track running; PlayMusicThoughPlaying below calls PlayMusic regardless.
        /// </summary>
        public void PlayMusic(string audioId) {
            if (enableAudio == false) {
                return;
            }

            if (string.IsNullOrEmpty(audioId) == true) {
                return;
            }

            if (AudioController.IsPlaying(audioId) == false) {
                AudioController.PlayMusic(audioId);
            }
        }

        public void PlayMusicThoughPlaying(string audioId) {
            if (enableAudio == false) {
                return;
            }

            if (string.IsNullOrEmpty(audioId) == true) {
                return;
            }

            AudioController.PlayMusic(audioId);
        }

        public void PlaySFX(string audioId, Transform parentObj = null, float spatialBlend = 100.0f) {
            if (enableAudio == false) {
                return;
            }

            if (string.IsNullOrEmpty(audioId) == true) {
                return;
            }

            // The blend is written onto the item returned by GetAudioItem before Play, so this
            // play uses the value passed in.
            AudioController.GetAudioItem(audioId).spatialBlend = spatialBlend;

            if (parentObj != null) {
                AudioController.Play(audioId, parentObj);
            }
            else {
                AudioController.Play(audioId);
            }
        }

        /// <summary>
        /// Unlike the play methods, this runs even when enableAudio is false, and sets pitch
        /// directly on the item's primary audio source.
        /// </summary>
        public void ChangePitch(string audioId, float value) {

            if (string.IsNullOrEmpty(audioId) == true) {
                return;
            }

            AudioController.GetAudioItem(audioId).audioObject.primaryAudioSource.pitch = value;        
        }

        public void PlaySFXIfNotPlaying(string audioId, Transform parentObj = null, float spatialBlend = 100.0f) {
            if (enableAudio == false) {
                return;
            }

            if (string.IsNullOrEmpty(audioId) == true) {
                return;
            }


            if (AudioController.IsPlaying(audioId) == false) {
                AudioController.GetAudioItem(audioId).spatialBlend = spatialBlend;
                if (parentObj != null) {
                    AudioController.Play(audioId, parentObj);
                }
                else {
                    AudioController.Play(audioId);
                }
            }
        }

        public void MuteCategory(string categoryName, bool isMuteOff) {
            if (enableAudio == false) {
                return;
            }

            if (string.IsNullOrEmpty(categoryName) == true) {
                return;
            }

            // isMuteOff true sets the category to full volume 1 and false sets it to 0, so
            // unmuting replaces any earlier level: a Music volume of 0.7 comes back as 1.
            AudioController.SetCategoryVolume(categoryName, isMuteOff ? 1 : 0);
        }

        public void MuteAudio(bool mute) {
            // Not gated by enableAudio, so muting works even when playback calls are switched off.
            AudioController.MuteSound(mute);
        }


        public void SetCategoryVolume(string categoryName, float volume) {
            if (enableAudio == false) {
                return;
            }

            if (string.IsNullOrEmpty(categoryName) == true) {
                return;
            }

            AudioController.SetCategoryVolume(categoryName, volume);
        }

        /// <summary>
        /// Returns true when audio is disabled or the id is not playing, otherwise the result of
        /// AudioController.Stop, so a skipped stop looks the same as a successful one.
        /// </summary>
        public bool StopAudio(string audioId) {
            if (enableAudio == true) {
                if (AudioController.IsPlaying(audioId)) {
                    return AudioController.Stop(audioId);
                }
            }
            return true;
        }

        private void Awake() {
            Utility.InitializeSingleton<AudioManager>(ref Instance, this, true);
        }

        private void OnEnable() {
            // _intializedOnce is static, so only the first enable of any AudioManager in the run
            // applies the saved level; a stored musicVolume of 7 becomes 0.7. DataManager here is
            // the torrelio.ui one, not the Gameplaycode class.
            if(_intializedOnce == false) {
				Instance.SetCategoryVolume("Music", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.musicVolume / 10.0f);
                _intializedOnce = true;
            }
        }

    }
}

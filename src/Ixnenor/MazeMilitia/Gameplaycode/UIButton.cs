/*
 * Gives a UI element press feedback and a click sound. On release it shrinks the element if the
 * release counts as a click on it and restores its size otherwise; on click it restores the size
 * and plays the sound.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class UIButton : MonoBehaviour, IPointerUpHandler, IPointerClickHandler
    {
        public IButtonAnimation buttonAnimationBehaviour;
        public string clickSoundName;
        public bool isScale;
        #region IPointerUpHandler_IMPLEMENTATION
		public virtual  void OnPointerUp(PointerEventData eventData)
        {
            CheckBehaviourForNull();
            if (isScale)
            {
                // Finds the object that would take a click at the release point, so a press
                // dragged off the button restores its size instead of shrinking it.
                var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(eventData.pointerCurrentRaycast.gameObject);
                if (eventData.eligibleForClick && clickHandler == gameObject)
                {
                    buttonAnimationBehaviour.ScaleDown(gameObject, LeanTweenType.easeInSine, .1f);
                }
                else
                {
                    buttonAnimationBehaviour.ScaleUp(gameObject, LeanTweenType.easeOutSine, .1f);
                }
            }
        }
        #endregion
        /// <summary>
        /// Falls back to a default animation, since Unity does not serialize interface fields and
        /// the inspector cannot set this one.
        /// </summary>
        private void CheckBehaviourForNull()
        {
            if (buttonAnimationBehaviour == null)
            {
                buttonAnimationBehaviour = new ButtonUpDownAnimation();
            }
        }

        #region IPointerClickHandler_IMPLEMENTATION
		public void OnPointerClick(PointerEventData eventData)
        {
            CheckBehaviourForNull();
            if (isScale)
            {
                buttonAnimationBehaviour.ScaleUp(gameObject, LeanTweenType.easeOutSine, .1f);
            }
            PlayClickSound();
        }

        public void PlayClickSound()
        {
	        var sound = clickSoundName;

	        // An empty or null sound name falls back to a default sound name.
	        if (string.IsNullOrEmpty(clickSoundName))
	        {
		        sound = "Ok and Save";
	        }
	        AudioManager.Instance.PlaySFX(sound);
        }

        #endregion
    }
}

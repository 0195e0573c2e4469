/*
 * Swaps a player between a first-person and a third-person character object, tracking which one is
 * active and raising playerViewChanged after each switch. The capsule collider is on only with the
 * first-person character. A hidden player gets the new reference without being shown; ShowPlayer
 * later restores visibility and sets the collider from the camera manager's mode. Awake makes the
 * first-person character the default and copies its camera and animator references into the
 * player's FPS controller. For remote players the first-person parts are destroyed, while the
 * local player registers its camera helpers with the player manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;


namespace Ixnenor.MazeMilitia.Gameplaycode{
    public class PlayerViewManager : MonoBehaviour
    {

        /*head transform for third person cam is currently in the third person avatar prefab..*/

        public Transform myTransform;
        /*
            Attach references for different character and camera here
        */

        public GameObject fpsCharacter;
        public GameObject thirdPersonCharacter;
        public GameObject currentActiveCharacter;
        public ThirdPersonAnimationController _thirdPersonAnimationController;
        public CapsuleCollider capsuleCollider;
        bool isCurrentPlayerFPS;
        public PlayerManager playerManager;

        public delegate void PlayerViewChanged (bool isFPSViewActive);
        /// <summary>
        /// Subscribers receive true for the first-person view and false for the third-person view.
        /// </summary>
        public PlayerViewChanged playerViewChanged;



        public CameraClippingAvoider cameraClippingAvoider;
        public CameraPositionReset cameraPositionReset;

        /// <summary>
        /// Cleared through OnViewChangeAbilityChanged so that ToggleCharacter does nothing.
        /// </summary>
        bool _canChangeView = true;

        void OnPlayerViewChanged(bool isFpsViewActive){
            // The null check covers the case where nothing has subscribed.
            if (playerViewChanged != null)
                playerViewChanged (isFpsViewActive);
        }

        public void OnViewChangeAbilityChanged(bool canchange){
            _canChangeView = canchange;
        }

        public void OnGameRestartCall(){
            if( _thirdPersonAnimationController){
                _thirdPersonAnimationController.OnGameRestart ();
            }
        }

		/// <summary>
		/// Unlike the private overload further down, this one also points the laser beam's raycast
		/// camera at the character's camera; a null character changes nothing.
		/// </summary>
		public void SetCurrentCharacterReferences(CharacterReferences character){
			if(character!=null){
				playerManager.fpsController.mycamera = character.cameraTransform;
				playerManager.fpsController.recoilCamera = character.cameraTransform;
				playerManager.weaponManager.laserBeam.raycastCamera = character.cameraTransform.GetComponent<Camera> ();
				playerManager.fpsController.weaponAnimator = character.weaponRootAnimator;
				playerManager.fpsController.headAnimator = character.playerAnimator;
			}
		}

        public void SwitchToFPSCharacter()
        {
            //disable current active character
            if (currentActiveCharacter != fpsCharacter)
            {
                currentActiveCharacter.SetActive(false);
                //change current active character reference
                currentActiveCharacter = fpsCharacter;
                // While hidden, the reference changes but the object and the collider stay as they
                // are until ShowPlayer.
                if (!playerManager.isPlayerHidden)
                {
                    currentActiveCharacter.SetActive(true);
                    capsuleCollider.enabled = true;
                }
                OnPlayerViewChanged(true);
            }
        }
            
        public void NotLocalPlayer(){
            // Switches first so the third-person body is the active one before the first-person
            // character is destroyed.
            SwitchToThirdPersonCharacter ();
            Destroy (fpsCharacter);
            if (cameraClippingAvoider) {
                Destroy (cameraClippingAvoider.gameObject);
            }
            if (cameraPositionReset) {
                Destroy (cameraPositionReset.gameObject);
            }
        }

        public void IsLocalPlayer(){
            var clippingAvoider = GetComponentInChildren<CameraClippingAvoider> ();
            if (clippingAvoider) {
                clippingAvoider.RegisterMethods (playerManager);
            }
            var posReset = GetComponentInChildren<CameraPositionReset> ();
            if (posReset) {
                posReset.RegisterMethods (playerManager);
            }
        }

        public void SwitchToThirdPersonCharacter()
        {
            //disable current active character
            if (currentActiveCharacter != thirdPersonCharacter)
            {
                currentActiveCharacter.SetActive(false);
                //change current active character reference
                currentActiveCharacter = thirdPersonCharacter;
                if (!playerManager.isPlayerHidden)
                {
                    currentActiveCharacter.SetActive(true);
                    capsuleCollider.enabled = false;
                }
                OnPlayerViewChanged(false);
            }
        }

        public void HidePlayer()
        {
            if(currentActiveCharacter!=null)
                currentActiveCharacter.SetActive(false);
        }

        public void ShowPlayer()
        {
			if(currentActiveCharacter!=null){
				currentActiveCharacter.SetActive(true);
            	// The collider follows the camera manager's mode, not which character object is
            	// active.
            	capsuleCollider.enabled = CameraManager.Instance.cameraMode == CameraMode.FPS;
			}
        }


        void SetDefaultCharacter()
        {
            currentActiveCharacter = fpsCharacter;
            // Runs from Awake, so fpsCharacter has to be set before the object wakes.
            SetCurrentCharacterReferences();
        }

        void SetCurrentCharacterReferences()
        {
            CharacterReferences charRef = currentActiveCharacter.GetComponent<CharacterReferences>();
            if (charRef != null)
            {
                // This overload leaves the laser beam's raycast camera unchanged.
                playerManager.fpsController.mycamera = charRef.cameraTransform;
                playerManager.fpsController.recoilCamera = charRef.cameraTransform;
                playerManager.fpsController.weaponAnimator = charRef.weaponRootAnimator;
                playerManager.fpsController.headAnimator = charRef.playerAnimator;
            }
        }

        void ToggleCharacter(){
			if(_canChangeView){
				// If some other object is active, neither branch matches and nothing happens.
				if (currentActiveCharacter == fpsCharacter)
					SwitchToThirdPersonCharacter ();
				else if (currentActiveCharacter == thirdPersonCharacter)
					SwitchToFPSCharacter ();
			}
        }

        void Awake(){
            myTransform = transform;
            playerManager = GetComponent<PlayerManager> ();
            SetDefaultCharacter ();
        }

        IEnumerator  Start(){
            // wait for avatar to initialize and change values according to the translation of 
            //pivot points for spine and neck up to the root    
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();

            // The third-person animation controller is initialized only here, after the two-frame
            // wait.
            if(thirdPersonCharacter!=null)
                _thirdPersonAnimationController.Initialize ();
            
        }

    }    
}

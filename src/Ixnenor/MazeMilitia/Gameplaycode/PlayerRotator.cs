/*
 * Turns the player about its vertical axis from the horizontal look input, easing a current
 * rotation toward an accumulated target rotation on each LateUpdate pass. LateUpdate runs only for
 * a living local player while updates are allowed, and it writes to the transform only after
 * GiveRotationControl(true); otherwise ApplyRotation writes it when called. RotateTowardsTarget
 * steers the same current rotation toward another transform and makes the next LateUpdate pass use
 * a reduced speed.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using CnControls;

namespace Ixnenor.MazeMilitia.Gameplaycode{
	public class PlayerRotator : MonoBehaviour {

		public Transform myTransform;
		Quaternion _targetLocalRotation;
		public float speed =10;
		public float speedTowardsPlayer =20;
		public bool smoothRotation;
		PlayerManager _playerManager;
		public float rotationMultiplier = 1;
		float yRot;
		Quaternion _currentLocalRotation;
		Quaternion _tempRotation;
		float _deltaTime;
		bool _applyRotationFromHere=false;
		Quaternion _lookRotation;
		Vector3 _targetPosition;
		Vector3 _localPlayerPosition;
		public bool rotateTowardsPlayer;
		bool _allowUpdateFromLateUpdate = true;
		bool rotationReversed = false;
		public float rotationSpeedDecrementfactor=1;

		public void LateUpdate(){
			if(_allowUpdateFromLateUpdate && _playerManager.IsLocalPlayer () && _playerManager.IsAlive ()){
				_deltaTime = Time.deltaTime;
				yRot = CnInputManager.GetAxis("CnHorizontal1") * torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.mouseSensitivity * Constants.InputScaleFactor * _deltaTime* rotationMultiplier;
				// Yaw builds up on the target, so input keeps adding even while the smoothed
				// current rotation lags behind.
				_targetLocalRotation *=  Quaternion.Euler (0, yRot, 0);

				// After a RotateTowardsTarget call the speed is divided, e.g. speed 10 with factor
				// 2 gives 5; the flag is cleared a few lines below.
				RotatePlayer(_targetLocalRotation,rotationReversed?speed/rotationSpeedDecrementfactor:speed);

				if(_applyRotationFromHere)
					ApplyRotation ();

				rotationReversed = false;

			}
		}


		Vector3 refVelocity = Vector3.zero;



		public void RotateTowardsTarget(Transform target){
			if(rotateTowardsPlayer){
				_targetPosition = target.position;
				_localPlayerPosition = myTransform.position;
				_targetPosition.y = _localPlayerPosition .y;
				_lookRotation = Quaternion.LookRotation (_targetPosition - _localPlayerPosition);
				// Within 1 degree the look-at counts as reached, and input-driven updates are
				// switched back on instead.
				if(Quaternion.Angle (_currentLocalRotation, _lookRotation)>1f){
					RotatePlayer (_lookRotation, speedTowardsPlayer);
					// Syncing the target to the current rotation stops LateUpdate from pulling the
					// player back once input resumes.
					_targetLocalRotation = _currentLocalRotation;
				}else{
					DebugHelper.Log ("Allowing Update from Rotate towards target");
					AllowUpdateFromLateUpdate (true);
				}
			}
			rotationReversed = true;

		}

		public void ApplyRotation(){
			myTransform.localRotation = _currentLocalRotation;
		}

		public void GiveRotationControl(bool give){
			_applyRotationFromHere = give;
		}

		public void AllowUpdateFromLateUpdate(bool allow){
			_allowUpdateFromLateUpdate = allow;
		}

		void RotatePlayer(Quaternion _targetRotation , float smoothSpeed, bool slerp = true)
		{
			_tempRotation = _targetRotation;

			if(smoothRotation){
				if(slerp){
					// The blend factor uses the _deltaTime stored by the latest LateUpdate pass;
					// at speed 10 and 0.016 s that closes 0.16 of the gap per call. Without
					// smoothRotation the current rotation jumps straight to the target.
					_tempRotation = Quaternion.Slerp (_currentLocalRotation, _tempRotation, smoothSpeed * _deltaTime);
				}else{
					_tempRotation = Quaternion.Lerp (_currentLocalRotation, _tempRotation, smoothSpeed * _deltaTime);
				}
			}
			else{
			}
			_currentLocalRotation = _tempRotation;
		}

		void Awake () {
			myTransform = transform;
			_playerManager = GetComponent<PlayerManager> ();
			_targetLocalRotation = myTransform.localRotation;
			_currentLocalRotation = _targetLocalRotation;
		}


	}
}

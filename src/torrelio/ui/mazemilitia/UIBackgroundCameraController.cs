/*
 * Moves the menu background camera. By default its parent rotates slowly while the camera turns
 * toward the parent. Two LeanTween spline runs, built from the children of path1ParentTransform
 * and path2ParentTransform, can fly it along a path instead. Enabling starts the orbit coroutine
 * and disabling stops it, and only one orbit coroutine runs at a time because each start stops the
 * previous one.
 */
using UnityEngine;
using System.Collections;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	public class UIBackgroundCameraController : MonoBehaviour {

		public Transform myTransform;
		public Transform path1ParentTransform;
		public Transform path2ParentTransform;
		public GateController gateController;

		private Vector3[] path1Points;
		private Vector3[] path2Points;

		private LTSpline bezierPath;
		private LTSpline bezierPath2;
		private Vector3 _startingCameraLocalRotation;
		private Vector3 _starttingParentLocalRotation;
		private IEnumerator _rotationAroundMase;
		private LTDescr _bezierPathTween;
		public float speedOfRotation = 0.5f;

		void OnEnable() {
			StartCameraRun();
        }
		
		void OnDisable() {
			StopRotationAroundMaze();
        }

		public void StartCameraRun() {
			StartRotationAroundMaze ();
        }

		void RunOnBezierPath1() {
			
			// Cancels any earlier path1 tween so two tweens never move the camera together. When
			// the run ends, the orbit restarts only if the object is still active.
			if(_bezierPathTween!=null) {
				LeanTween.cancel(_bezierPathTween.uniqueId);
				_bezierPathTween = null;
			}
			
			_bezierPathTween = LeanTween.move(this.gameObject, bezierPath, 12f).setOnUpdate((x) => {
				myTransform.Rotate(Constants.vector3Down, Time.deltaTime * 2f);
				
			}).setOnComplete(() => {
				if(this.gameObject.activeInHierarchy) {
					StartRotationAroundMaze ();
				}
			});
		}

		void RunOnBezierPath2() {
			// Replaces bezierPath with the path2 spline, so any later RunOnBezierPath1 follows
			// path2 as well.
			bezierPath = new LTSpline(path2Points);
			LeanTween.move(this.gameObject, bezierPath, 12f).setOnUpdate((x) => {
				myTransform.Rotate(Constants.vector3Down, Time.deltaTime * 6.5f);

			}).setOnComplete(() => {
				myTransform.LookAt(myTransform.parent);
				
				if(_rotationAroundMase != null) {
					StopCoroutine(_rotationAroundMase);
					_rotationAroundMase = null;
				}
				
				_rotationAroundMase = RotateAroundMaze();
				StartCoroutine(_rotationAroundMase);
			});
		}
		
		// Use this for initialization
		void Awake() {
			myTransform = this.transform;
			_starttingParentLocalRotation = myTransform.parent.eulerAngles;
			_startingCameraLocalRotation = myTransform.eulerAngles;
			
			// Spline points follow the child order of each path parent and are captured once here,
			// so moving the children later does not change the paths.
			path1Points = new Vector3[path1ParentTransform.childCount];
			for(int i = 0; i < path1ParentTransform.childCount; i++) {
				path1Points[i] = path1ParentTransform.GetChild(i).position; 
			}

			path2Points = new Vector3[path2ParentTransform.childCount];
			for(int i = 0; i < path2ParentTransform.childCount; i++) {
				path2Points[i] = path2ParentTransform.GetChild(i).position; 
			}
			
			bezierPath = new LTSpline(path1Points);
		}
		
		void StopRotationAroundMaze() {
			if(_rotationAroundMase != null) {
				StopCoroutine(_rotationAroundMase);
				_rotationAroundMase = null;
			}	
		}
		
		
		void StartRotationAroundMaze() {
			
			if(_rotationAroundMase != null) {
				StopCoroutine(_rotationAroundMase);
				_rotationAroundMase = null;
			}
			
			_rotationAroundMase = RotateAroundMaze();
			StartCoroutine(_rotationAroundMase);
		}

		IEnumerator RotateAroundMaze() {

			Transform cameraParentTransform = myTransform.parent;

			while(true) {

				cameraParentTransform.Rotate(Constants.vector3Down, Time.deltaTime * speedOfRotation);
				// The lerp factor is tiny, so the camera's forward drifts toward the parent only
				// very slowly, while the parent turns speedOfRotation degrees per second.
				myTransform.forward = Vector3.Lerp (myTransform.forward, myTransform.parent.position - myTransform.position, Time.deltaTime * 0.0007f);

				yield return null;
			}
		}
	}
}

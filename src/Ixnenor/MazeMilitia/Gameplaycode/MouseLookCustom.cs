/*
 * Turns the object about Constants.vector3Up in world space while the left mouse button is held,
 * by horizontal mouse movement times the inspector-set sensitivity.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class MouseLookCustom : MonoBehaviour
	{
		Quaternion _localRotation;
		[SerializeField]
		private float _sensitivity;

		void Awake ()
		{
		}

		void OnEnable ()
		{
		}
		// Use this for initialization
		void Start ()
		{
		}

		// Update is called once per frame
		void Update ()
		{
			if (Input.GetMouseButton (0)) {
				transform.Rotate (Constants.vector3Up * Input.GetAxis ("Mouse X") * _sensitivity, Space.World);
			}
		}

		void OnDisable ()
		{
		}

		void OnDestroy ()
		{
		}
	}
}

using UnityEngine;

public class UpdateManager : MonoBehaviour {

	public Transform myTransform;
	// Use this for initialization
	void Awake () {
		myTransform  = transform;
	}
}

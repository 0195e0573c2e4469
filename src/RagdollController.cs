/*
 * Switches a character between animation and physics. DisableRagdoll turns off the listed
 * colliders, makes the bodies kinematic and re-enables the animator, and EnableRagdoll does the
 * reverse. The overload that takes an impact also pushes bodies[0], so that list must not be empty
 * when it is called.
 */
using System.Collections.Generic;
using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;
using Random = UnityEngine.Random;

public class RagdollController : MonoBehaviour
{
	public Animator myAnimator;
	public bool disableOnAwake;
	public List<Collider> ragdollColliders = new List<Collider>();
	public List<Rigidbody> bodies = new List<Rigidbody>();

	public ForceMode forceMode = ForceMode.Impulse;
	
	// Use this for initialization
	void Awake () {
		if (disableOnAwake)
		{
			DisableRagdoll();
		}
	}
	
	
	public void EnableRagdoll(Vector3 directionOfImpact , float impactForce) 
	{
		EnableRagdoll ();

		// A zero direction is replaced with Utility.GetRandomDirection, so the body is still
		// pushed with the full impactForce.
		if (directionOfImpact == Constants.vector3Zero) 
		{
			directionOfImpact = Utility.GetRandomDirection ();
		}
		bodies[0].AddForce(directionOfImpact.GetNormalize()*impactForce, forceMode);
	}

	public void DisableRagdoll()
	{
		for (int i = 0; i < ragdollColliders.Count; i++) 
		{
			var tempCollider = ragdollColliders [i];
			tempCollider.enabled = false;
		}
		for (int i = 0; i < bodies.Count; i++) 
		{
			var rigidbody = bodies [i];
			rigidbody.isKinematic = true;
		}
		if (myAnimator != null) 
		{
			myAnimator.enabled = true;
		}
	}

	public void EnableRagdoll()
	{
		if(myAnimator!=null)
			myAnimator.enabled = false;
		
		for (int i = 0; i < ragdollColliders.Count; i++) 
		{
			var tempCollider = ragdollColliders [i];
			tempCollider.enabled = true;
		}
		for (int i = 0; i < bodies.Count; i++) 
		{
			var rigidbody = bodies [i];

			rigidbody.isKinematic = false;
		}
	}



}

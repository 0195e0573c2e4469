/*
 * Each LateUpdate turns this object toward target by slerping with deltaTime × damping, so a
 * higher damping turns faster.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class smoothLookAt : MonoBehaviour
    {
	public Transform target;

	public float damping = 6f;

	private void Start()
	{
	}

	private void LateUpdate()
	{
		Quaternion lookAt = Quaternion.LookRotation(target.position - base.transform.position);
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, lookAt, Time.deltaTime * damping);
	}
        }
}

// Stand-in for Unity Standard Assets' UnityStandardAssets.Utility.SmoothFollow: each LateUpdate the camera eases to a point behind and above its target.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class SmoothFollow : MonoBehaviour
    {
        public Transform target;
        public float distance = 10.0f;
        public float height = 5.0f;
        public float rotationDamping;
        public float heightDamping;

        private void LateUpdate()
        {
            if (!target) return;
            float angle = Mathf.LerpAngle(transform.eulerAngles.y, target.eulerAngles.y, rotationDamping * Time.deltaTime);
            float y = Mathf.Lerp(transform.position.y, target.position.y + height, heightDamping * Time.deltaTime);
            Vector3 position = target.position - Quaternion.Euler(0, angle, 0) * Vector3.forward * distance;
            transform.position = new Vector3(position.x, y, position.z);
            transform.LookAt(target);
        }
    }
}

// Stand-in for Unity's Standard Assets SmoothFollow. Not the Standard Assets' code: written for this project
// from what the game asks of it: keep behind the target at a distance and height, easing yaw and height.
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

		void LateUpdate()
		{
			if (!target) return;
			Vector3 ownForward = transform.forward, targetForward = target.forward;
			float yaw = Mathf.LerpAngle(Mathf.Rad2Deg * Mathf.Atan2(ownForward.x, ownForward.z),
				Mathf.Rad2Deg * Mathf.Atan2(targetForward.x, targetForward.z), rotationDamping * Time.deltaTime);
			float y = Mathf.Lerp(transform.position.y, target.position.y + height, heightDamping * Time.deltaTime);
			Vector3 position = target.position - Quaternion.Euler(0, yaw, 0) * Vector3.forward * distance;
			position.y = y;
			transform.position = position;
			transform.LookAt(target);
		}
	}
}

using UnityEngine;

// WARNING, some hackety hack going on here
public class PausableRigidbody : MonoBehaviour {	
	private Rigidbody rb;
	public Rigidbody Rb {
		get {
			if(rb == null) {
				// The pause handler is subscribed only here, on first access, so a body never read
				// through Rb is never paused.
				rb = GetComponent<Rigidbody>();

				// Attach to the OnGamePaused event, so that this gets called when the game is paused
				// IMPORTANT: so far works only if created after the game initializes(so doesn't work on objects are a starup
				TimeManager.Instance.OnGamePaused += OnGamePaused;
			}

			return rb;
		}
	}

	private Vector3 velocity;
	private Vector3 angularVelocity;
	private bool isKinematic;

	private void OnGamePaused(bool pause) {
		if(pause) {
			if(!rb) {
				return;
			}
			// Backup velocities, set kinematic
			velocity = rb.velocity;
			angularVelocity = rb.angularVelocity;
			// Saved before forcing kinematic, so unpausing restores the body's own setting.
			isKinematic = rb.isKinematic;
			rb.isKinematic = true;
		} else if(rb) {
			// Restore velocities, kinematic
			rb.velocity = velocity;
			rb.angularVelocity = angularVelocity;
			rb.isKinematic = isKinematic;
		}
	}

	private void CheckPause() {
		
	}
}

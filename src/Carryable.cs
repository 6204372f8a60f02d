using UnityEngine;

// Something a crew member carries, like a cannonball
public class Carryable : MonoBehaviour {
	public enum CarryLoad {
		CANNONBALL
	}

	public CarryLoad type;
}

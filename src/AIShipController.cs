using UnityEngine;

// Steers an enemy ship: at the player's ship when far, and turning its side to it within cannon range
public class AIShipController : MonoBehaviour {
	const float broadsideRange = 40f;

	Ship ship;

	void Start() {
		ship = GetComponent<Ship>();
	}

	void Update() {
		if(!Ship.playerShip || ship.IsDead) {
			return;
		}
		Vector3 toPlayer = ship.transform.InverseTransformPoint(Ship.playerShip.transform.position);
		toPlayer.y = 0;

		// Course in the ship's own space: across the line to the player when near, the one nearer ahead
		Vector3 course = toPlayer;
		if(toPlayer.magnitude < broadsideRange) {
			course = Vector3.Cross(Vector3.up, toPlayer);
			if(course.z < 0) {
				course = -course;
			}
		}
		float wantedTurn = Mathf.Clamp(Mathf.Atan2(course.x, course.z) * Mathf.Rad2Deg / 30f, -1, 1);
		ship.Turn((ship.input.x - wantedTurn) * 5f);
		ship.SetSpeed(toPlayer.magnitude < broadsideRange ? 1 : 2);
	}
}

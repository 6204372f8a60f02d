using UnityEngine;

public class Rudder : CrewUsableObject {
	public GameObject[] rudderIndicators;
	public Projectile projectile_prefab;

	// Update is called once per frame
	void Update () {
		// Rotate indicators
		for(int i = 0; i < rudderIndicators.Length; i++) {
			rudderIndicators[i].transform.localRotation = Quaternion.Euler(0, -ship.TurnState() * 45, 0);
		}

		// Decrease ship turn(probably should be controlled from ship???) based on how many crew there are in this rudder
		float multiplier = (float)crew.Count / maxCrew;
		// The cast avoids integer division, so 1 crew of 2 gives 0.5. An empty rudder gives 0,
		// which stops the ship turning.
		ship.CrewTurnMultiplier = multiplier;
	}
}

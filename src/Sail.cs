using UnityEngine;

public class Sail : CrewUsableObject {
	public GameObject[] rudderIndicators;
	public Projectile projectile_prefab;
	
	// Update is called once per frame
	void Update () {
		// Rotate indicator
		for(int i = 0; i < rudderIndicators.Length; i++) {
			rudderIndicators[i].transform.rotation = Quaternion.Euler(0, -ship.TurnState() * 45, 0);
		}
		
		// Decrease ship travel multiplier based on how many crew there are in this rudder
		float multiplier = (float)crew.Count / maxCrew;
		// The cast avoids integer division. An unmanned sail gives 0, leaving Ship's forward force
		// at its 0.5 factor.
		ship.SailMultiplier = multiplier;
	}
}

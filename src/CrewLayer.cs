using UnityEngine;

// The ship's deck, kept apart from the sea: the crew walk and work here while the ship sails
public class CrewLayer : MonoBehaviour {
	public Ship ship;

	void Awake() {
		// Slots need the ship before Ship.Start
		ship = transform.root.GetComponent<Ship>();
	}

	public void AddCrew(Crew crew_prefab) {
		Crew c = Instantiate(crew_prefab);
		c.transform.parent = transform;
		c.transform.localPosition = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-3f, 3f));
	}
}

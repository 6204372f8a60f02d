/*
 * A trigger zone that spawns one AI ship when the player's ship is inside it, then stays idle for
 * five minutes. SpawnShip equips a fresh ship through HomePort with a rudder, sail, pump and ammo
 * loader of its level. It then adds a random number of cannons and some crew.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipSpawner : MonoBehaviour {
	// prefab from which we spawn ships...
	public List<Ship> ship_prefab;

	// are we active or not
	bool inactive = false;

	// What difficulty level
	public int difficulty = 1;

	[SerializeField]
	Ship currentSpawn;

	static List<Ship> ships = new List<Ship>();

	void OnTriggerStay(Collider other) {
		if(inactive) {
			return;
		}

		var otherShip = other.transform.root.GetComponent<Ship>();
		if(otherShip && otherShip == Ship.playerShip) {
			SpawnAndReset ();
		}
	}

	void SpawnAndReset ()
	{
		inactive = true;
		Invoke ("ResetTimer", 5 * 60f);

		if(currentSpawn == null) {
			// Difficulty is 1-based against the prefab list. A spawn still alive blocks another,
			// since a destroyed ship compares equal to null.
			currentSpawn = SpawnShip(transform.position, ship_prefab[difficulty - 1].gameObject, difficulty);
		}
	}

	void ResetTimer() {
		inactive = false;
	}

	public static Ship SpawnShip(Vector3 pos, GameObject prefab, int shipDifficulty) {
		GameObject shipObj = Instantiate(prefab);
		Ship s = shipObj.GetComponent<Ship>();
		s.transform.position = pos;
		s.difficulty = shipDifficulty;

		// Equip the ship based on difficulty
		ShipSlot[] slots = HomePort.GetSlotsFromShip(s);
		// Rudder
		ShipSlot rudderSlot = HomePort.GetFreeSlotOfType(ShipSlot.SlotType.RUDDER, slots);
		rudderSlot.SetAttachment(HomePort.GetRudderOfLevel(shipDifficulty));
		// Sail
		ShipSlot sailSlot = HomePort.GetFreeSlotOfType(ShipSlot.SlotType.SAIL, slots);
		sailSlot.SetAttachment(HomePort.GetSailOfLevel(shipDifficulty));
		ShipSlot pumpSlot = HomePort.GetFreeSlotOfType(ShipSlot.SlotType.WATERPUMP, slots);
		pumpSlot.SetAttachment(HomePort.GetWaterpumpOfLevel(shipDifficulty));
		ShipSlot ammoSlot = HomePort.GetFreeSlotOfType(ShipSlot.SlotType.AMMOLOAD, slots);
		ammoSlot.SetAttachment(HomePort.GetAmmoOfLevel(shipDifficulty));

		// Min number of cannons
		int baseCannons = Mathf.Clamp(shipDifficulty * 2 - 1, 2, 20);

		// Fill with cannons
		for(int i = Random.Range(baseCannons, baseCannons * 2); i > 0; i--) {
			// Integer Range excludes its max: difficulty 1 gives base 2 and 2 or 3 cannons, while
			// difficulty 3 gives 5 to 9. The loop stops early when no free cannon slot remains.
			ShipSlot cannonSlot = HomePort.GetFreeSlotOfType(ShipSlot.SlotType.CANNON, slots);
			if(cannonSlot) {
				cannonSlot.SetAttachment(HomePort.GetCannonOfLevel(shipDifficulty));
			} else {
				break;
			}
		}

		// Give some crew members
		for(int i = 0; i < 6 * shipDifficulty; i++) {
			// Adds six level-1 crew per difficulty level.
			HomePort.AddCrewOfLevel(s, 1);
		}

		return s;
	}
}

using UnityEngine;

public class Cannon : CrewUsableObject {
	public Projectile projectile_prefab;
	public float projectileDropRate = 1f;

	const float projectileSpeed = 30f;
	// how far off its side an enemy's cannon fires at the player
	const float range = 50f;

	void Awake() {
		// crew stay to reload
		releaseAfterCompleted = false;
	}

	// -1 on the port (left) side of the deck, 1 on the starboard side
	float Side() {
		return Mathf.Sign(ship.crewLayer.transform.InverseTransformPoint(transform.position).x);
	}

	public override bool CanBeUsed() {
		if(!base.CanBeUsed()) {
			return false;
		}
		if(ship == Ship.playerShip) {
			return Side() < 0 ? UserInput.shootLeft : UserInput.shootRight;
		}
		Vector3 player = ship.transform.InverseTransformPoint(Ship.playerShip.transform.position);
		return player.magnitude < range && Mathf.Sign(player.x) == Side() && Mathf.Abs(player.x) > Mathf.Abs(player.z);
	}

	public override void SuccesfulUse() {
		// outward and level, whatever the ship's roll
		Vector3 dir = ship.transform.right * Side();
		dir.y = 0;
		dir = dir.normalized;
		Projectile p = Instantiate(projectile_prefab, physicsObject.transform.position + dir, Quaternion.LookRotation(dir));
		p.Launch(dir * projectileSpeed, ship.transform, this);
	}
}

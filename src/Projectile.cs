/*
 * A cannonball that flies with gravity off and a hand-made per-frame drop, and spawns a splash
 * when it crosses y = 0. On impact it rolls whether it penetrates, explodes, injures nearby crew
 * and asks the struck part to add a hole. Launch must be called before the first Update, because
 * Update reads the stored cannon's drop rate and collisions ignore the stored shooter root.
 */
using UnityEngine;

public class Projectile : PausableRigidbody {

	public GameObject water_hit_prefab;
	public GameObject object_hit_prefab;
	public GameObject hole_prefab;

	private Cannon cannon;
	private Vector3 prevPos;
	// Shooter is used so the projectile doesn't make a hole in itself
	private Transform shooter;

	public float damage = 15;
	float penetrationChance = 0.4f;
	float explosionRange = 0.5f;
	
	public void Launch(Vector3 vel, Transform shooterRoot, Cannon shooterCannon) {
		cannon = shooterCannon;
		// This first use of Rb also subscribes the projectile to the game-pause event through the
		// inherited getter.
		Rb.velocity = vel;
		shooter = shooterRoot;
		Rb.useGravity = false;
		Invoke("Destroy", 6f);
	}

	void Explode(Vector3 dir, GameObject target, bool penetrated) {
		if(penetrated) {
			Vector3 startPos = transform.position;
			startPos.y = 0;
			// The capsule stands on the water plane, from y = 0 up to y = 3 with radius 0.5. It is
			// swept along the flight direction with no distance limit.
			var injured = Physics.CapsuleCastAll(startPos, startPos + Vector3.up * 3, explosionRange, dir);
			if(injured.Length > 0) {
				for(int i = 0; i < injured.Length; i++) {
					CollisionLinkEvents ev = injured[i].collider.GetComponent<CollisionLinkEvents>();
					if(ev) {
						// Random.value lies in [0, 1], so this gives 0 to 9, or 10 only at exactly
						// 1. Values 0 to 7 hit, and each hit deals half to all of damage: 7.5 to
						// 15 at the default of 15.
						int hit = (int)(Random.value * 10);
						// 80% to hit
						if(hit < 8) {
							ev.Injure((0.5f + Random.value * 0.5f) * damage);
						}
					}
				}
			}
		}

		Instantiate(object_hit_prefab.gameObject, transform.position, Quaternion.LookRotation(-dir));

		// Create another hit marker in ship local space
		if(target.transform.root == Ship.playerShip.gameObject.transform.root) {
			Vector3 shipPos = target.transform.InverseTransformPoint(transform.position);
			shipPos.y = Random.Range(0.2f, 1f);
			Vector3 shipDir = target.transform.InverseTransformDirection(-dir);
			Instantiate(object_hit_prefab.gameObject, shipPos, Quaternion.LookRotation(shipDir));
		}
		Destroy();
	}

	void OnCollisionEnter(Collision collision) {
		float chance = penetrationChance;
		// Against the player's ship the chance rises by 70%, so 0.4 becomes 0.68.
		if(collision.transform.root == Ship.playerShip.transform) {
			// Let's make it a bit harsher
			chance += chance * 0.7f;
		}

		bool penetrated = Random.value < chance;
		if(collision.collider.gameObject.transform.root == shooter) {
			return;
		}

		// Explode's destroy only takes effect at the end of the frame, so the penetration text and
		// the hole below still run.
		if(transform.position.y > -1.2f) {
			Explode(Rb.velocity.normalized, collision.gameObject, penetrated);
		}

		if(penetrated) {
			WorldTextObject.ShowText("Penetrated!", transform.position, new Color(0.95f,0.6f,0.7f), 3);
			// Add hole
			CollisionLinkEvents ev = collision.collider.gameObject.GetComponent<CollisionLinkEvents>();
			if(ev) {
				ev.AddHole(collision.contacts[0].point, Rb.velocity.normalized, hole_prefab);
			}
		} else {
			WorldTextObject.ShowText("No damage", transform.position, 3);
		}
	}

	// Update is called once per frame
	void Update () {
		// Velocity drops by a fixed step each frame, not scaled by time. Once the projectile is
		// below -0.5, drag slows it instead.
		if(transform.position.y > -0.5f) {
			// apply downward force
			Vector3 vel = Rb.velocity;
			float dropForce = Mathf.Abs(cannon.projectileDropRate);
			vel.y += -dropForce * 0.01f;
			Rb.velocity = vel;
		} else {
			// set drag on water
			Rb.drag = 3;
		}
		
		// prevPos starts at zero, so no splash can fire on the first frame.
		if(prevPos.y > 0) {
			if(transform.position.y < 0) {
				// Crossed into water
				Vector3 pos = transform.position;
				pos.y = 0.1f;
				Instantiate(water_hit_prefab.gameObject, pos, water_hit_prefab.gameObject.transform.rotation);
			}
		}
		
		if(transform.position.y < -8) {
			Destroy();
		}

		prevPos = transform.position;
	}

	void Destroy() {
		GameObject.Destroy (this.gameObject);
	}
}

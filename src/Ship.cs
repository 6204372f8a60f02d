/*
 * Drives one ship, player or AI, as a rigidbody. Start registers child crew objects and sets up
 * either the camera follow or an AI controller. Start also moves the crew layer out of the
 * hierarchy. Each Update despawns far-away AI ships, then fills the hull through its holes, and
 * sinks and tilts the hull by its water level. It then clamps input and applies thrust and turning
 * in Move. Rudder and Sail write CrewTurnMultiplier and SailMultiplier every frame from their crew
 * count, and these scale turning and thrust. Kill sinks the ship once, scatters cargo and removes
 * the ship after 36 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Utility;

public class Ship : PausableRigidbody {
	/// <summary>
	/// Start and Update compare against this, so it must be assigned before Start runs; AI ships
	/// also read its position.
	/// </summary>
	public static Ship playerShip;

	// Set by AI controller
	public Vector2 input = Vector2.zero;
	/// <summary>
	/// Kept within -1 to 2 by SetSpeed and Accelerate; Move scales thrust by half of it, so -1
	/// reverses and 0 stops.
	/// </summary>
	private int targetSpeed = 0;

	// Difficuly setting
	public int difficulty = 1;
	
	// All things that player can do like use rudder, or sail, etc.
	public List<CrewUsableObject> usableObjects;
	
	public GameObject crewLayer_prefab;
	public GameObject crewLayer;

	// All crew related objects, just to make managing crew a bit easier
	public Crew crew_prefab;
	public List<Crew> crewMembers;
	
	public List<Cargo> cargo;

	public float forceForward = 100;
	public float torque = 2500 * 0.01f;
	private float crewTurnMultiplier = 0f;
	
	private float waterLevel = 0f;
	public float maxWater = 1000;
	
	private bool isDead = false;
	public bool IsDead {
		get {
			return isDead;
		}
	}
	
	private List<Hole> holes = new List<Hole>();
	/// <summary>
	/// Counts every ship started, and spaces AI crew layers 30 units apart on x so their interiors
	/// do not overlap.
	/// </summary>
	public static int shipIndex = 0;

	private float spawnTime;

	public float CrewTurnMultiplier {
		get { return crewTurnMultiplier; }
		set { crewTurnMultiplier = value; }
	}

	public void AddWater(float amount) {
		waterLevel += amount;
		// The clamp keeps the negative amounts from port repairs from pushing the level below
		// zero.
		waterLevel = Mathf.Clamp(waterLevel, 0, 1e6f);
	}

	public void AddCrewFromPrefab(Crew crew_prefab) {
		if(crew_prefab) {
			crewLayer.GetComponent<CrewLayer>().AddCrew(crew_prefab);
		}
		WorldTextObject.ShowText("CREW + 1", transform.position + Vector3.up, 10f, false);
	}

	public void AddCrewMember(Crew c) {
		if(!crewMembers.Contains(c)) {
			crewMembers.Add(c);
		}
	}
	
	public void RemoveCrewMember(Crew c) {
		if(crewMembers.Contains(c)) {
			crewMembers.Remove(c);
		}
	}

	public List<Crew> GetCrewMembers() {
		return crewMembers;
	}

	public int CrewNumber() {
		if(crewMembers == null) {
			return 0;
		}
		return crewMembers.Count;
	}
	
	public void AddCargo(Cargo c) {
		cargo.Add(c);
		c.transform.parent = transform;
	}
	
	public void RemoveUsableItem(CrewUsableObject item) {
		if(item != null && usableObjects.Contains(item)) {
			usableObjects.Remove(item);
		}
	}
	
	public void AddUsableItem(CrewUsableObject item) {
		if(item != null && !usableObjects.Contains(item)) {
			usableObjects.Add(item);
		}
	}

	private List<HolePlaceholder> holePlaceholders;
	private float sailMultiplier = 0f;

	public float SailMultiplier {
		get {
			return sailMultiplier;
		}
		set {
			sailMultiplier = value;
		}
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () {
		spawnTime = Time.time;

		// Full sail input by default; Update keeps input.y within 0 to 1.
		input.y = 1;
		CrewUsableObject[] objs = transform.GetComponentsInChildren<CrewUsableObject>();
		foreach(CrewUsableObject o in objs) {
			AddUsableItem(o);
		}

		if(this == playerShip) {
			// create follow things
			GameObject fol = new GameObject();
			fol.AddComponent<SmoothFollow>();
			SmoothFollow cameraDir = fol.GetComponent<SmoothFollow>();
			cameraDir.target = transform;
			cameraDir.rotationDamping = 0;

			SmoothFollow cameraFocus = Camera.main.GetComponent<SmoothFollow>();
			cameraFocus.target = cameraDir.transform;

			Camera.main.GetComponent<UserInput>().targetHelper = cameraDir.gameObject;
		} else {
			gameObject.AddComponent<AIShipController>();

			AddIndicator();
			// An AI ship sinks itself after 900 seconds.
			Invoke("Kill", 15 * 60);
		}

		crewLayer.GetComponent<CrewLayer>().ship = this;

		// The crew layer is unparented, so OnDestroy has to remove it explicitly. Example: the
		// third ship started gets its layer at x = 60.
		crewLayer.transform.parent = null;
		if(this != playerShip) {
			crewLayer.transform.position = Vector3.zero + Vector3.right * shipIndex * 30;
		}
		shipIndex++;

		if(this == playerShip) {
			transform.position = HomePort.home.transform.position - Vector3.right * 15;
		}

		FindHolePlaceholders();
	}

	void FindHolePlaceholders() {
		if(holePlaceholders == null) {
			holePlaceholders = new List<HolePlaceholder>();
		}
		// The true argument includes inactive placeholders.
		HolePlaceholder[] hs = crewLayer.transform.GetComponentsInChildren<HolePlaceholder>(true);
		foreach(HolePlaceholder h in hs) {
			holePlaceholders.Add(h);
		}
	}

	/// <summary>
	/// Linear scan by squared distance; returns null when there are no placeholders.
	/// </summary>
	public HolePlaceholder GetClosestHolePosition(Vector3 pos) {
		HolePlaceholder selected = null;
		float closest = float.PositiveInfinity;

		for(int i = 0; i < holePlaceholders.Count; i++) {
			float sqrMag = Vector3.SqrMagnitude(holePlaceholders[i].transform.position - pos);
			if(selected == null || sqrMag < closest) {
				closest = sqrMag;
				selected = holePlaceholders[i];
			}
		}

		return selected;
	}

	public void AddIndicator() {
		GameObject indicator = Instantiate( Resources.Load("ship_indicator", typeof(GameObject)) ) as GameObject;
		ObjectDirectionIndicator indicatorLogic = indicator.GetComponent<ObjectDirectionIndicator>();

		indicatorLogic.SetUp(this.gameObject);
	}

	/// <summary>
	/// Holes feed UpdateWaterlevel, and registering them as usable objects lets crew interact with
	/// them.
	/// </summary>
	public void AddHole(Hole h) {
		if(!holes.Contains(h)) {
			holes.Add(h);
		}
		
		if(!usableObjects.Contains(h)) {
			usableObjects.Add(h);
		}
	}
	
	public void RegisterUseableObject(CrewUsableObject obj) {
		if(!usableObjects.Contains(obj)) {
			usableObjects.Add(obj);
		}
	}

	/// <summary>
	/// input.x accumulates instead of being set, and with no rudder crew the multiplier is 0, so it
	/// stops changing. Update clamps it to [-1, 1].
	/// </summary>
	public void Turn(float x) {
		// Hard turn grows over time
		input.x -= x * TimeManager.deltaTime * crewTurnMultiplier;

		// Display warning because rudder is damaged
		Vector3 spos = transform.position + Vector3.up * 14;
		if(this == playerShip) {
			if(crewTurnMultiplier <= 0) {
				// The warning shows only when the turn direction differs from the previous call,
				// so holding one direction does not repeat it.
				if(Mathf.Sign(prevTurn) != Mathf.Sign(x)) {
					WorldTextObject.ShowText("NO CREW IN RUDDER!", spos + Vector3.up * 0, 3f, false);
				}
			}
		}
		prevTurn = x;
	}

	public void SetSpeed(int speed) {
		targetSpeed = speed;
		targetSpeed = Mathf.Clamp(targetSpeed, -1, 2);
	}
	
	public void Accelerate(int y) {
		if(y == 0) {
			return;
		}
		// At either bound nothing changes and no message is shown. Example: targetSpeed 1 with y =
		// 1 becomes 2 and shows "FAST!".
		if(y > 0 && targetSpeed == 2) {
			return;
		}
		if(y < 0 && targetSpeed == -1) {
			return;
		}
		
		// Set it and clamp
		targetSpeed = y + targetSpeed;
		targetSpeed = Mathf.Clamp(targetSpeed, -1, 2);
		
		// Display warning because sails are unmanned
		Vector3 spos = transform.position + Vector3.up * 14;
		if(this == playerShip) {
			if(SailMultiplier <= 0) {
				WorldTextObject.ShowText("NO CREW IN SAILS!", spos + Vector3.up * 4, 3f, false);
			} else if(targetSpeed == 2) {
				WorldTextObject.ShowText("FAST! (slow turn)", spos + Vector3.up * 4, 3f, false);
			} else if(targetSpeed == 1) {
				WorldTextObject.ShowText("FORWARD! (slow turn)", spos + Vector3.up * 2, 3f, false);
			} else if(targetSpeed == 0) {
				WorldTextObject.ShowText("STOP & TURN!", spos + Vector3.up * 0f, 3f, false);
			} else if(targetSpeed == -1) {
				WorldTextObject.ShowText("TURN FAST!", spos - Vector3.up * 2, 3f, false);
			}
		}
	}
	
	public float WaterLevelRatio() {
		return waterLevel / maxWater;
	}
	
	void UpdateWaterlevel() {
		float prevWaterRatio = WaterLevelRatio();
		// Computed once before the loop: an empty hull gives 1 and a full one gives 0, so each
		// hole leaks up to twice as fast while the ship is still dry.
		float waterMultiplier = Mathf.Clamp01(1 - prevWaterRatio);
		
		// Update using holes
		foreach(Hole h in holes) {
			// Example: player alive, hole size 1, deltaTime 0.02, ratio 0.25, so 0.02 * 1.75 =
			// 0.035 water.
			float water = h.Size * TimeManager.deltaTime;
			if(this != playerShip) {
				water *= 3.3f;
			}
			if(isDead) {
				water *= 3;
			}

			// Make it dependant on the current water level
			water *= 1 + waterMultiplier;

			AddWater(water);
		}
		
		// displayed warning
		float waterRatio = WaterLevelRatio();
		// Round to a percent, divide by ten and truncate. A ratio of 0.25 gives 2 and 0.30 gives
		// 3, so the message fires once per 10% band crossed.
		int wlevel = (int)(Mathf.Round(prevWaterRatio * 100) / 10);
		int wnew = (int)(Mathf.Round(waterRatio * 100) / 10);
		if(!isDead && wnew != wlevel) {
			WorldTextObject.ShowText("WATER " + (wnew * 10) + "%", transform.position + Vector3.up, 3f, false);
		}
		// die
		if(this == playerShip && waterRatio > 0.99f) { // for player, if ship is full of water, he dies
			Kill();
		} else if(this != playerShip && waterRatio > 0.81f) { // if AI, if ship is 81% full of water, it dies
			Kill();
		}
	}
	
	public int NumHoles() {
		return holes.Count;
	}
	
	/// <summary>
	/// Returns the earliest added hole still present.
	/// </summary>
	public Hole GetHole() {
		if(holes.Count == 0) {
			return null;
		}
		return holes[0];
	}

	public void RemoveHole(Hole h) {
		if(holes.Contains(h)) {
			holes.Remove(h);
		}

		if(usableObjects.Contains(h)) {
			usableObjects.Remove(h);
		}

		// The hole object is destroyed even if it was in neither list.
		Destroy(h.gameObject);
	}

	void Update () {
		// After 50 seconds, die when far away from the player
		if(this != playerShip && Time.time - spawnTime > 50) {
			var diff = transform.position - playerShip.transform.position;
			if(diff.magnitude > 200) {
				Kill();
			}
		}
		
		// Update water level
		UpdateWaterlevel();
		
		// Ratio for sinking this ship properly
		float level = WaterLevelRatio();
		
		// Mess with it
		float shipSinkRatio = 0.5f;
		// Zero until the hull is half full, then rising linearly to 1 when full. Example: maxWater
		// 1000 and waterLevel 750 gives 250 / 500 = 0.5.
		float s = Mathf.Max(0, waterLevel - shipSinkRatio * maxWater) / ((1f - shipSinkRatio) * maxWater);

		if(this == playerShip)
			WaterLevelIndicator.SetLevel(level);
		
		// Change sink level
		Vector3 sinkPos = transform.position;
		// Height is 1 - 2.5 * s: 1 when afloat and -1.5 when full; s = 0.5 gives -0.25.
		// MovePosition pins it each frame.
		sinkPos.y = 1 - s - s * 1.5f * 1; 
		Rb.MovePosition(sinkPos);

		// dampen up/down movement a bit
		Vector3 lv = Rb.velocity;
		// Vertical velocity is cut to a quarter every frame.
		lv.y = lv.y * 0.25f;
		Rb.velocity = lv;
		
		// Rotation
		Vector3 rotSin = Vector3.Cross(
			(transform.up + 
			 transform.forward * (Mathf.Sin (Time.time * 0.7f) * 0.1f + s * 0.33f) + 
			 transform.right * (Mathf.Sin (Time.time * 0.37f) * 0.2f + s * 0.53f)
			).normalized,
			Vector3.up);

		// Debug rays are only drawn in the editor and have no gameplay effect.
		Debug.DrawRay(transform.position, rotSin * 100, Color.blue);
		Debug.DrawRay(transform.position, transform.up * 100, Color.red);
		Debug.DrawRay(transform.position, Vector3.up * 100, Color.green);

		// The torque turns the wobbling target direction toward world up; larger s leans the bow
		// and side terms, so a filling ship lists.
		Rb.AddTorque(rotSin * 555f * 200);
		
		// Clamp player controlled variables
		if(input.y < 0) {
			input.y = 0;
		} else if(input.y > 1) {
			input.y = 1;
		}
		input.x = Mathf.Clamp(input.x, -1, 1);
		
		// make me go
		Move ();

		// In port, water drains at 100 units per second.
		if(HomePort.isHome) {
			OnPortFix();
		}
	}

	void Kill() {
		if(!isDead) {
			WorldTextObject.ShowText("SHIP SUNK!!!", transform.position + Vector3.up, 3f, false);
			Invoke("DropAllCargo", 3f);
			DropAllCargo();
			KillAllCrew();

			isDead = true;
			// The delay leaves time for the sinking to play before the object and its crew layer
			// go away.
			Destroy(gameObject, 36f);
		}
	}
	
	void DropAllCargo() {
		// Clamp01 of the integer Range(-5, 1), which yields -5 to 0, is 0. This becomes a float
		// range over [-2, 2] truncated toward zero, so a crew box appears only for results of 1 or
		// more, about one sink in four.
		int numCrew = (int)(Random.Range(-2, 2 + Mathf.Clamp01(Random.Range(-5, 1))));
		if(numCrew > 0) {
			for(int i = 0; i < numCrew; i++) {
				CreateCargoCrew();
			}
		}

		// Clamp01 of -6 to 5 is 0 or 1, so the float range is [3, 5] or [3, 6]. Truncated, it
		// almost always gives 3 to 5 boxes.
		int numBox = (int) (Random.Range(3, 5 + Mathf.Clamp01(Random.Range(-6, 6))));
		if(numBox > 0) {
			for(int i = 0; i < numBox; i++) {
				CreateCargoBox();
			}
		}
	}
	
	Cargo CreateCargoBox() {
		GameObject cargo = Instantiate( (GameObject)Resources.Load("CargoBox", typeof(GameObject)) );
		Vector3 pos = transform.position + Random.insideUnitSphere * 12;
		pos.y = Random.Range(-1f, -3f);
		cargo.transform.position = pos;
		cargo.transform.up = Random.insideUnitSphere;
		Cargo c = cargo.GetComponent<Cargo>();
		c.difficulty = difficulty;
		// Floating cargo disappears after 120 seconds if not collected.
		Destroy(cargo.gameObject, 120);
		return c;
	}
	
	Cargo CreateCargoCrew() {
		GameObject cargo = Instantiate( (GameObject)Resources.Load("CargoBox_crew", typeof(GameObject)) );
		Vector3 pos = transform.position + Random.insideUnitSphere * 12;
		pos.y = Random.Range(-1f, -3f);
		cargo.transform.position = pos;
		Cargo c = cargo.GetComponent<Cargo>();
		c.difficulty = difficulty;
		Destroy(cargo.gameObject, 120);
		return c;
	}
	
	void OnDestroy() {
		if(crewLayer) {
			Destroy(crewLayer);
		}
	}
	
	/// <summary>
	/// Returns 0 when the rudder is unmanned, so Move applies no turning torque and the rudder
	/// indicators stay centred.
	/// </summary>
	public float TurnState() {
		if(CrewTurnMultiplier <= 0) {
			return 0;
		}
		return input.x;
	}
	
	public int TargetSpeed() {
		return targetSpeed;
	}

	float prevTurn;

	void Move() {
		// Alignment between the heading and the motion: 1 when moving straight ahead and 0 or less
		// when sliding sideways or backwards. A near-stopped ship counts as aligned.
		float forwardBasedVelocityReducer = Vector3.Dot(transform.forward, Rb.velocity.normalized);
		if(Rb.velocity.magnitude < 0.1f) {
			forwardBasedVelocityReducer = 1;
		}

		forwardBasedVelocityReducer = Mathf.Clamp01(forwardBasedVelocityReducer);

		// A full hull gives 0, removing all thrust and turning.
		float waterMult = 1 - Mathf.Clamp01(WaterLevelRatio());
		
		// Calculating torque
		Vector3 torqueVec = waterMult * Vector3.up * TurnState() * torque * Mathf.Clamp01(0.25f + Rb.velocity.magnitude * 2) * (1 / (Mathf.Clamp01(forwardBasedVelocityReducer) + 0.1f));
		// Torque grows with speed and is divided by alignment + 0.1. Sideways drift turns 10 times
		// harder, while straight motion turns about 0.91 times as hard.
		if(targetSpeed == 1) {
			// slow down turn
			torqueVec *= 1.5f;
		}
		// Rudder crew scales torque from 1x with none to 2x at a ratio of 1.
		torqueVec *= 1 + crewTurnMultiplier;
		
		// CALCULATING forward vector
		Vector3 forwardForceVec = waterMult * transform.forward * input.y * forceForward * forwardBasedVelocityReducer * (targetSpeed * 0.5f);

		// Calculate extra velocity penalty
		forwardForceVec *= (0.5f + SailMultiplier);

		// when moving sidewards, no longer go forward(i.e. don't go sideways)
		Vector3 sideVelocityReducerForce = (1.0f - Mathf.Clamp01(forwardBasedVelocityReducer)) * -Rb.velocity * 1110.5f;




		// Apply torque
		Rb.AddForce(forwardForceVec + sideVelocityReducerForce);
		// Thrust is scaled by targetSpeed * 0.5 and by 0.5 + SailMultiplier. The side force
		// opposes velocity in proportion to misalignment, so sideways sliding is damped.
		Rb.AddTorque(torqueVec);
	}
	
	void KillAllCrew() {
		// Iterates from the end so the loop stays valid if Crew.Kill removes the member from this
		// list.
		for(int i = crewMembers.Count - 1; i >= 0; i--) {
			crewMembers[i].Kill(true);
		}
	}

	void OnPortFix() {
		AddWater(-TimeManager.deltaTime * 100);
	}
	
}

// The host's stand-in for the game's Unity assets: the prefabs and scene 0, built in code. Art is left blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

public static class ShipScene
{
	/// <summary>
	/// The transform of the inactive holder. Every prefab is made under it, so prefabs stay
	/// inactive until they are instantiated.
	/// </summary>
	static Transform assets;
	/// <summary>
	/// Prefabs filled by BuildAssets and read by each Build.
	/// </summary>
	static Ship playerShip;
	static List<Ship> enemyShips;
	static List<Rudder> rudders;
	static List<Sail> sails;
	static List<WaterPump> pumps;
	static List<Cannon> cannons;
	static List<LoadFillPosition> ammoStores;
	static Crew crew;

	// the scene's buttons, for the host's button command
	public static UIBuyCrewButton buyCrew, itemMenu;
	public static UIEditShipButton editShip;
	public static UIGameOverButton gameOver;
	public static Camera crewCamera;
	public static GameObject pauseShown, sea;

	/// <summary>
	/// With no parent, the object is a scene root: it is made inactive and added to roots, and
	/// Build activates it once every field is set. Because roots is only created by Build, a null
	/// parent before any Build would throw. BuildAssets always passes assets. The position is set
	/// after parenting, so it is local to the parent.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent == null)
		{
			go.SetActive(false);
			roots.Add(go);
		}
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static BoxCollider Box(GameObject go, float x, float y, float z)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		return box;
	}

	static SphereCollider Sphere(GameObject go, float radius, bool trigger = false)
	{
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.isTrigger = trigger;
		return sphere;
	}

	static Text Label(string name, Transform parent, string text)
	{
		Text label = Make(name, parent).AddComponent<Text>();
		// A null text leaves the label's default text.
		if (text != null)
		{
			label.text = text;
		}
		return label;
	}

	static UITaskBar TaskBar(GameObject owner)
	{
		// The bar sits one unit above its owner. CollisionLink.Start finds it in the owner's
		// children and feeds it the Health ratio, which is why Crew and Cannon get both a Health
		// and a bar.
		UITaskBar bar = Make("Bar", owner.transform, 0, 1).AddComponent<UITaskBar>();
		bar.background = Make("Background", bar.transform);
		bar.foreground = Make("Foreground", bar.transform);
		return bar;
	}

	// The prefabs, built once under an inactive holder that scene loads keep
	public static void BuildAssets()
	{
		GameObject holder = new GameObject("Assets");
		holder.SetActive(false);
		Object.DontDestroyOnLoad(holder);
		assets = holder.transform;
		rudders = new List<Rudder>();
		sails = new List<Sail>();
		pumps = new List<WaterPump>();
		cannons = new List<Cannon>();
		ammoStores = new List<LoadFillPosition>();

		// These texture names are the ones Host.Look matches among drawn GUI images.
		foreach (string name in new[] { "circle", "circle_nonfill", "icon_add", "icon_substract" })
		{
			Resources.assets[name] = new Texture { name = name };
		}

		Carryable ball = Make("Cannonball", assets).AddComponent<Carryable>();
		ball.type = Carryable.CarryLoad.CANNONBALL;

		GameObject holeObject = Make("Hole", assets);
		Box(holeObject, 0.8f, 0.2f, 0.8f);
		Hole hole = holeObject.AddComponent<Hole>();
		// A hole gets five crew pivots.
		hole.usePivots = Pivots(holeObject, 5);

		Projectile projectile = Make("Projectile", assets).AddComponent<Projectile>();
		Rigidbody projectileBody = projectile.gameObject.AddComponent<Rigidbody>();
		projectileBody.useGravity = false;
		Sphere(projectile.gameObject, 0.2f);
		projectile.water_hit_prefab = Make("Splash", assets);
		projectile.object_hit_prefab = Make("HitMark", assets);
		// Projectiles carry this Hole object, and CollisionLinkEvents.AddHole instantiates it on
		// the deck.
		projectile.hole_prefab = holeObject;

		// Level n sits at index n-1 of each list. Crew limits are the level for rudders and pumps,
		// the level + 1 for sails, 0 for ammo stores and 1 for cannons. Value is 50 per level.
		// Only cannons cost load (1 per use). Their drop rate falls 1.0, 0.8, 0.6 and their health
		// rises 10, 20, 30.
		for (int level = 1; level <= 3; level++)
		{
			Rudder rudder = Item<Rudder>("Rudder", level, level);
			rudder.requiredLoad = 0;
			rudders.Add(rudder);
			Sail sail = Item<Sail>("Sail", level, level + 1);
			sail.requiredLoad = 0;
			sails.Add(sail);
			WaterPump pump = Item<WaterPump>("Water pump", level, level);
			pump.requiredLoad = 0;
			pumps.Add(pump);
			LoadFillPosition ammo = Item<LoadFillPosition>("Ammo store", level, 0);
			ammo.requiredLoad = 0;
			ammo.carry_prefab = ball;
			ammoStores.Add(ammo);
			Cannon cannon = Item<Cannon>("Cannon", level, 1);
			cannon.onUseCost = 1;
			cannon.projectile_prefab = projectile;
			cannon.projectileDropRate = 1.2f - level * 0.2f;
			cannon.gameObject.AddComponent<Health>().maxHealth = 10 * level;
			TaskBar(cannon.gameObject);
			cannons.Add(cannon);
		}

		GameObject crewObject = Make("Crew", assets);
		crewObject.layer = LayerMask.NameToLayer("CrewLayer");
		Sphere(crewObject, 0.3f).center = new Vector3(0, 0.3f, 0);
		crewObject.AddComponent<Health>().maxHealth = 10;
		TaskBar(crewObject);
		crew = crewObject.AddComponent<Crew>();

		playerShip = MakeShip("Player ship", 1);
		// The list is ordered by difficulty 1 to 3, and the whole list is given to every spawner.
		enemyShips = new List<Ship> { MakeShip("Enemy ship 1", 1), MakeShip("Enemy ship 2", 2), MakeShip("Enemy ship 3", 3) };

		Resources.assets["CargoBox"] = MakeCargo("Cargo box", false);
		Resources.assets["CargoBox_crew"] = MakeCargo("Crew box", true);

		GameObject indicator = Make("Ship indicator", assets);
		ObjectDirectionIndicator direction = indicator.AddComponent<ObjectDirectionIndicator>();
		Renderer arrow = Make("Arrow", indicator.transform, 0, 0, 2).AddComponent<Renderer>();
		arrow.material = new Material();
		direction.renderers = new[] { arrow };
		Resources.assets["ship_indicator"] = indicator;
	}

	static Transform[] Pivots(GameObject owner, int count)
	{
		var pivots = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			// Pivots alternate sides at growing distance, all 0.7 behind the owner. For i = 0 to
			// 4, x is 0.3, -0.3, 0.6, -0.6 and 0.9.
			pivots[i] = Make("Pivot " + i, owner.transform, 0.3f * (i / 2 + 1) * (i % 2 == 0 ? 1 : -1), 0, -0.7f).transform;
		}
		return pivots;
	}

	static T Item<T>(string name, int level, int maxCrew) where T : CrewUsableObject
	{
		GameObject go = Make(name + " " + level, assets);
		Box(go, 0.8f, 0.8f, 0.8f).center = new Vector3(0, 0.4f, 0);
		T item = go.AddComponent<T>();
		item.value = 50 * level;
		item.maxCrew = maxCrew;
		// The ammo store has maxCrew 0, yet it still gets one pivot.
		item.usePivots = Pivots(go, Mathf.Max(maxCrew, 1));
		return item;
	}

	static Ship MakeShip(string name, int difficulty)
	{
		GameObject go = Make(name, assets);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = 1000;
		body.drag = 1;
		body.angularDrag = 4;
		body.useGravity = false;
		Box(go, 4, 2, 10);
		go.AddComponent<CollisionLinkEvents>();
		Ship ship = go.AddComponent<Ship>();
		ship.difficulty = difficulty;
		ship.forceForward = 10000;
		// Both ships use the same force, torque and water limit. Only difficulty tells them apart
		// here.
		ship.torque = 500;
		ship.maxWater = 100;

		// The deck child that holds the slots, holes and crew. CollisionLink maps a deck position
		// p to the same local position p on the ship.
		GameObject layer = Make("Crew layer", go.transform);
		layer.AddComponent<CrewLayer>();
		ship.crewLayer = layer;
		// the deck lies where the crew camera looks
		Box(Make("Deck", layer.transform, 0, -0.05f, 0.5f), 4, 0.1f, 9);
		Slot(layer, ShipSlot.SlotType.RUDDER, 0, -3);
		Slot(layer, ShipSlot.SlotType.SAIL, 0, 1);
		Slot(layer, ShipSlot.SlotType.WATERPUMP, 1, -3);
		Slot(layer, ShipSlot.SlotType.AMMOLOAD, -1, -3);
		// Slots 0 to 2 are at x -1.5 and slots 3 to 5 at x 1.5, with z at -0.5, 1.5 and 3.5. This
		// gives three per side, and Cannon.Side reads the side from the sign of that x.
		for (int i = 0; i < 6; i++)
		{
			Slot(layer, ShipSlot.SlotType.CANNON, i < 3 ? -1.5f : 1.5f, -0.5f + 2 * (i % 3));
		}
		// These are the four spots Ship.GetClosestHolePosition chooses from when a hit makes a
		// hole.
		foreach (Vector3 p in new[] { new Vector3(-0.8f, 0, 3), new Vector3(0.8f, 0, 3), new Vector3(-0.8f, 0, -1), new Vector3(0.8f, 0, -1) })
		{
			Make("Hole place", layer.transform, p.x, p.y, p.z).AddComponent<HolePlaceholder>();
		}
		return ship;
	}

	static void Slot(GameObject layer, ShipSlot.SlotType type, float x, float z)
	{
		// The enum's name forms the object's name, for example "CANNON slot".
		Make(type + " slot", layer.transform, x, 0, z).AddComponent<ShipSlot>().slotType = type;
	}

	static GameObject MakeCargo(string name, bool isCrew)
	{
		GameObject go = Make(name, assets);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		Sphere(go, 0.5f);
		go.AddComponent<Cargo>().isCrew = isCrew;
		GameObject magnet = Make("Magnet", go.transform);
		// The Magnet child has a 15-unit sphere collider, wider than the 0.5-unit box.
		Sphere(magnet, 15);
		magnet.AddComponent<Magnet>();
		return go;
	}

	/// <summary>
	/// The scene roots of the current Build. They are cleared at its start and activated at its
	/// end.
	/// </summary>
	static List<GameObject> roots;

	// Scene 0: built inactive, its fields set, then activated, as a scene load does
	public static void Build()
	{
		roots = new List<GameObject>();
		// Everything is placed relative to the port at z 2000.
		Vector3 port = new Vector3(0, 0, 2000);

		Make("Time manager", null).AddComponent<TimeManager>();

		// The camera starts 40 behind and 50 above the port, matching the follow distance and
		// height.
		GameObject mainCamera = Make("Main camera", null, port.x, 50, port.z - 40);
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		SmoothFollow follow = mainCamera.AddComponent<SmoothFollow>();
		follow.distance = 40;
		follow.height = 50;
		follow.heightDamping = 2;
		follow.rotationDamping = 3;
		// The crew camera is a child of the main camera. Host projects deck points through it.
		crewCamera = Make("Crew camera", mainCamera.transform).AddComponent<Camera>();
		UserInput input = mainCamera.AddComponent<UserInput>();
		input.crewCamera = crewCamera;
		input.selectionMarker = Make("Selection marker", mainCamera.transform);

		GameObject portObject = Make("Home port", null, port.x, port.y, port.z);
		Sphere(portObject, 25, true);
		HomePort home = portObject.AddComponent<HomePort>();
		home.allRudderPrefabs = rudders;
		home.allSailPrefabs = sails;
		home.allWaterpumpPrefabs = pumps;
		home.allCannonPrefabs = cannons;
		home.allAmmoPrefabs = ammoStores;
		home.allCrewPrefabs = new List<Crew> { crew };
		home.playerShip_prefab = playerShip;
		// The level lists hold the same prefab objects as the all lists. Level 1 has no ammo
		// store.
		home.LVL1_ITEMS = new List<CrewUsableObject> { rudders[0], sails[0], pumps[0], cannons[0] };
		home.LVL2_ITEMS = new List<CrewUsableObject> { rudders[1], sails[1], pumps[1], cannons[1], ammoStores[1] };
		home.LVL3_ITEMS = new List<CrewUsableObject> { rudders[2], sails[2], pumps[2], cannons[2], ammoStores[2] };
		home.selectionHighlight = Make("Selection highlight", portObject.transform);
		// The no-item spot is 100 units below the port.
		home.noItemTransfrom = Make("No item", portObject.transform, 0, -100).transform;

		// Spawner i has difficulty i + 1. They sit 150, 300 and 450 ahead of the port, the last
		// two 200 to the left and right. Each has a 40-unit trigger.
		Vector3[] spawns = { new Vector3(0, 0, 150), new Vector3(-200, 0, 300), new Vector3(200, 0, 450) };
		for (int i = 0; i < 3; i++)
		{
			GameObject spawner = Make("Ship spawner " + (i + 1), null, port.x + spawns[i].x, 0, port.z + spawns[i].z);
			Sphere(spawner, 40, true);
			ShipSpawner s = spawner.AddComponent<ShipSpawner>();
			s.difficulty = i + 1;
			s.ship_prefab = enemyShips;
		}

		sea = Make("Sea", null, port.x, 0, port.z);
		sea.AddComponent<Renderer>().material = new Material { color = new Color(0.1f, 0.3f, 0.6f) };
		WaterMovement water = sea.AddComponent<WaterMovement>();
		water.speed = new Vector3(1, 0.5f, 0.3f);
		water.minColor = new Color(0.05f, 0.2f, 0.4f);

		// the HUD
		GameObject ui = Make("UI", null);
		Label("Supplies", ui.transform, null).gameObject.AddComponent<UISuppliesText>();
		UIPauseIndicator pause = Make("Pause indicator", ui.transform).AddComponent<UIPauseIndicator>();
		pauseShown = Make("Pause shown", pause.transform);
		pause.hide = pauseShown;
		pause.scaleText = Label("Game speed", pauseShown.transform, null);
		// Four indicators are made, one for each speed from -1 to 2.
		for (int speed = -1; speed <= 2; speed++)
		{
			GameObject indicator = Make("Speed " + speed, ui.transform);
			indicator.AddComponent<Image>();
			indicator.AddComponent<UIDirIndicator>().speed = speed;
		}
		// Only the first indicator found gets the world turn indicator. That indicator is a scene
		// root of its own.
		ui.transform.GetComponentsInChildren<UIDirIndicator>(true)[0].worldIndicator = Make("Turn indicator", null).transform;
		Make("Water level", ui.transform).AddComponent<WaterLevelIndicator>();
		buyCrew = Make("Buy crew", ui.transform).AddComponent<UIBuyCrewButton>();
		// The item menu reuses the buy-crew button type, switched by isItemSelectMenu.
		itemMenu = Make("Item menu", ui.transform).AddComponent<UIBuyCrewButton>();
		itemMenu.isItemSelectMenu = true;
		itemMenu.priceText = Label("Price", itemMenu.transform, null);
		editShip = Make("Edit ship", ui.transform).AddComponent<UIEditShipButton>();
		editShip.textField = Label("Edit ship text", editShip.transform, "EDIT SHIP");
		gameOver = Make("Game over", ui.transform).AddComponent<UIGameOverButton>();
		// The menu is a sibling under UI, not a child of the game over object. Host checks this
		// object before restarting.
		gameOver.mainMenu = Make("Menu", ui.transform);
		Make("Restart", gameOver.mainMenu.transform);

		// Activation comes last, after every reference between the objects has been set.
		foreach (GameObject root in roots)
		{
			root.SetActive(true);
		}
	}
}

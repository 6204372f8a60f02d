// The host's part: starts the game, runs frames, takes typed commands and prints what the screen shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	public static void Start(int seed)
	{
		// Seeds UnityEngine.Random before anything is built, so the scene's random draws, such as
		// the crew positions picked in CrewLayer.AddCrew, follow from the seed.
		UnityEngine.Random.InitState(seed);
		// BuildAssets has to come before Build, because Build reads the prefab lists it fills. It
		// runs only here because its holder is kept across scene loads. Build is stored as scene 0
		// and also called once here for the first scene.
		ShipScene.BuildAssets();
		SceneManager.scenes[0] = ShipScene.Build;
		ShipScene.Build();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
			// The pointer moves by mouseDelta after each frame, which lets a mouse command drag.
			// For example, "mouse 0 100 100 3 5 0" runs the frames with the pointer at x 100, 105
			// and 110, and it stops at 115 for the release frame.
			Input.mousePosition += new Vector3(Input.mouseDelta.x, Input.mouseDelta.y, 0);
		}
	}

	// one command: wait N | key K [N] | mouse B X Y [N [DX DY]] | button NAME | look | status
	// a key or mouse button is held N frames, then let go for a frame
	public static void Run(string line)
	{
		// Blank lines and lines starting with "#" are skipped. Arg gives the fallback when a word
		// is missing. A word that is not a number makes int.Parse throw, and Run does not catch
		// it.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		int Arg(int i, int fallback) { return w.Length > i ? int.Parse(w[i]) : fallback; }
		switch (w[0])
		{
			case "wait":
				Frames(Arg(1, 1));
				break;
			case "key":
				// The key name is matched without regard to case. An unknown name, or a missing
				// one, throws.
				KeyCode key = Enum.Parse<KeyCode>(w[1], true);
				Input.keys.Add(key);
				Frames(Arg(2, 1));
				// The key is taken away and one more frame runs, so the game sees it let go.
				Input.keys.Remove(key);
				Frames(1);
				break;
			case "mouse":
				// Word positions: 1 is the button, 2 and 3 are the screen point, 4 is the frames
				// held, and 5 and 6 are the per-frame drag.
				int button = Arg(1, 0);
				Input.mousePosition = new Vector3(Arg(2, 0), Arg(3, 0), 0);
				Input.mouseDelta = new Vector2(Arg(5, 0), Arg(6, 0));
				Input.mouseButtons[button] = true;
				Frames(Arg(4, 1));
				Input.mouseButtons[button] = false;
				Input.mouseDelta = Vector2.zero;
				Frames(1);
				break;
			case "button":
				Button(w[1]);
				break;
			case "look":
				Look();
				break;
			case "status":
				Status();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	// what the scene's UI buttons call, when they are shown
	static void Button(string name)
	{
		// Each command name maps to the object that must be visible. "select" and "sell" both need
		// the item menu, and "restart" needs the menu object rather than the game over component.
		// Any other name gives null, which reports no button.
		GameObject shown = name == "buycrew" ? ShipScene.buyCrew.gameObject : name == "select" || name == "sell" ? ShipScene.itemMenu.gameObject
			: name == "edit" ? ShipScene.editShip.gameObject : name == "restart" ? ShipScene.gameOver.mainMenu : null;
		if (!shown || !shown.activeInHierarchy)
		{
			Console.WriteLine("no button " + name + " shown");
			return;
		}
		switch (name)
		{
			case "buycrew": ShipScene.buyCrew.BuyCrew(); break;
			case "select": ShipScene.itemMenu.SelectItem(); break;
			case "sell": ShipScene.itemMenu.SellItem(); break;
			case "edit": ShipScene.editShip.EditShip(); break;
			case "restart": ShipScene.gameOver.RestartScene(); break;
		}
	}

	static string ScreenPoint(Vector3 world)
	{
		Vector3 p = ShipScene.crewCamera.WorldToScreenPoint(world);
		// The point is rounded to whole pixels, so it can be typed back into a mouse command.
		return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
	}

	// screen points, in the crew camera, of the crew, the deck objects and in edit mode the slot icons
	static void Look()
	{
		Ship ship = Ship.playerShip;
		for (int i = 0; i < ship.crewMembers.Count; i++)
		{
			Console.WriteLine("crew " + i + " at " + ScreenPoint(ship.crewMembers[i].transform.position));
		}
		// This reads the UserInput that ShipScene.Build puts on the main camera.
		GameObject marker = Camera.main.GetComponent<UserInput>().selectionMarker;
		if (marker.activeSelf)
		{
			Console.WriteLine("selection marker at " + ScreenPoint(marker.transform.position));
		}
		// with the crew icons the GUI drew for each object last frame, filled for each crew member
		foreach (CrewUsableObject obj in ship.usableObjects)
		{
			// Icons are matched by x alone, to within 0.01 of the screen x of a point 0.6 above
			// the object. A "circle" texture prints "*" and any other circle texture prints "o".
			// For example, "*o" means one filled icon and one hollow one, in the order they were
			// drawn.
			float x = ShipScene.crewCamera.WorldToScreenPoint(obj.transform.position + Vector3.up * 0.6f).x;
			var icons = GUI.drawn.Where(d => Mathf.Abs(d.rect.x - x) < 0.01f && d.image.name.StartsWith("circle")).Select(d => d.image.name == "circle" ? "*" : "o");
			Console.WriteLine(obj.ItemName + " at " + ScreenPoint(obj.transform.position) + " icons " + string.Concat(icons));
		}
		if (HomePort.editShip)
		{
			foreach (ShipSlot slot in HomePort.shipSlots)
			{
				Vector3 p = ShipScene.crewCamera.WorldToScreenPoint(slot.transform.position);
				string fitted = slot.attachment != null ? slot.attachment.ItemName : "empty";
				// The icon is reported 15 pixels above the slot's screen point.
				Console.WriteLine("slot " + slot.slotType + " (" + fitted + ") icon at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y + 15));
			}
		}
	}

	static void Status()
	{
		Ship ship = Ship.playerShip;
		Console.WriteLine("supplies " + HomePort.supplies + ", speed " + ship.TargetSpeed() + ", turn " + ship.TurnState().ToString("0.00")
			+ ", water " + Mathf.RoundToInt(ship.WaterLevelRatio() * 100) + "%, holes " + ship.NumHoles() + ", in port " + (HomePort.isHome ? "yes" : "no"));
		Console.WriteLine("ship at " + ship.transform.position + " heading " + Mathf.RoundToInt(Heading(ship.transform)) + ", velocity " + ship.Rb.velocity);
		foreach (ShipSlot slot in HomePort.shipSlots)
		{
			Console.WriteLine("  " + slot.slotType + ": " + (slot.attachment != null ? Describe(slot.attachment) : "empty"));
		}
		foreach (Hole hole in ship.usableObjects.OfType<Hole>())
		{
			Console.WriteLine("  hole: " + Describe(hole));
		}
		foreach (Crew c in ship.crewMembers)
		{
			// A crew member's work is the first usable object whose crew list holds it. "idle"
			// means no object holds it.
			CrewUsableObject work = ship.usableObjects.FirstOrDefault(o => o.crew.Contains(c));
			Health health = c.GetComponent<Health>();
			Console.WriteLine("  crew " + ship.crewMembers.IndexOf(c) + ": health " + health.health.ToString("0.#") + ", "
				+ (work ? "on " + work.ItemName : "idle") + (c.GetComponentInChildren<Carryable>() ? ", carrying a cannonball" : ""));
		}
		// Every other Ship in the scene counts as an enemy, and sunk ones are still listed.
		foreach (Ship enemy in UnityEngine.Object.FindObjectsOfType<Ship>().Where(s => s != ship))
		{
			Console.WriteLine("enemy " + enemy.name + " difficulty " + enemy.difficulty + " at " + enemy.transform.position + ", crew " + enemy.CrewNumber()
				+ ", water " + Mathf.RoundToInt(enemy.WaterLevelRatio() * 100) + "%, holes " + enemy.NumHoles() + (enemy.IsDead ? ", sunk" : ""));
		}
		foreach (Projectile p in UnityEngine.Object.FindObjectsOfType<Projectile>())
		{
			Console.WriteLine("projectile at " + p.transform.position + ", velocity " + p.Rb.velocity);
		}
		// The filter drops store entries that are null or destroyed.
		Console.WriteLine("items in store: " + string.Join(", ", HomePort.items.Where(i => i).Select(i => i.ItemName)));
		Console.WriteLine("menu " + (ShipScene.gameOver.mainMenu.activeSelf ? "shown" : "hidden") + ", pause " + (ShipScene.pauseShown.activeSelf ? "shown" : "hidden")
			+ ", edit " + (HomePort.editShip ? "on" : "off") + ", item menu " + (ShipScene.itemMenu.gameObject.activeSelf ? "shown" : "hidden"));
	}

	static string Describe(CrewUsableObject obj)
	{
		Health health = obj.GetComponent<Health>();
		return obj.ItemName + ", crew " + obj.crew.Count + "/" + obj.maxCrew + (obj.Loadable() ? ", load needed " + obj.LoadNeeded() : "")
			+ (health ? ", health " + health.health.ToString("0.#") : "");
	}

	static float Heading(Transform t)
	{
		// Atan2(x, z) measures from +z toward +x, and the +360 and %360 map the result into 0 to
		// 360. For example, forward (1,0,0) gives 90 and (-1,0,0) gives -90 + 360 = 270.
		return (Mathf.Atan2(t.forward.x, t.forward.z) * Mathf.Rad2Deg + 360) % 360;
	}
}

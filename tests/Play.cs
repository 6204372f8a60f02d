using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A new game for each test, played through the example's host as a player plays it
public static class Play
{
	static StringWriter screen;
	static int seen;
	static List<(FieldInfo, object)> statics;

	// as entering play mode: the engine and the game's static fields start afresh
	public static string Start(int seed = 1)
	{
		Engine.Reset();
		if (statics == null)
		{
			statics = typeof(Ship).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
		}
		foreach (var (field, initial) in statics)
		{
			field.SetValue(null, initial is IList ? Activator.CreateInstance(initial.GetType()) : initial);
		}
		screen = new StringWriter();
		Console.SetOut(screen);
		Host.Start(seed);
		seen = 0;
		return Run("wait 60");
	}

	// runs the commands and returns what the screen printed since the last run; no message may throw
	public static string Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			Host.Run(command);
		}
		Assert.Equal(0, Engine.exceptions);
		string printed = screen.ToString().Substring(seen);
		seen += printed.Length;
		return printed;
	}

	// a click with the mouse button on the thing as the crew camera shows it
	public static string Click(int button, Component target)
	{
		Vector3 p = ShipScene.crewCamera.WorldToScreenPoint(target.transform.position);
		return Run("mouse " + button + " " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y));
	}

	public static void Send(Crew crew, CrewUsableObject to)
	{
		Click(0, crew);
		Click(1, to);
	}

	public static T Fitted<T>(int index = 0) where T : CrewUsableObject
	{
		return Ship.playerShip.usableObjects.OfType<T>().ElementAt(index);
	}

	// a hole as a penetrating ball makes it, through the hull's link
	public static void Hit(Ship ship)
	{
		GameObject hole = Fitted<Cannon>().projectile_prefab.hole_prefab;
		ship.GetComponent<CollisionLinkEvents>().AddHole(ship.transform.position, Vector3.right, hole);
	}

	// crew on the sail, and a few seconds ahead out of port
	public static void SailOut()
	{
		Send(Ship.playerShip.crewMembers[0], Fitted<Sail>());
		Run("key W", "wait 400", "key S", "wait 60");
		Assert.False(HomePort.isHome);
	}
}

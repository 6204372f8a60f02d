/*
 * Plays whole games through Play's commands to check hull damage: balls that make holes and injure
 * crew, water rising through holes, pumping and repair, and the sinking of an enemy ship and of
 * the player's own. Each test starts a fresh game, drives it with crew sends, keys and waits, and
 * then reads the printed text and the ships' state. Holes come either from firing or from
 * Play.Hit, which adds the cannon projectile's hole prefab at a ship's position.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HitsAndWaterTests
{
	// sails the player's ship out of port with both port cannons loaded, and puts an enemy abeam to port
	static Ship EnemyAbeam()
	{
		Ship ship = Ship.playerShip;
		Play.Send(ship.crewMembers[1], Play.Fitted<Cannon>(0));
		Play.Send(ship.crewMembers[2], Play.Fitted<Cannon>(1));
		Play.SailOut();
		Play.Run("wait 140");
		ShipSpawner spawner = Object.FindObjectsOfType<ShipSpawner>()[0];
		// Twenty units along the ship's negative right, so on its port side, and two units ahead.
		Vector3 abeam = ship.transform.position - ship.transform.right * 20 + ship.transform.forward * 2;
		return ShipSpawner.SpawnShip(abeam, spawner.ship_prefab[0].gameObject, 1);
	}

	[Fact]
	public void BallsHittingAShipMakeHolesWhenTheyPenetrateAndInjureWhatTheBlastSweeps()
	{
		Play.Start(3);
		Ship enemy = EnemyAbeam();
		string printed = Play.Run("key Q 2", "wait 40");
		// Together these need at least one ball that did no damage and at least one that
		// penetrated.
		Assert.Contains("No damage", printed);
		Assert.Contains("Penetrated!", printed);
		Hole hole = enemy.GetHole();
		Assert.Equal(1, enemy.NumHoles());
		Assert.Equal(enemy.crewLayer.transform, hole.transform.parent);
		var placeholders = enemy.crewLayer.GetComponent<Transform>().GetComponentsInChildren<HolePlaceholder>();
		// The hole hangs under the enemy's crew layer and sits within 0.01 of one of that layer's
		// hole placeholders.
		Assert.Contains(placeholders, p => Vector3.Distance(p.transform.position, hole.transform.position) < 0.01f);
		// the blast injured what it swept, and their bars show it
		var hurt = enemy.crewLayer.GetComponent<Transform>().GetComponentsInChildren<Health>().Where(h => h.health < h.maxHealth).ToList();
		Assert.NotEmpty(hurt);
		// Each hurt thing's bar foreground is shown exactly when its health is still above zero.
		Assert.All(hurt, h => Assert.Equal(h.health > 0, h.GetComponentInChildren<UITaskBar>().foreground.activeSelf));
		// the ship's own balls never hit it
		Assert.Equal(0, Ship.playerShip.NumHoles());
	}

	[Fact]
	public void AHoleLetsWaterInThePumpTakesItOutAndCrewCarryLoadsToFixIt()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Play.SailOut();
		Play.Hit(ship);
		string printed = Play.Run("wait 700");
		Assert.Contains("WATER 10%", printed);
		Assert.Contains("WATER 20%", printed);

		// Read before the pump is manned, so the later check proves the level fell while pumping.
		float water = ship.WaterLevelRatio();
		Play.Send(ship.crewMembers[1], Play.Fitted<WaterPump>());
		Assert.Contains("Pumping water", Play.Run("wait 300"));
		Assert.True(ship.WaterLevelRatio() < water);

		Hole hole = ship.GetHole();
		Play.Send(ship.crewMembers[2], hole);
		// Steps one frame at a time, at most 3000 frames, until the hole object is destroyed and
		// tests false.
		for (int i = 0; i < 3000 && hole; i++)
		{
			Play.Run("wait 1");
		}
		Assert.Equal(0, ship.NumHoles());
		// The repairer ends up carrying nothing, so it is left with no load.
		Assert.True(ship.crewMembers[2].GetComponentInChildren<Carryable>() == null);

		// a hole half the size takes one load
		Play.Fitted<Cannon>().projectile_prefab.hole_prefab.GetComponent<Hole>().holeSize = 0.5f;
		Play.Hit(ship);
		Play.Run("wait 1");
		Assert.Equal(1, ship.GetHole().LoadNeeded());
	}

	[Fact]
	public void AnEnemyFullTo81PercentSinksDropsCargoAndLosesItsCrew()
	{
		Play.Start();
		Ship enemy = EnemyAbeam();
		Play.Run("wait 1");
		Play.Hit(enemy);
		Play.Hit(enemy);
		Play.Hit(enemy);
		string printed = "";
		// Waits in 30-frame steps, at most 60 of them, until the three holes have sunk the enemy.
		for (int i = 0; i < 60 && !enemy.IsDead; i++)
		{
			printed += Play.Run("wait 30");
		}
		Assert.Contains("SHIP SUNK!!!", printed);
		Assert.True(enemy.WaterLevelRatio() > 0.81f);
		Assert.Equal(0, enemy.CrewNumber());
		Play.Run("wait 200");
		Assert.NotEmpty(Object.FindObjectsOfType<Cargo>());
		Play.Run("wait 2000");
		// After 2000 more frames the sunk ship's object is destroyed, which Unity's == null
		// reports.
		Assert.True(enemy == null);
	}

	[Fact]
	public void ThePlayersShipSinksFullAndTheMenuOpens()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Play.SailOut();
		for (int i = 0; i < 4; i++)
		{
			Play.Hit(ship);
		}
		string printed = "";
		for (int i = 0; i < 100 && !ShipScene.gameOver.mainMenu.activeSelf; i++)
		{
			printed += Play.Run("wait 30");
			// Checked at every step: the player's ship is dead exactly when its water ratio is
			// above 0.99, a higher mark than the enemy's 0.81.
			Assert.Equal(ship.WaterLevelRatio() > 0.99f, ship.IsDead);
		}
		Assert.Contains("SHIP SUNK!!!", printed);
		Assert.True(ShipScene.gameOver.mainMenu.activeSelf);
	}
}

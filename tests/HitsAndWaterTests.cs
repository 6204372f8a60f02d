using System.Linq;
using UnityEngine;
using Xunit;

public class HitsAndWaterTests
{
	// sails the player's ship out of port with both port cannons loaded, and puts an enemy abeam to port
	static Ship EnemyAbeam()
	{
		Ship ship = Ship.playerShip;
		Play.Send(ship.crewMembers[0], Play.Fitted<Sail>());
		Play.Send(ship.crewMembers[1], Play.Fitted<Cannon>(0));
		Play.Send(ship.crewMembers[2], Play.Fitted<Cannon>(1));
		Play.Run("key W", "wait 400", "key S", "wait 200");
		Assert.False(HomePort.isHome);
		ShipSpawner spawner = Object.FindObjectsOfType<ShipSpawner>()[0];
		Vector3 abeam = ship.transform.position - ship.transform.right * 20 + ship.transform.forward * 2;
		return ShipSpawner.SpawnShip(abeam, spawner.ship_prefab[0].gameObject, 1);
	}

	[Fact]
	public void BallsHittingAShipMakeHolesWhenTheyPenetrateAndInjureWhatTheBlastSweeps()
	{
		Play.Start(3);
		Ship enemy = EnemyAbeam();
		string printed = Play.Run("key Q 2", "wait 40");
		Assert.Contains("No damage", printed);
		Assert.Contains("Penetrated!", printed);
		Hole hole = enemy.GetHole();
		Assert.Equal(1, enemy.NumHoles());
		Assert.Equal(enemy.crewLayer.transform, hole.transform.parent);
		var placeholders = enemy.crewLayer.GetComponent<Transform>().GetComponentsInChildren<HolePlaceholder>();
		Assert.Contains(placeholders, p => Vector3.Distance(p.transform.position, hole.transform.position) < 0.01f);
		// the blast injured what it swept, and their bars show it
		var hurt = enemy.crewLayer.GetComponent<Transform>().GetComponentsInChildren<Health>().Where(h => h.health < h.maxHealth).ToList();
		Assert.NotEmpty(hurt);
		Assert.All(hurt, h => Assert.Equal(h.health > 0, h.GetComponentInChildren<UITaskBar>().foreground.activeSelf));
		// the ship's own balls never hit it
		Assert.Equal(0, Ship.playerShip.NumHoles());
	}
}

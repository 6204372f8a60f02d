using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class EnemyAndSalvageTests
{
	static Ship[] Enemies()
	{
		return Object.FindObjectsOfType<Ship>().Where(s => s != Ship.playerShip).ToArray();
	}

	// sails into the first spawner's area and stops there once an enemy is out
	static Ship SailIntoSpawner()
	{
		Ship ship = Ship.playerShip;
		Play.Send(ship.crewMembers[0], Play.Fitted<Sail>());
		Play.Run("key W", "key W");
		for (int i = 0; i < 150 && Enemies().Length == 0; i++)
		{
			Play.Run("wait 10");
		}
		Play.Run("key S", "key S");
		return Assert.Single(Enemies());
	}

	[Fact]
	public void ASpawnerSpawnsAFittedEnemyWhoseCrewManItAndWhichTurnsItsSideAndFires()
	{
		Play.Start();
		Ship enemy = SailIntoSpawner();
		Play.Run("wait 1");
		Assert.Equal(1, enemy.difficulty);
		Assert.Equal(6, enemy.CrewNumber());
		Transform deck = enemy.crewLayer.transform;
		Assert.True(deck.position.x >= 30 && deck.position.x % 30 == 0 && deck.position.z == 0);
		Assert.All(enemy.crewMembers, c => Assert.Equal(deck, c.transform.parent));
		var fitted = deck.GetComponentsInChildren<ShipSlot>().Where(s => s.attachment).Select(s => s.slotType).ToList();
		Assert.Equal(1, fitted.Count(t => t == ShipSlot.SlotType.RUDDER) * fitted.Count(t => t == ShipSlot.SlotType.SAIL)
			* fitted.Count(t => t == ShipSlot.SlotType.WATERPUMP) * fitted.Count(t => t == ShipSlot.SlotType.AMMOLOAD));
		Assert.InRange(fitted.Count(t => t == ShipSlot.SlotType.CANNON), 2, 3);
		ObjectDirectionIndicator indicator = Assert.Single(Object.FindObjectsOfType<ObjectDirectionIndicator>());

		bool fired = false, broadside = false;
		for (int i = 0; i < 180; i++)
		{
			Play.Run("wait 10");
			Vector3 player = enemy.transform.InverseTransformPoint(Ship.playerShip.transform.position);
			broadside |= player.magnitude < 50 && Mathf.Abs(player.x) > 2 * Mathf.Abs(player.z);
			fired |= Object.FindObjectsOfType<Projectile>().Length > 0;
		}
		Assert.True(broadside);
		Assert.True(fired);
		Assert.Single(Enemies());
		Assert.True(enemy.usableObjects.OfType<Rudder>().Single().crew.Count == 1 && enemy.usableObjects.OfType<Sail>().Single().crew.Count > 0);
		Vector3 toEnemy = enemy.transform.position - indicator.transform.position;
		Assert.True(Vector3.Dot(indicator.transform.forward, toEnemy.normalized) > 0.99f);
	}

	[Fact]
	public void AnEnemyLeftFarAwaySinksAfterFiftySeconds()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Ship enemy = ShipSpawner.SpawnShip(ship.transform.position + ship.transform.forward * 1500, Object.FindObjectsOfType<ShipSpawner>()[0].ship_prefab[0].gameObject, 1);
		Play.Run("wait 2940");
		Assert.False(enemy.IsDead);
		Assert.Contains("SHIP SUNK!!!", Play.Run("wait 120"));
		Assert.True(enemy.IsDead);
	}

	[Fact]
	public void CargoOfASunkShipIsDrawnToThePlayersShipAndSalvaged()
	{
		Play.Start(1);
		Play.SailOut();
		Ship ship = Ship.playerShip;
		Ship enemy = ShipSpawner.SpawnShip(ship.transform.position - ship.transform.right * 15, Object.FindObjectsOfType<ShipSpawner>()[0].ship_prefab[0].gameObject, 1);
		Play.Run("wait 1");
		for (int i = 0; i < 4; i++)
		{
			Play.Hit(enemy);
		}
		for (int i = 0; i < 100 && !enemy.IsDead; i++)
		{
			Play.Run("wait 30");
		}
		Play.Run("wait 240");
		Cargo[] cargo = Object.FindObjectsOfType<Cargo>();
		Assert.NotEmpty(cargo);
		int supplies = HomePort.supplies, crew = ship.CrewNumber();
		Object.Instantiate(Resources.Load("CargoBox_crew"), ship.transform.position + ship.transform.right * 5, Quaternion.identity);
		string printed = Play.Run("wait 3000");
		Assert.Contains("CREW + 1", printed);
		int salvaged = Regex.Matches(printed, @"SUPPLY \+(\d+)").Sum(m => int.Parse(m.Groups[1].Value));
		Assert.True(salvaged > 0);
		Assert.Equal(supplies + salvaged, HomePort.supplies);
		Assert.Equal(crew + Regex.Matches(printed, @"CREW \+ 1").Count, ship.CrewNumber());
		Assert.Contains(cargo, c => c == null);
	}

	[Fact]
	public void ASpawnerSpawnsAgainOnlyFiveMinutesAfterItsLastSpawnIsGone()
	{
		Play.Start();
		Ship enemy = SailIntoSpawner();
		Object.Destroy(enemy.gameObject);
		Play.Run("wait 17200");
		Assert.Empty(Enemies());
		Play.Run("wait 1200");
		Assert.Equal(1, Assert.Single(Enemies()).difficulty);
	}

	[Fact]
	public void SalvageGivesMoreSuppliesFromHarderShipsAndSometimesAnItemForTheStore()
	{
		Play.Start();
		Cargo cargo = Object.Instantiate((GameObject)Resources.Load("CargoBox")).GetComponent<Cargo>();
		int Salvage(int difficulty)
		{
			cargo.difficulty = difficulty;
			int before = HomePort.supplies;
			for (int i = 0; i < 200; i++)
			{
				HomePort.AddCargo(cargo);
			}
			return HomePort.supplies - before;
		}
		Assert.True(Salvage(3) > 1.5f * Salvage(1));
		Assert.Contains("NEW ITEM: ", Play.Run());
		Assert.NotEmpty(HomePort.items);
		// a roll may lower the difficulty: some supplies from a level 2 ship are below its least, 2 * 4 + 4
		Salvage(2);
		Assert.Contains(Regex.Matches(Play.Run(), @"SUPPLY \+(\d+)"), m => int.Parse(m.Groups[1].Value) < 12);
		// above level 3 the items are of level 3
		int stored = HomePort.items.Count;
		Salvage(6);
		Assert.True(HomePort.items.Count > stored);
	}
}

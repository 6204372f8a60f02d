/*
 * Checks a new game's starting state and basic sailing, each test from a fresh Play.Start. The
 * starting state is read from HomePort and the ship; sailing is driven by sending crew to the sail
 * and rudder and pressing W, S and A, and then checked through the printed orders and the ship's
 * position and heading.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Utility;
using Xunit;

public class StartAndSailTests
{
	[Fact]
	public void AGameStartsWithTheShipFittedAndCrewedBesideThePort()
	{
		string printed = Play.Start();
		Ship ship = Ship.playerShip;
		Assert.True(HomePort.isHome);
		// The ship's x and z are 15 units along negative x from the port; y is zeroed so only the
		// plane position is compared.
		Assert.Equal(HomePort.home.transform.position - Vector3.right * 15, new Vector3(ship.transform.position.x, 0, ship.transform.position.z));
		var fitted = HomePort.shipSlots.Select(s => s.attachment ? s.attachment.GetType().Name : "empty");
		// Ten slots in order, with empty standing for a slot with no attachment.
		Assert.Equal(new[] { "Rudder", "Sail", "WaterPump", "LoadFillPosition", "Cannon", "Cannon", "empty", "empty", "empty", "empty" }, fitted);
		Assert.Equal(5, ship.CrewNumber());
		Assert.Equal(60, HomePort.supplies);
		Assert.Contains("[Supplies] 60", printed);
		// The main camera follows a target that itself follows the ship.
		Assert.Equal(ship.transform, Camera.main.GetComponent<SmoothFollow>().target.GetComponent<SmoothFollow>().target);
	}

	[Fact]
	public void CrewOnSailAndRudderLetTheShipSpeedUpSlowDownAndTurn()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Play.Send(ship.crewMembers[0], Play.Fitted<Sail>());
		Play.Send(ship.crewMembers[1], Play.Fitted<Rudder>());
		Play.Run("wait 240");
		Assert.Single(Play.Fitted<Rudder>().crew);

		float z = ship.transform.position.z;
		// Each W raises and each S lowers the order by one step: forward, fast, forward, stop and
		// turn, turn fast, ending at target speed -1.
		Assert.Contains("FORWARD! (slow turn)", Play.Run("key W", "wait 120"));
		Assert.True(ship.transform.position.z > z + 3);
		Assert.Contains("FAST! (slow turn)", Play.Run("key W"));
		Assert.Contains("FORWARD! (slow turn)", Play.Run("key S"));
		Assert.Contains("STOP & TURN!", Play.Run("key S"));
		Assert.Contains("TURN FAST!", Play.Run("key S"));
		Assert.Equal(-1, ship.TargetSpeed());

		Vector3 heading = ship.transform.forward;
		Play.Run("key A 120");
		// A negative y in the cross product of the old and new heading means the ship turned left,
		// here by about six degrees or more.
		Assert.True(Vector3.Cross(heading, ship.transform.forward).y < -0.1f);
	}

	[Fact]
	public void WithoutCrewTheSailsAndRudderWarnAndTheShipDoesNotTurn()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Assert.Contains("NO CREW IN SAILS!", Play.Run("key W"));
		Vector3 heading = ship.transform.forward;
		Assert.Contains("NO CREW IN RUDDER!", Play.Run("key A 120", "key D"));
		Assert.Equal(0, ship.TurnState());
		// Without rudder crew the turn state stays 0 and the heading barely changes, a dot above
		// 0.999.
		Assert.True(Vector3.Dot(heading, ship.transform.forward) > 0.999f);
	}
}

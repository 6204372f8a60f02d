using System.Linq;
using UnityEngine;
using Xunit;

public class CrewTests
{
	[Fact]
	public void CrewSentToACannonFetchAndCarryACannonballAndLoadIt()
	{
		Play.Start();
		Crew crew = Ship.playerShip.crewMembers[0];
		Cannon cannon = Play.Fitted<Cannon>();
		Play.Send(crew, cannon);
		Assert.Contains(crew, cannon.crew);
		Transform marker = Camera.main.GetComponent<UserInput>().selectionMarker.transform;
		Assert.True(Vector3.Distance(crew.transform.position + Vector3.up * 0.2f, marker.position) < 0.1f);
		Assert.Contains(GUI.drawn, d => d.image.name == "circle");
		bool carried = false;
		for (int i = 0; i < 600 && cannon.LoadNeeded() > 0; i++)
		{
			Play.Run("wait 1");
			carried |= crew.GetComponentInChildren<Carryable>() != null;
		}
		Assert.True(carried);
		Assert.Equal(0, cannon.LoadNeeded());
		Assert.True(Vector3.Distance(crew.transform.position, cannon.GetUsePivotForCrew(crew).position) < 0.5f);
	}

	[Fact]
	public void AFullObjectRefusesMoreCrewAndAClickOnTheDeckSendsCrewThere()
	{
		Play.Start();
		Crew first = Ship.playerShip.crewMembers[0], second = Ship.playerShip.crewMembers[1];
		Cannon cannon = Play.Fitted<Cannon>();
		Play.Send(first, cannon);
		Vector3 at = second.transform.position;
		Play.Send(second, cannon);
		Play.Run("wait 120");
		Assert.Equal(new[] { first }, cannon.crew);
		Assert.Equal(at, second.transform.position);

		Vector3 deck = Ship.playerShip.crewLayer.transform.position + new Vector3(0.5f, 0, 2);
		Vector3 p = ShipScene.crewCamera.WorldToScreenPoint(deck);
		Play.Click(0, second);
		Play.Run("mouse 1 " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y), "wait 180");
		Assert.True(Vector3.Distance(deck, second.transform.position) < 0.2f);
	}

	[Fact]
	public void QFiresTheLoadedMannedPortCannonsOnceALoadAndEDoesNot()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Play.Send(ship.crewMembers[0], Play.Fitted<Cannon>(0));
		Play.Run("wait 300");
		Assert.Equal(0, Play.Fitted<Cannon>(0).LoadNeeded());

		Play.Run("key E 30");
		Assert.Empty(Object.FindObjectsOfType<Projectile>());
		Assert.Equal(60, HomePort.supplies);

		// the unmanned cannon stays unloaded and silent; the manned one fires, is reloaded and fires again
		Play.Run("key Q 2");
		Projectile ball = Assert.Single(Object.FindObjectsOfType<Projectile>());
		Assert.Equal(59, HomePort.supplies);
		Assert.True(Vector3.Dot(ball.Rb.velocity, ship.transform.right) < -25);
		Play.Run("wait 150");
		Assert.True(ball.transform.position.y < 0);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Splash" && t.parent == null);
		Assert.Equal(0, Play.Fitted<Cannon>(0).LoadNeeded());
		Assert.Equal(1, Play.Fitted<Cannon>(1).LoadNeeded());
		Play.Run("key Q 2");
		Assert.Equal(58, HomePort.supplies);
	}

	[Fact]
	public void AnObjectTakesOneLoadAndALoadedOrIdleObjectRefusesCrew()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Crew crew = ship.crewMembers[0];
		Cannon cannon = Play.Fitted<Cannon>();
		Carryable ball = Play.Fitted<LoadFillPosition>().GetItem(cannon, crew.transform);
		Assert.True(cannon.TryLoadCarryItem(ball));
		Assert.False(cannon.TryLoadCarryItem(ball));
		// a loaded object takes crew only when the player orders it
		Assert.False(cannon.AddCrewMember(crew, false));
		Assert.True(cannon.AddCrewMember(crew, true));

		// a pump with no water to pump is idle and takes nobody
		WaterPump pump = Play.Fitted<WaterPump>();
		Play.Send(ship.crewMembers[1], pump);
		Assert.Empty(pump.crew);
	}
}

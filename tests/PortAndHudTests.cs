/*
 * Checks the home port and the on-screen interface, each test from a fresh game: repair in port,
 * buying crew, the edit mode that moves items between ship slots and the port's store, slowing
 * time with Space, the Escape menu with restart, and the HUD parts tied to supplies, water, speed
 * and the camera. The tests act only through Play's commands, button names and clicks at screen
 * positions, and ClickIcon finds those positions by parsing the text that the look command prints.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityStandardAssets.Utility;
using Xunit;

public class PortAndHudTests
{
	// clicks the edit mode icon of the n-th slot that look lists with this text
	static string ClickIcon(string slot, int n = 0)
	{
		// The slot text is escaped so its brackets match literally, and n picks among repeated
		// slots, so n = 3 takes the fourth match.
		Match icon = Regex.Matches(Play.Run("look"), "slot " + Regex.Escape(slot) + " icon at (\\d+) (\\d+)")[n];
		// Clicks with button 0 at the X and Y captured from the look line.
		return Play.Run("mouse 0 " + icon.Groups[1].Value + " " + icon.Groups[2].Value);
	}

	[Fact]
	public void InPortHolesWaterAndDamageAreFixed()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Cannon cannon = Play.Fitted<Cannon>();
		cannon.physicsObject.GetComponent<CollisionLinkEvents>().Injure(4);
		Play.Hit(ship);
		Play.Run("wait 2");
		// Two frames in port are enough to restore the injured cannon to full health and empty the
		// water, while the hole takes up to 620 more frames.
		Assert.Equal(cannon.GetComponent<Health>().maxHealth, cannon.GetComponent<Health>().health);
		Assert.Equal(0, ship.WaterLevelRatio());
		Play.Run("wait 620");
		Assert.Equal(0, ship.NumHoles());
	}

	[Fact]
	public void BuyingCrewTakes150AndNeedsMoreThanThat()
	{
		Play.Start();
		// With the 60 supplies of a new game the purchase prints nothing and the crew stays at 5.
		Assert.DoesNotContain("CREW + 1", Play.Run("button buycrew"));
		Assert.Equal(5, Ship.playerShip.CrewNumber());
		HomePort.supplies = 150;
		Play.Run("button buycrew", "wait 1");
		// Exactly 150 is refused, so supplies must be strictly more than the price.
		Assert.Equal(5, Ship.playerShip.CrewNumber());
		HomePort.supplies = 200;
		Assert.Contains("CREW + 1", Play.Run("button buycrew", "wait 1"));
		Assert.Equal(6, Ship.playerShip.CrewNumber());
		// 200 minus the price of 150 leaves 50.
		Assert.Equal(50, HomePort.supplies);
	}

	[Fact]
	public void EditingTakesItemsToTheStoreFitsAndSellsThem()
	{
		Play.Start();
		Assert.Contains("STOP EDIT", Play.Run("button edit"));
		// Clicking a fitted cannon's icon takes it off the ship: one cannon stays fitted and one
		// goes to the store.
		ClickIcon("CANNON (Cannon 1)");
		Assert.Equal(1, Ship.playerShip.usableObjects.OfType<Cannon>().Count());
		Assert.Single(HomePort.items.OfType<Cannon>());

		// an empty slot offers the fitting store items
		Assert.Contains("VALUE 50 SUPPLIES", ClickIcon("CANNON (empty)", 3) + Play.Run("wait 1"));
		Assert.True(ShipScene.itemMenu.gameObject.activeSelf);
		Play.Run("key D", "key A");
		// D then A bring the selection back to index 0.
		Assert.Equal(0, HomePort.editItem);
		Play.Run("button select", "wait 2");
		// Select fits the stored cannon, so two are fitted again, and the menu closes.
		Assert.Equal(2, Ship.playerShip.usableObjects.OfType<Cannon>().Count());
		Assert.False(ShipScene.itemMenu.gameObject.activeSelf);

		// the stored cannon is on the ship now, so nothing fits: sell just closes the menu
		Play.Run("button edit");
		ClickIcon("CANNON (empty)");
		Assert.Equal("", Play.Run("button sell", "wait 2"));
		Assert.False(ShipScene.itemMenu.gameObject.activeSelf);
		Assert.Equal(2, Ship.playerShip.usableObjects.OfType<Cannon>().Count());

		Play.Run("button edit");
		ClickIcon("CANNON (Cannon 1)");
		ClickIcon("CANNON (empty)");
		// Taking a cannon off and then selling from the empty slot's menu raises supplies from 60
		// to 110, the 50 value shown earlier.
		Play.Run("button sell", "wait 2");
		Assert.Equal(110, HomePort.supplies);
		// what is left in the store is what the ship has on
		Assert.All(HomePort.items, i => Assert.Contains(i, Ship.playerShip.usableObjects));

		Play.Run("button edit");
		ClickIcon("CANNON (empty)");
		// Escape closes the item menu without choosing anything.
		Play.Run("key Escape");
		Assert.False(ShipScene.itemMenu.gameObject.activeSelf);
		// Two presses of edit leave edit mode, and the button reads EDIT SHIP again.
		Assert.Contains("EDIT SHIP", Play.Run("button edit", "button edit", "wait 2"));

		// the cannon fitted to starboard fires with E
		Play.Send(Ship.playerShip.crewMembers[0], Play.Fitted<Cannon>());
		Play.Run("wait 400", "key E 2");
		// The only ball moves along the ship's right faster than 25, so it left to starboard.
		Assert.True(Vector3.Dot(Object.FindObjectsOfType<Projectile>().Single().Rb.velocity, Ship.playerShip.transform.right) > 25);
	}

	[Fact]
	public void SpaceSlowsTimeAndHoldsShipsAndBallsStill()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Play.Send(ship.crewMembers[1], Play.Fitted<Cannon>());
		Play.SailOut();
		// Speeds up and fires one ball, so both a moving ship and a moving ball are there to hold.
		Play.Run("key W", "wait 200", "key Q 2", "wait 5");
		Projectile ball = Object.FindObjectsOfType<Projectile>().Single();
		Vector3 shipVelocity = ship.Rb.velocity, ballVelocity = ball.Rb.velocity;
		Assert.Contains("GAMESPEED: 33 % ", Play.Run("key Space"));
		Vector3 at = ship.transform.position, ballAt = ball.transform.position;
		Play.Run("wait 30");
		Assert.True(ShipScene.pauseShown.activeSelf);
		// Only x and z are compared; over 30 frames the ship stays exactly in place in the plane
		// and the ball moves less than 0.01.
		Assert.Equal(new Vector2(at.x, at.z), new Vector2(ship.transform.position.x, ship.transform.position.z));
		Assert.True(Vector3.Distance(ballAt, ball.transform.position) < 0.01f);
		Assert.Contains("GAMESPEED: 100 % ", Play.Run("key Space", "wait 1"));
		Assert.False(ShipScene.pauseShown.activeSelf);
		// After the second Space both velocities are back within 0.5 of what they were, so slowing
		// held them rather than losing them.
		Assert.True(Vector3.Distance(shipVelocity, ship.Rb.velocity) < 0.5f && Vector3.Distance(ballVelocity, ball.Rb.velocity) < 0.5f);
		Play.Run("wait 10");
		// Ten frames later the ball has moved more than 3 units.
		Assert.True(Vector3.Distance(ballAt, ball.transform.position) > 3);
	}

	[Fact]
	public void EscapeTogglesTheMenuAndRestartStartsANewGame()
	{
		Play.Start();
		Ship first = Ship.playerShip;
		// Set to 10 so the restart can be seen putting supplies back to 60.
		HomePort.supplies = 10;
		Play.Run("key Escape");
		Assert.True(ShipScene.gameOver.mainMenu.activeSelf);
		Play.Run("key Escape");
		Assert.False(ShipScene.gameOver.mainMenu.activeSelf);
		Play.Run("key Escape", "button restart", "wait 60");
		// Restart destroyed the first ship object, which Unity's == null reports.
		Assert.True(first == null);
		Assert.Equal(60, HomePort.supplies);
		Assert.Equal(5, Ship.playerShip.CrewNumber());
		Assert.True(HomePort.isHome);
		Assert.False(ShipScene.gameOver.mainMenu.activeSelf);
	}

	[Fact]
	public void TheHudFollowsSuppliesWaterSpeedAndTheMouseTurnsTheSeaCamera()
	{
		Play.Start();
		Ship ship = Ship.playerShip;
		Transform supplies = Object.FindObjectsOfType<UISuppliesText>().Single().transform;
		HomePort.supplies = 200;
		Assert.Contains("[Supplies] 50", Play.Run("button buycrew", "wait 3"));
		// Within 3 frames of the change the text is scaled above 1.1, and 60 frames later it is
		// back to 1 to two decimals.
		Assert.True(supplies.localScale.x > 1.1f);
		Play.Run("wait 60");
		Assert.Equal(1, supplies.localScale.x, 2);
		Play.SailOut();

		Play.Hit(ship);
		Play.Run("wait 600");
		float level = Object.FindObjectsOfType<WaterLevelIndicator>().Single().transform.position.y;
		// The indicator's y goes from -0.369 when empty to 0.81 when full; at a ratio of 0.5 it is
		// about 0.22.
		Assert.Equal(Mathf.Lerp(-0.369f, 0.81f, ship.WaterLevelRatio()), level, 2);

		Play.Run("key W");
		// After one W only the image named Speed 1 is enabled among the direction indicators.
		Assert.Equal(new[] { "Speed 1" }, Object.FindObjectsOfType<UIDirIndicator>().Where(i => i.GetComponent<UnityEngine.UI.Image>().enabled).Select(i => i.name));

		Transform helper = Camera.main.GetComponent<UserInput>().targetHelper.transform;
		Vector3 facing = helper.forward;
		Play.Run("mouse 1 400 590 60 5 -2");
		// The drag turns the target helper, its forward now differing from before by a dot below
		// 0.9, and lifts the follow camera above height 50.
		Assert.True(Vector3.Dot(facing, helper.forward) < 0.9f);
		Assert.True(Camera.main.GetComponent<SmoothFollow>().height > 50);

		Material sea = ShipScene.sea.GetComponent<Renderer>().material;
		Vector2 offset = sea.mainTextureOffset;
		Color color = sea.color;
		Play.Run("wait 30");
		// After 30 frames the sea's texture offset x and its blue channel have both changed.
		Assert.NotEqual(offset.x, sea.mainTextureOffset.x);
		Assert.NotEqual(color.b, sea.color.b);
	}
}

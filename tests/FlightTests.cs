/*
 * Exercises SpaceshipControl through the example host: each test gets its own scene from
 * Flight.CreateScene, drives it with Flight.Fly in 0.02 s frames, and checks speed, fuel, heading,
 * clips and maneuver flags against numbers that follow from the settings there. The constructor's
 * zero-second flight runs no frame but sets the four flight axes back to 0. That way a key held in
 * an earlier test neither carries over nor hides the next press.
 */
using UnityEngine;
using Xunit;

// Time and Input are static: one class, each test from released axes.
public class FlightTests {
	GameObject[] scene = Flight.CreateScene();
	SpaceshipControl ship;

	public FlightTests() {
		ship = scene[0].GetComponent<SpaceshipControl>();
		Fly(0f);
	}

	void Fly(float seconds, float horizontal = 0f, float vertical = 0f, float mouseX = 0f, float mouseY = 0f) {
		Flight.Fly(scene, seconds, horizontal, vertical, mouseX, mouseY);
	}

	static void Near(float expected, float actual, float tolerance = 0.5f) {
		Assert.InRange(actual, expected - tolerance, expected + tolerance);
	}

	class Listener : MonoBehaviour {
		public string calls = "";
		void NotDamagable() { calls += "NotDamagable "; }
		void InManeuver() { calls += "InManeuver "; }
		void Damagable() { calls += "Damagable "; }
		void NotInManeuver() { calls += "NotInManeuver "; }
	}

	[Fact]
	public void MouseSteersWithinThePitchLimitsAndFireLocksTheCursor() {
		Screen.lockCursor = false;
		scene[0].SendMessage("Start");
		Assert.True(Screen.lockCursor);
		Screen.lockCursor = false;
		Input.SetAxis("Fire1", 1f);
		Fly(0.02f, 0f, 0f, 2f);
		Input.SetAxis("Fire1", 0f);
		Assert.True(Screen.lockCursor);
		Near(1f, ship.transform.forward.x, 0.01f);
		Fly(0.1f, 0f, 0f, 0f, -1f);
		// cos 60° ≈ 0.5 and sin 60° ≈ 0.87, so the nose ends 60° above level.
		Near(0.5f, ship.transform.forward.x, 0.01f);
		Near(0.87f, ship.transform.forward.y, 0.01f);
	}

	[Fact]
	public void BoostAndBrakeBurnFuelThatRegenerates() {
		Fly(1f, 0f, 1f);
		Near(135f, ship.rigidbody.velocity.z, 1f);
		Near(95f, ship.Fuel);
		Fly(1f, 0f, -1f);
		Near(15f, ship.rigidbody.velocity.z, 1f);
		ship.Fuel = 99.9f;
		Fly(0.1f);
		// Regaining 5 per second over 0.1 s would give 100.4, so exactly 100 shows the tank is
		// capped.
		Assert.Equal(100f, ship.Fuel);
	}

	[Fact]
	public void WithoutFuelBoostAndBankDoNothing() {
		ship.Fuel = 0f;
		Fly(2f, 1f, 1f);
		Near(0f, ship.rigidbody.velocity.x, 0.01f);
		Near(75f, ship.rigidbody.velocity.z);
		Assert.Equal(0f, ship.Fuel);
	}

	[Fact]
	public void BankStrafesAndPlaysItsClip() {
		Fly(1.5f, -1f);
		Near(-20f, ship.rigidbody.velocity.x);
		// Consistent with 10 per second spent on banking against 5 per second regained: 100 - 1.5
		// × (10 - 5) = 92.5.
		Near(92.5f, ship.Fuel);
		Assert.True(ship.animation["BankLeft"].enabled);
	}

	[Fact]
	public void DoubleTapSidewaysRolls() {
		Fly(0.1f, 1f);
		Fly(0.1f);
		float fuel = ship.Fuel;
		Fly(0.02f, 1f);
		// 20 for the roll plus one frame of banking net of regeneration: 0.02 × (10 - 5) = 0.1.
		Near(fuel - 20.1f, ship.Fuel, 0.01f);
		Fly(0.5f);
		Assert.False(ship.IsDamagable);
		Near(60f, ship.rigidbody.velocity.x, 5f);
		Fly(0.6f);
		Assert.True(ship.IsDamagable);
	}

	[Fact]
	public void SlowOppositeOrUnpaidTapsDoNotRoll() {
		// First taps 0.6 s apart, then a left tap after a right one, then a proper double tap with
		// 15 fuel, below the roll cost of 20; none of these may start a roll.
		Fly(0.1f, 1f);
		Fly(0.6f);
		Fly(0.1f, 1f);
		Fly(0.1f);
		Fly(0.1f, -1f);
		Assert.True(ship.IsDamagable);
		ship.Fuel = 15f;
		Fly(0.1f);
		Fly(0.1f, -1f);
		Assert.True(ship.IsDamagable);
	}

	[Fact]
	public void DoubleTapForwardSomersaults() {
		Listener listener = scene[0].AddComponent<Listener>();
		Fly(0.1f, 0f, 1f);
		Fly(0.1f);
		Fly(0.8f, 0f, 1f);
		Assert.True(ship.IsInScriptedManeuver);
		Assert.False(ship.IsDamagable);
		// The base speed of 75 plus the somersault boost of 40.
		Near(115f, ship.rigidbody.velocity.z, 2f);
		Fly(0.4f);
		Assert.False(ship.IsInScriptedManeuver);
		Assert.Equal("NotDamagable InManeuver Damagable NotInManeuver ", listener.calls);
	}

	[Fact]
	public void DoubleTapBackTurnsAround() {
		Fly(0.1f, 0f, -1f);
		Fly(0.1f);
		Fly(0.8f, 0f, -1f);
		Assert.True(ship.IsInScriptedManeuver);
		Near(0f, ship.rigidbody.velocity.z, 2f);
		Fly(0.4f);
		Near(-1f, ship.transform.forward.z, 0.01f);
	}

	[Fact]
	public void OutsideTheBordersTheShipTurnsAndIsPutBackUntilInside() {
		// At 75 per second the ship reaches z 225 in 3 s, past the box face at 200.
		Fly(3f);
		Assert.True(ship.IsInScriptedManeuver);
		ship.Speed = 0f;
		ship.OutOfBordersBackInside = -10f;
		ship.transform.position = new Vector3(0f, 0f, 1000f);
		Fly(2f);
		// With speed 0 the ship ends OutOfBordersBackInside units inside the face at z 200: -10
		// leaves it at 210, and 10 at 190.
		Near(210f, ship.transform.position.z);
		ship.OutOfBordersBackInside = 10f;
		Fly(2f);
		Near(190f, ship.transform.position.z);
	}

	[Fact]
	public void BounceTurnsAwayFromTheWall() {
		Fly(0.02f, 0f, 0f, 2f, -1f);
		ship.Bounce(new Vector3(0f, -1f, 1f));
		Assert.False(ship.animation["Fly"].enabled);
		Fly(0.02f);
		Near(0.69f, ship.transform.forward.x, 0.01f);
		Near(0.23f, ship.transform.forward.y, 0.01f);
		Near(0.69f, ship.transform.forward.z, 0.01f);
	}

	[Fact]
	public void EnteringNegativeBordersTurnsTheShipBack() {
		scene[1].tag = "Negative Borders";
		Fly(0.02f);
		Assert.True(ship.IsInScriptedManeuver);
	}
}

// The host's part: builds the ship and its play area, feeds it input and prints where it flies.
using System;
using System.Globalization;
using UnityEngine;

public static class Flight {
	public static GameObject[] CreateScene() {
		GameObject ship = new GameObject();
		ship.AddComponent<Rigidbody>();
		Animation animation = ship.AddComponent<Animation>();
		// Each clip is one second long, so once started it plays for 50 frames before
		// Animation.Advance rewinds it.
		foreach(string clip in new string[] { "Fly", "BankLeft", "BankRight", "Boost", "Brake", "NeutralEngine", "BarrelRollLeft", "BarrelRollRight", "Somersault", "U-turn" }) {
			animation.AddClip(clip, 1f);
		}
		SpaceshipControl control = ship.AddComponent<SpaceshipControl>();
		control.BankStrafe = 20f;
		control.BarrelRollStrafe = 60f;
		control.SomersaultBoost = 40f;
		control.FuelRegen = 5f;
		control.BankCost = 10f;
		control.BoostCost = 10f;
		control.BarrelRollCost = 20f;
		control.SomersaultCost = 30f;

		GameObject borders = new GameObject();
		borders.tag = "Borders";
		Collider box = borders.AddComponent<Collider>();
		// A trigger box 400 units on a side, centred on the origin where the ship starts.
		box.min = new Vector3(-200f, -200f, -200f);
		box.max = new Vector3(200f, 200f, 200f);

		// Start runs here, after the settings above, because Engine.Frame never sends it.
		ship.SendMessage("Start");
		return new GameObject[] { ship, borders };
	}

	// Holds the axes for the frames that fit in the seconds given.
	public static void Fly(GameObject[] scene, float seconds, float horizontal, float vertical, float mouseX, float mouseY) {
		// The axes are set once for the whole span, so a new non-zero value counts as a button
		// press on the first frame only.
		Input.SetAxis("Horizontal", horizontal);
		Input.SetAxis("Vertical", vertical);
		Input.SetAxis("Mouse X", mouseX);
		Input.SetAxis("Mouse Y", mouseY);
		// Frames are fixed 0.02 s steps: 1.5 s gives 75 frames, and 0 s gives none, so the call
		// only sets the axes.
		for(int frame = 0; frame < Math.Round(seconds / 0.02f); frame++) {
			Engine.Frame(0.02f, scene);
		}
	}

	public static void Main() {
		// Number parsing and vector printing then use a dot as the decimal separator, whatever the
		// machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		GameObject[] scene = CreateScene();
		SpaceshipControl ship = scene[0].GetComponent<SpaceshipControl>();
		string line;
		while((line = Console.ReadLine()) != null) {
			// A line gives seconds, horizontal, vertical, mouse X and mouse Y; numbers left out
			// stay 0, so "2 0 1" holds forward for two seconds with the mouse still.
			float[] values = new float[5];
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < words.Length; i++) {
				values[i] = float.Parse(words[i]);
			}
			Fly(scene, values[0], values[1], values[2], values[3], values[4]);
			Console.WriteLine("{0:F2}s position {1} forward {2} velocity {3} fuel {4:F1}{5}{6}", Time.time, ship.transform.position,
				ship.transform.forward, ship.rigidbody.velocity, ship.Fuel, ship.IsDamagable ? "" : " not damagable", ship.IsInScriptedManeuver ? " in maneuver" : "");
		}
	}
}

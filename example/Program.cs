// the start: builds the level's scene and runs it from typed commands
using UnityEngine;
using static System.Console;

public static class Program {
	/// <summary>
	/// Places the object at (x, 0, z) and adds a sphere collider only when radius is positive, so
	/// the controller and the spawn points never take part in touch checks.
	/// </summary>
	static GameObject Make (string name, string tag = "Untagged", float radius = 0, float x = 0, float z = 0) {
		GameObject g = new(name) { tag = tag };
		g.transform.position = new Vector3(x, 0, z);
		if (radius > 0) g.AddComponent<Collider>().radius = radius;
		return g;
	}

	/// <summary>
	/// Templates start inactive, so the frame loop skips them; only the copies made by Instantiate,
	/// which the engine activates, run and touch.
	/// </summary>
	static Transform Prefab (string name, string tag, float radius) {
		GameObject g = Make(name, tag, radius);
		g.active = false;
		return g.transform;
	}

	static Transform Enemy (string name, string tag) {
		Transform t = Prefab(name, tag, 0.5f);
		t.gameObject.AddComponent<EnemyControl>();
		t.gameObject.AddComponent<Rigidbody>().mass = 50;
		return t;
	}

	static Transform Points (string name, float d) {
		Transform t = Make(name).transform;
		// Four children sit at the corners (±d, 0, ±d): d = 8 puts them at x,z of (-8,-8), (-8,8),
		// (8,-8) and (8,8).
		foreach (float x in new[] { -d, d }) foreach (float z in new[] { -d, d }) t.children.Add(Make(name, x: x, z: z).transform);
		return t;
	}

	public static GameController BuildScene () {
		Engine.Reset();
		GameObject player = Make("Player", "Player", 0.5f), gun = Make("gun", "Untagged", 0.1f);
		gun.active = false;
		player.transform.children.Add(gun.transform);
		Transform bullet = Prefab("bullet", "bullet", 0.2f);
		bullet.gameObject.AddComponent<Rigidbody>();
		player.AddComponent<PlayerControl>().bulletPrefab = bullet;

		GameObject controller = Make("GameController");
		AudioSource music = controller.AddComponent<AudioSource>();
		music.clip = new AudioClip { name = "music" };
		music.Play();
		GameController gc = controller.AddComponent<GameController>();
		// Each public GUIStyle and AudioClip field gets an object named after the field, which is
		// how log and GUI lines come to read sound clickSound or gui Button playButtonStyle.
		foreach (var f in typeof(GameController).GetFields()) {
			if (f.FieldType == typeof(GUIStyle)) f.SetValue(gc, new GUIStyle { name = f.Name, fontSize = 40 });
			if (f.FieldType == typeof(AudioClip)) f.SetValue(gc, new AudioClip { name = f.Name });
		}
		GameObject instructions = Make("instructions");
		instructions.AddComponent<GUITexture>();
		gc.instructions = instructions.transform;
		gc.spawnPoints = Points("spawnPoint", 8);
		gc.carSpawnPoints = Points("carSpawnPoint", 10);
		gc.pickupPoints = Points("pickupPoint", 6);
		gc.enemyPrefabs = new Transform[] { Enemy("car", "enemy"), Enemy("thug", "Untagged") };
		gc.pickupPrefabs = new Transform[] { Prefab("gun", "gun", 1), Prefab("life", "life", 1), Prefab("bonus", "bonus", 1) };
		// They are triggers, so touching the player calls OnTriggerEnter rather than
		// OnCollisionEnter.
		foreach (Transform item in gc.pickupPrefabs) ((Collider)item.GetComponent(typeof(Collider))).isTrigger = true;
		gc.initialEnemySpawnTime = 3;
		return gc;
	}

	public static void Run (float seconds) {
		// Runs fixed 1/60 s frames, rounded to the nearest count: 0.1 s gives 6 frames, 3.1 s
		// gives 186.
		for (int i = 0; i < System.Math.Round(seconds * 60); i++) Engine.Frame(1 / 60f);
	}

	static void Report () {
		foreach (string line in Engine.gui) WriteLine(line);
		foreach (GameObject g in Engine.scene) if (g.active && g.GetComponent(typeof(GUITexture)) != null) WriteLine("texture " + g.name);
		foreach (string line in Engine.log) WriteLine(line);
		// Clearing here makes each report list only the events since the previous one.
		Engine.log.Clear();
		foreach (GameObject g in Engine.scene) if (g.active && g.GetComponent(typeof(Collider)) != null) WriteLine("object " + g.name + " " + g.transform.position);
	}

	public static void Main () {
		BuildScene();
		string line;
		while ((line = ReadLine()) != null) {
			string[] w = line.Split(' ');
			float a = 0, b = 0;
			bool one = w.Length == 2 && float.TryParse(w[1], out a), two = w.Length == 3 && float.TryParse(w[1], out a) && float.TryParse(w[2], out b);
			// Click and press last one frame because Engine.Frame clears them, while move axes
			// stay set; only wait advances time, and a malformed line such as wait with no number
			// prints the help.
			if (w[0] == "wait" && one) { Run(a); Report(); }
			else if (w[0] == "click" && two) Engine.click = new Vector3(a, b, 0);
			else if (w[0] == "move" && two) { Input.axes["Horizontal"] = a; Input.axes["Vertical"] = b; }
			else if (w[0] == "press" && w.Length == 2) Input.down.Add(w[1]);
			else WriteLine("? commands: wait S, click X Y, move H V, press Fire1|Fire2");
		}
	}
}

/*
 * Drives the scene from Program.BuildScene through fixed 1/60 s frames and checks the game by what
 * it leaves in Engine.gui, Engine.log, Engine.scene and GameController's fields. The constructor
 * deletes playerprefs.txt before building, so each test starts with no saved mute or high score,
 * and NewRun rebuilds mid-test to see what PlayerPrefs kept. Click reads a control's rectangle
 * back out of its GUI line, Put instantiates a template on the z axis, and Play gets from the
 * title screen into play.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests {
	GameController gc;
	Transform player;

	public JobTests () {
		File.Delete("playerprefs.txt");
		NewRun();
	}

	void NewRun () {
		gc = Program.BuildScene();
		player = GameObject.Find("Player").transform;
	}

	static bool Drawn (string text) => Engine.gui.Any(l => l.Contains(text));
	static int Count (string line) => Engine.log.Count(l => l == line);
	static int Live (string name) => Engine.scene.Count(g => g.active && g.name == name);
	bool HasGun () => ((PlayerControl)player.GetComponent(typeof(PlayerControl))).hasGun;
	Transform Put (Transform prefab, float z) => (Transform)Object.Instantiate(prefab, new Vector3(0, 0, z), player.rotation);

	static void Click (string style) {
		// The rectangle is the fourth space-separated word: from gui Button playButtonStyle
		// 608,536,300,66 the click lands at (758, 569).
		float[] r = Engine.gui.First(l => l.Contains(" " + style + " ")).Split(' ')[3].Split(',').Select(float.Parse).ToArray();
		Engine.click = new Vector3(r[0] + r[2] / 2, r[1] + r[3] / 2, 0);
		Program.Run(1 / 60f);
	}

	/// <summary>
	/// A run of 0.1 s draws the title screen so Click can find the Play button, and 3.1 s outlasts
	/// the instructions shown after it; a large spawnTime keeps enemies away during a test.
	/// </summary>
	void Play (float spawnTime = 3) {
		gc.initialEnemySpawnTime = spawnTime;
		Program.Run(0.1f);
		Click("playButtonStyle");
		Program.Run(3.1f);
	}

	/// <summary>
	/// At y = -11 the death sound must come within 0.1 s, and the state must still be play at 2.9 s
	/// and gameover by 3.1 s.
	/// </summary>
	void Fall () {
		player.position = new Vector3(0, -11, 0);
		Program.Run(0.1f);
		Assert.Equal(1, Count("sound deathSound"));
		Program.Run(2.8f);
		Assert.Equal("play", gc.gameState);
		Program.Run(0.2f);
		Assert.Equal("gameover", gc.gameState);
	}

	static Transform Explosion () {
		GameObject g = new("explosion") { active = false };
		g.AddComponent<ParticleControl>();
		return g.transform;
	}

	[Fact]
	public void TitleScreenOnStart () {
		Screen.width = 2048;
		Program.Run(0.1f);
		Engine.click = new Vector3(1210, 560, 0); // beside Play
		Program.Run(2.8f);
		Assert.True(Drawn("Box titleStyle") && Drawn("playButtonStyle") && Drawn("moreGamesButtonStyle") && Drawn("musicToggleButtonStyle"));
		Assert.True(AppLovin.initialized && Count("ad interstitial") == 0 && gc.gameState == "title" && Count("sound clickSound") == 0);
		// BuildScene sets every style to size 40, so 80 is twice that, with the screen twice the
		// 1024 width that Engine.Reset sets.
		Assert.Equal(80, gc.customScoreLabel.fontSize);
		Assert.Equal(new Rect(0, 0, 2048, 768), gc.instructions.guiTexture.pixelInset);
		Program.Run(0.2f);
		Assert.Equal(1, Count("ad interstitial"));
	}

	[Fact]
	public void PlayShowsInstructionsThenPlays () {
		Program.Run(0.1f);
		player.position = new Vector3(3, 0, 3);
		Click("playButtonStyle");
		Assert.Equal(1, Count("sound clickSound") * Count("sound gameStartSound"));
		Assert.True(gc.gameState == "demo" && gc.instructions.active && gc.lives == 3);
		Assert.Equal(Vector3.zero, player.position);
		Program.Run(3.1f);
		Assert.True(gc.gameState == "play" && !gc.instructions.active && Drawn("SCORE: 0"));
	}

	[Fact]
	public void MusicToggleIsKeptBetweenRuns () {
		Program.Run(0.1f);
		Click("musicToggleButtonStyle");
		NewRun();
		Program.Run(0.1f);
		Assert.Equal(new[] { "music music playing", "music music paused" }, Engine.log);
		Click("musicToggleButtonStyle");
		Assert.Equal("music music playing", Engine.log.Last());
		Assert.Equal(0, PlayerPrefs.GetInt("mute"));
	}

	[Fact]
	public void AdsAreAskedFor () {
		Program.Run(3.1f);
		Click("moreGamesButtonStyle");
		Play();
		Fall();
		Assert.Equal(3, Count("ad interstitial"));
		Click("customFreeGamesButton");
		Click("customHomeButton");
		Assert.Equal(5, Count("ad interstitial"));
		Assert.Equal("title", gc.gameState);
	}

	[Fact]
	public void InGameScreenShowsScoreLivesAndHits () {
		Play(1000);
		Assert.Equal(3, Engine.gui.Count(l => l.Contains("playerLifeStyle")));
		// The player is at the origin after Play, so a thug at z = -0.9 lies within the 1.0 sum of
		// their 0.5 radii and touches on the next frame.
		Put(gc.enemyPrefabs[1], -0.9f);
		Program.Run(0.1f);
		Assert.Equal(2, Engine.gui.Count(l => l.Contains("playerLifeStyle")));
		Assert.True(Drawn("hitIndicator") && Count("sound loseLifeSound") == 1);
		Program.Run(0.45f);
		Assert.False(Drawn("hitIndicator"));
	}

	[Fact]
	public void PauseStopsEverythingUntilPressedAgain () {
		Play();
		Transform enemy = Put(gc.enemyPrefabs[0], 8);
		Click("pauseButtonStyle");
		Vector3 at = enemy.position;
		// With timeScale 0, Engine.Frame turns every step into 0 s, so nothing moves during these
		// 5 s.
		Program.Run(5);
		Assert.Equal(at, enemy.position);
		Assert.True(gc.gameState == "paused" && Time.timeScale == 0 && AudioListener.pause && Drawn("instructionsStyle"));
		Click("pauseButtonStyle");
		Program.Run(0.5f);
		Assert.True(Time.timeScale == 1 && !AudioListener.pause && !gc.instructions.active);
		Assert.NotEqual(at, enemy.position);
	}

	[Fact]
	public void EnemiesComeInWavesAndChase () {
		Play();
		// With a spawn time of 3, no enemy exists 2.8 s after the instructions end, and one does
		// 0.2 s later.
		Program.Run(2.8f);
		Assert.Equal(0, gc.enemies.length);
		Program.Run(0.2f);
		Transform enemy = (Transform)gc.enemies[0];
		float distance = Vector3.Distance(enemy.position, player.position);
		Program.Run(1);
		Assert.True(Vector3.Distance(enemy.position, player.position) < distance - 1);
	}

	[Fact]
	public void PickupsAppearAndAreTaken () {
		Play(1000);
		Program.Run(19.8f);
		Assert.Equal(0, gc.spawnedItems.length);
		Program.Run(0.2f);
		Assert.Equal(1, Count("sound itemSpawnSound"));
		Program.Run(10);
		Assert.Equal(2, gc.spawnedItems.length);
		Transform gun = Put(gc.pickupPrefabs[0], 0);
		Program.Run(0.1f);
		Assert.True(HasGun() && gc.playerGun.active && Drawn("SCORE: 10") && !Engine.scene.Contains(gun.gameObject));
		Put(gc.pickupPrefabs[1], 0);
		Program.Run(0.1f);
		Put(gc.pickupPrefabs[2], 0);
		// The gun must still be held about 14.8 s after it was taken and be gone by about 15.1 s;
		// lives reach 4 through the life pickup.
		Program.Run(14.6f);
		Assert.True(gc.lives == 4 && Drawn("SCORE: 30") && HasGun());
		Program.Run(0.3f);
		Assert.False(HasGun() || gc.playerGun.active);
	}

	[Fact]
	public void PunchKickAndBulletStunEnemies () {
		Play(1000);
		foreach (string button in new[] { "Fire1", "Fire2" }) {
			Input.down.Add(button);
			// Each button is pressed for one frame before the thug is placed 0.9 units from the
			// player; within 0.5 s it must be knocked past z = -2.5.
			Program.Run(1 / 60f);
			Transform enemy = Put(gc.enemyPrefabs[1], -0.9f);
			Program.Run(0.5f);
			Assert.True(enemy.position.z < -2.5f);
			Object.Destroy(enemy.gameObject);
		}
		Put(gc.pickupPrefabs[0], 0);
		Transform target = Put(gc.enemyPrefabs[1], 5);
		Input.down.Add("Fire1");
		Program.Run(0.5f);
		Assert.True(target.rigidbody.velocity.z > 0 && Live("bullet") == 0 && gc.lives == 3 && Drawn("SCORE: 40"));
	}

	[Fact]
	public void LosingTheLastLifeEndsTheGameOnce () {
		Program.Run(0.1f);
		gc.EnemyHitPlayer();
		Program.Run(0.1f);
		Assert.Equal("title", gc.gameState);
		Play(1000);
		gc.lives = 1;
		Put(gc.enemyPrefabs[1], -0.9f);
		Program.Run(0.1f);
		Assert.Equal(1, Count("sound deathSound"));
		Put(gc.enemyPrefabs[0], 0.9f);
		Program.Run(2.8f);
		// There is one death sound only, even with a car touching the dead player, and the state
		// turns gameover between 2.9 s and 3.1 s after the death.
		Assert.True(Count("sound deathSound") == 1 && Count("sound loseLifeSound") == 3 && gc.gameState == "play");
		Program.Run(0.2f);
		Assert.Equal("gameover", gc.gameState);
	}

	[Fact]
	public void FallingEndsTheGame () {
		Play();
		Fall();
	}

	[Fact]
	public void GameOverClearsTheWorldAndKeepsTheHighScore () {
		Play();
		gc.gunSpawnTimer = 0.05f;
		gc.SpawnEnemy();
		Put(gc.pickupPrefabs[0], 0);
		Program.Run(0.1f);
		gc.lives = 1;
		((Transform)gc.enemies[0]).position = new Vector3(0, 0, -0.9f);
		Program.Run(3.2f);
		Assert.Equal(0, gc.enemies.length + gc.spawnedItems.length + Live("car") + Live("thug") + Live("life") + Live("bonus") + Live("gun"));
		Assert.False(HasGun());
		Assert.True(Drawn("gameOverStyle") && Drawn("368,200,60  10"));
		// Across one second of frames, the line at x 498 is seen both drawn and not drawn, so it
		// shows and hides.
		Assert.Equal(2, Enumerable.Range(0, 60).Select(i => { Program.Run(1 / 60f); return Drawn("498,200,60  10"); }).Distinct().Count());
		Click("customPlayAgainButton");
		Program.Run(3.1f);
		Assert.True(Drawn("SCORE: 0"));
		NewRun();
		Play();
		Fall();
		// The high score of 10 reached before the rebuild comes back through PlayerPrefs.
		Assert.Equal(10, PlayerPrefs.GetInt("HighScore"));
		Assert.True(Drawn("368,200,60  10"));
	}

	[Fact]
	public void EnemyOffTheLevelIsRemoved () {
		Program.Run(0.1f);
		gc.SpawnEnemy();
		Transform enemy = (Transform)gc.enemies[0];
		enemy.position = new Vector3(0, -11, 20);
		Program.Run(0.1f);
		Assert.True(gc.enemies.length == 0 && !Engine.scene.Contains(enemy.gameObject));
	}

	[Fact]
	public void MissileExplodesAtItsTarget () {
		Program.Run(0.1f);
		MissileControl control = new GameObject("missile") { active = false }.AddComponent<MissileControl>();
		control.explosionPrefab = Explosion();
		control.explosionSound = new AudioClip { name = "explosion" };
		foreach (float z in new[] { 1f, 20f }) {
			control.target = new Vector3(0, 0, z);
			// Each copy takes the template's target, since the engine copies components field by
			// field, and starts 9 units beyond that target.
			Put(control.transform, z + 9);
		}
		Program.Run(2);
		Assert.True(gc.lives == -1 && Count("sound explosion") == 2 && Live("explosion") == 2 && Live("missile") == 0);
	}

	[Fact]
	public void EffectIsGoneAfterThreeSeconds () {
		Transform effect = Put(Explosion(), 0);
		Program.Run(2.9f);
		Assert.Contains(effect.gameObject, Engine.scene);
		Program.Run(0.2f);
		Assert.DoesNotContain(effect.gameObject, Engine.scene);
	}

	[Fact]
	public void StartRunsTypedCommands () {
		StringWriter output = new();
		System.Console.SetOut(output);
		// The script clicks inside the Play rectangle 608..908 by 536..602, sends an unknown
		// command, and waits out the instructions. It then moves with axis 1 for 1 s at speed 5,
		// so the player is reported at x = 5.
		System.Console.SetIn(new StringReader("wait 1\nclick 700 560\nwat 1\nwait 3.2\nmove 1 0\nwait 1\n"));
		Program.Main();
		foreach (string line in new[] { "gui Button playButtonStyle 608,536,300,66", "sound clickSound", "? commands", "SCORE: 0", "object Player 5.0,0.0,0.0" })
			Assert.Contains(line, output.ToString());
	}

	[Fact]
	public void SpawnAndPickupPointsAreFiveUnitsAwayAndCarsAtCarPoints () {
		Program.Run(0.1f);
		player.position = new Vector3(9, 0, 9);
		for (int i = 0; i < 40; i++) {
			gc.SpawnEnemy();
			Transform enemy = (Transform)gc.enemies[i];
			// From the corner (9, 0, 9), the nearest spawn and car points, (8, 8) and (10, 10),
			// are only about 1.41 away and the pickup point (6, 6) about 4.24, so these checks
			// need those points passed over.
			Assert.True(Vector3.Distance(enemy.position, player.position) >= 5 && Vector3.Distance(gc.FindItemSpawnPoint().position, player.position) >= 5);
			Assert.Contains(enemy.position, (enemy.tag == "enemy" ? gc.carSpawnPoints : gc.spawnPoints).children.Select(t => t.position));
		}
	}
}

/*
 * Runs one round of an arena game. It holds the state string that Update and OnGUI branch on, plus
 * the score, the lives, the countdown timers and the lists of spawned enemies and pickups. Start
 * gathers the spawn points and player references, and the title's play button calls ResetGame,
 * which opens a three-second "demo" phase before Update switches to "play". During play, Update
 * spawns enemies and pickups on timers, while hits and pickups arrive through EnemyHitSomething,
 * PickedUpItem and EnemyHitPlayer. EndGame starts a three-second delay, after which ActualEndGame
 * clears the world, stores the high score and moves to "gameover".
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

public class GameController : MonoBehaviour {
	
	 Transform player;
	 PlayerControl playerControl;
	
	public Transform[] enemyPrefabs;
	public int lives;
	public Transform spawnPoints;
	public Transform pickupPoints;
	public Transform carSpawnPoints;
	public Transform[] pickupPrefabs;	
	public Transform bulletExplosionEffect;

	/// <summary>
	/// These three lists are filled once in Start from the children of the matching parent
	/// transforms, and the spawn-point finders draw from them at random.
	/// </summary>
	public Array spawnLocations = new Array();
	public Array carSpawnLocations = new Array();
	public Array pickupLocations = new Array();
	/// <summary>
	/// Holds live enemies and pickups. ResetWorld destroys every entry, so anything spawned must be
	/// added here to be cleared between rounds.
	/// </summary>
	public Array enemies = new Array();
	public Array spawnedItems = new Array();
	
	/// <summary>
	/// Sets the seconds between enemy spawns; enemySpawnTime counts down from it and is refilled
	/// after each spawn.
	/// </summary>
	public float initialEnemySpawnTime;
	 float enemySpawnTime;
	 float gunTimer;
	 /// <summary>
	 /// Counts down from 0.5 after each hit and drives the fade of the hit overlay in OnGUI.
	 /// </summary>
	 float hitTimer;
	/// <summary>
	/// Gives the seconds until the next pickup; it starts at 20 in ResetGame and then refills to 10
	/// after each spawn.
	/// </summary>
	public float gunSpawnTimer;
	/// <summary>
	/// Stays above zero while the death delay runs, and Update skips all play logic until it
	/// reaches zero.
	/// </summary>
	public float endGameTimer;
	
	public AudioClip gunPickupSound;
	public AudioClip itemSpawnSound;
	public AudioClip loseLifeSound;
	public AudioClip clickSound;
	public AudioClip deathSound;
	public AudioClip lifeSound;
	public AudioClip gameStartSound;
	
	public string gameState; //title, demo, paused, play, gameover
	
	//stuff for gui
	public GUIStyle hitIndicator;
	public GUIStyle instructionsStyle;
	public GUIStyle pauseButtonStyle;
	 /// <summary>
	 /// While this is above zero the round stays in "demo" and OnGUI keeps the instructions box
	 /// drawn.
	 /// </summary>
	 float instructionsFadeTime = 3;
	public GUIStyle titleStyle;
	public GUIStyle playButtonStyle;
	public GUIStyle moreGamesButtonStyle;
	public GUIStyle musicToggleButtonStyle;
	public GUIStyle gameOverStyle;
	public GUIStyle playAgainButtonStyle;
	public GUIStyle freeGamesButtonStyle;
	public GUIStyle customPlayAgainButton;
	public GUIStyle customFreeGamesButton;
	public GUIStyle customHomeButton;
	public GUIStyle playerLifeStyle;
	public GUIStyle customGCButton;
	
	 /// <summary>
	 /// The loop at the end of Start flips this every half second to blink the final score on the
	 /// game-over screen.
	 /// </summary>
	 bool displayLabel = false;
	
	 int highScore;
	 int score;
	public GUIStyle customScoreLabel;
	
	//other stuff
	public Vector3 playerOriginalPosition;
	public Quaternion playerOriginalRotation;
	
	public Transform instructions;
	

	public Transform playerGun;
	
	public void Awake () {
		Application.targetFrameRate = 60;
	}
	
	public IEnumerator Start () {
		
		player = GameObject.Find("Player").transform;
		playerControl = (PlayerControl)player.GetComponent(typeof(PlayerControl));
		playerGun = FindTransform(player, "gun"); //finds the gun transform in the player
		
		foreach (Transform spawnLocation in spawnPoints) spawnLocations.Add(spawnLocation);
		foreach (Transform pickupLocation in pickupPoints) pickupLocations.Add(pickupLocation);
		foreach (Transform carSpawnLocation in carSpawnPoints) carSpawnLocations.Add(carSpawnLocation);	
		
		// Scales the font against a 1024-pixel-wide layout, e.g. size 40 becomes 80 on a 2048-wide
		// screen; it runs once here so the scaling isn't compounded.
		customScoreLabel.fontSize = (int)(customScoreLabel.fontSize * (Screen.width / 1024f));
	
		// ResetGame moves the player back to this pose each round.
		playerOriginalPosition = player.position;
		playerOriginalRotation = player.rotation;
		
		// Stretches the instructions texture to the full screen; pixelInset is a struct returned
		// by value, so each dimension needs copy, modify and assign.
		Rect inset = instructions.guiTexture.pixelInset;
		inset.width = Screen.width;
		instructions.guiTexture.pixelInset = inset;
		inset = instructions.guiTexture.pixelInset;
		inset.height = Screen.height;
		instructions.guiTexture.pixelInset = inset;
		
		// Keeps the music source on this object paused if the player muted it in an earlier
		// session.
		if(PlayerPrefs.HasKey("mute") && PlayerPrefs.GetInt("mute") == 1) ((AudioSource)GetComponent(typeof(AudioSource))).Pause();
		
		highScore = PlayerPrefs.GetInt("HighScore");
		gameState = "title";
		
		AppLovin.InitializeSdk();
	
		// After the wait and an interstitial the loop never ends, so this coroutine only toggles
		// displayLabel for the life of the object.
		yield return new WaitForSeconds(3);
		AppLovin.ShowInterstitial();
		
		while(true) {
			displayLabel = true;
			yield return new WaitForSeconds(0.5f);
			displayLabel = false;
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	
	
	public void ResetWorld () {
		
		// Iterates over slice(0) copies, because removing from the list being enumerated would
		// break the loop.
		foreach (Transform killEnemy in enemies.slice(0)) {
			enemies.Remove(killEnemy);
			Destroy(killEnemy.gameObject);
		}
		
		foreach (Transform destroyItem in spawnedItems.slice(0)) {
			spawnedItems.Remove(destroyItem);
			Destroy(destroyItem.gameObject);
		}
		
		playerControl.ResetGame();
		
	}
	
	/// <summary>
	/// Puts every round counter back to its start value and enters "demo"; the play and play-again
	/// buttons call it.
	/// </summary>
	public void ResetGame () {
		ResetWorld();
		
		instructions.active = true;
		gameState = "demo";
		
		score = 0;
		lives = 3;
		
		gunTimer = 0;
		gunSpawnTimer = 20;
		
		instructionsFadeTime = 3;
		
		enemySpawnTime = initialEnemySpawnTime;
		
		AudioSource.PlayClipAtPoint(gameStartSound, this.transform.position);
		
		player.position = playerOriginalPosition;
		player.rotation = playerOriginalRotation;
		
		hitTimer = 0;
	}
	
	public void Update () {
		
		// In the demo phase the instruction screen counts down three seconds, and then play
		// begins.
		if(instructionsFadeTime > 0 && gameState == "demo") {

			instructionsFadeTime -= Time.deltaTime;
			if(instructionsFadeTime <= 0) {  
				instructions.active = false;
				gameState = "play";
			}
		}
		
		// While the death delay runs, each frame returns early, so no spawns, timers or fall
		// checks happen. ActualEndGame then runs once, because the timer is no longer above zero.
		if (endGameTimer > 0) {
			endGameTimer-= Time.deltaTime;
			if (endGameTimer <= 0) ActualEndGame();
			else return;
		}else {
		
			// Also stops all countdowns while paused.
			if(gameState != "play") return;
		
			if(gunSpawnTimer > 0) {
				gunSpawnTimer-=Time.deltaTime;
				if(gunSpawnTimer <= 0) {
					// Places the pickup one unit above a point at least 5 units from the player.
					Transform item = (Transform)Instantiate(pickupPrefabs[Random.Range(0, pickupPrefabs.Length)], FindItemSpawnPoint().position + Vector3.up, transform.rotation);
					spawnedItems.Add(item);
					AudioSource.PlayClipAtPoint(itemSpawnSound, this.transform.position);
					

					gunSpawnTimer = 10;
				}
			}
			
			
			// The gun expires after the 15 seconds set in PickedUpItem, and the gun model on the
			// player is hidden with it.
			if(gunTimer > 0) {
				gunTimer-= Time.deltaTime;
				if (gunTimer <= 0) {
					playerControl.hasGun = false;
					playerGun.active = false;
				}
			}
		
			if( enemySpawnTime>0 ) {
				enemySpawnTime -= Time.deltaTime;
				if( enemySpawnTime <=0 ) {
					SpawnEnemy();
					enemySpawnTime = initialEnemySpawnTime;
				}
			}
			
			if(hitTimer > 0) hitTimer-= Time.deltaTime;
			
			// Falling below y = -10 ends the game whatever the lives count.
			if(player.position.y < -10) EndGame();
		}
		
		

		
	}
	
	
	/// <summary>
	/// Counts only when the player is mid kick or punch or the other object is a bullet, so plain
	/// contact does nothing. Both cases stun the enemy and add 10 points; a bullet pushes it back
	/// with 5000 and is destroyed.
	/// </summary>
	public void EnemyHitSomething(Transform enemy, Transform thingHit) {
		if((thingHit.tag == "Player" && (playerControl.kickTime > 0 || playerControl.punchTime > 0) ) || thingHit.tag == "bullet" ) {
			((EnemyControl)enemy.GetComponent(typeof(EnemyControl))).Stunned();
			
			if(thingHit.tag == "Player") enemy.rigidbody.AddRelativeForce(Vector3.forward * -10000); //knock back the enemy if the player hit them
			if(thingHit.tag == "bullet") {
				enemy.rigidbody.AddRelativeForce(Vector3.forward * -5000);
				Destroy(thingHit.gameObject);
			}
			
			score+=10;
		}
	}

	
	public Transform FindItemSpawnPoint() {
		Transform spawnLocation = (Transform)pickupLocations[Random.Range(0,pickupLocations.length)];
		// Redraws recursively until the point is at least 5 units from the player; the two finders
		// below apply the same rule to their own lists.
		if(Vector3.Distance(spawnLocation.position, player.position) < 5) spawnLocation = FindItemSpawnPoint();
		return spawnLocation;
	}
	
	public Transform FindSpawnPoint() {
		Transform spawnLocation = (Transform)spawnLocations[Random.Range(0,spawnLocations.length)];
		if(Vector3.Distance(spawnLocation.position, player.position) < 5) spawnLocation = FindSpawnPoint();
		return spawnLocation;
	}
	
	public Transform FindCarSpawnPoint() {
		Transform spawnLocation = (Transform)carSpawnLocations[Random.Range(0,carSpawnLocations.length)];
		if(Vector3.Distance(spawnLocation.position, player.position) < 5) spawnLocation = FindCarSpawnPoint();
		return spawnLocation;
	}
	
	public void SpawnEnemy() {
		Transform spawnPoint = FindSpawnPoint();
		Transform enemyType = enemyPrefabs[Random.Range(0,enemyPrefabs.Length)]; //randomly select which enemy to spawn
		// Prefabs tagged "enemy" use the car spawn list instead of the point drawn above.
		if (enemyType.tag == "enemy") spawnPoint = FindCarSpawnPoint(); //spawn at different points depending on enemy type
		Transform enemyObject = (Transform)Instantiate(enemyType, spawnPoint.position, transform.rotation);
		enemies.Add(enemyObject);
	}
	
	public void RemoveEnemy (Transform enemy) {
		enemies.Remove(enemy);
		Destroy(enemy.gameObject);
	}
	
	/// <summary>
	/// Each recognised tag gives 10 points and destroys the item; "gun" also arms the player for 15
	/// seconds and "life" adds a life. Items with other tags are left in place.
	/// </summary>
	public void PickedUpItem (Transform item) {
		if(item.tag == "gun") {
			gunTimer = 15;
			playerControl.hasGun = true;
			playerGun.active = true;
			AudioSource.PlayClipAtPoint(gunPickupSound, this.transform.position);
			spawnedItems.Remove(item);
			Destroy(item.gameObject);
			score+=10;
		}else if(item.tag == "life") {
			score+=10;
			lives++;
			AudioSource.PlayClipAtPoint(lifeSound, this.transform.position);
			spawnedItems.Remove(item);
			Destroy(item.gameObject);		
		}else if(item.tag == "bonus") {
			score+=10;
			AudioSource.PlayClipAtPoint(lifeSound, this.transform.position);
			spawnedItems.Remove(item);
			Destroy(item.gameObject);		
		}
	}
	
	/// <summary>
	/// MissileControl calls this when an explosion lands near the player. The endGameTimer check
	/// stops repeated hits during the death delay from restarting it.
	/// </summary>
	public void EnemyHitPlayer() {
		lives--;
		hitTimer = 0.5f;
		AudioSource.PlayClipAtPoint(loseLifeSound, this.transform.position);
		if(lives <= 0 && endGameTimer<=0 && gameState == "play") EndGame();
	}
	
	/// <summary>
	/// Leaves gameState unchanged; Update counts endGameTimer down and then calls ActualEndGame.
	/// </summary>
	public void EndGame () {
		//have a short delay before changing states, to allow the player to finish up one last death animation
		endGameTimer = 3;
		playerControl.Death();
		AudioSource.PlayClipAtPoint(deathSound, this.transform.position);
	}
	
	public void ActualEndGame () {
		gameState = "gameover";
		ResetWorld();

		//check if it is the highscore
		if (PlayerPrefs.HasKey("HighScore") && PlayerPrefs.GetInt("HighScore") < score || !PlayerPrefs.HasKey("HighScore")) {
			PlayerPrefs.SetInt("HighScore", score);
			highScore = score;
		}
		
		PlayerPrefs.Save();
		
		AppLovin.ShowInterstitial();
		
	}
	
	//function that finds a transform of an object by name
	public static Transform FindTransform(Transform parent, string name) {
		// Checks the parent first, then its descendants, and returns null when nothing matches.
		if (parent.name == name) return parent;
		Component[] children = parent.GetComponentsInChildren(typeof(Transform));
		foreach (Transform child in children) if (child.name == name) return child; //see if there is a transform whose name is name
		return null;
	}
	

	public void OnGUI () {
	
		if(gameState == "paused" || gameState == "play") { //in game GUI
		
			// Several terms use integer arithmetic against a 2048x1536 layout, e.g. on a 1024-wide
			// screen the width is 191*1024/2048 = 95 pixels.
			if(GUI.Button(new Rect(Screen.width-210.1f*Screen.width/2048, 9.4f*Screen.height/1536, 191*Screen.width/2048, 188*Screen.height/1536), "", pauseButtonStyle)) {
					// Pausing sets timeScale to 0, which freezes every countdown based on
					// Time.deltaTime, and pauses all audio; unpausing restores both and hides the
					// instructions.
					if(gameState == "paused") {
						gameState = "play";
						Time.timeScale = 1;
						instructions.active = false;
						AudioListener.pause = false;
					}else if (gameState == "play") {
						gameState = "paused";
						instructions.active = true;
						Time.timeScale = 0;
						AudioListener.pause = true;
					}
					
				AudioSource.PlayClipAtPoint(clickSound, this.transform.position);
			}
		
			GUI.Box (new Rect(Screen.width*0.02f, Screen.height*0.02f, 200*Screen.width/1024f, 60*Screen.width/1024f), "SCORE: " + score, customScoreLabel);
			
			
			for (int i = 0; i < lives; i++) {
				// Icons start at the screen centre, 165 reference pixels apart; on a 2048-wide
				// screen three lives sit at x = 1024, 1189 and 1354.
				Rect playerLives = new Rect((Screen.width/2f)+ i*110*1.5f*Screen.width/2048, 0, 160*Screen.width/2048, 160*Screen.height/1536);
				GUI.Box(playerLives, "", playerLifeStyle);
			}
			
			
			Color alpha;
			// Opacity is the fraction of the 0.5-second hit timer left, e.g. 0.25 s left gives
			// alpha 0.5. The overlay is hidden during the death delay.
			if(hitTimer > 0 && endGameTimer<=0) {
				float fadeHitIndicator = hitTimer/0.5f;
				alpha = GUI.color;
				alpha.a = fadeHitIndicator;
				GUI.color = alpha;
				GUI.Box(new Rect(0,0,Screen.width, Screen.height), "", hitIndicator);
			}
			
			// Restores full opacity so the boxes drawn later aren't faded.
			alpha = GUI.color;
			alpha.a = 1;
			GUI.color = alpha;
			// Reuses the instructions image as the pause screen.
			if(gameState == "paused" || instructionsFadeTime > 0) GUI.Box(new Rect(0,0,Screen.width, Screen.height), "", instructionsStyle);
			
		}
		
		if(gameState == "title") {
			GUI.Box (new Rect(0, 0, Screen.width*2/3, Screen.height*2/3), "", titleStyle);
	    	if(GUI.Button(new Rect(1217*Screen.width/2048, 1072*Screen.height/1536, 300*Screen.width/1024, 66*Screen.height/768), "", playButtonStyle)) {
	    		ResetGame();
	    		AudioSource.PlayClipAtPoint(clickSound, this.transform.position);
	    	}
	    	if(GUI.Button(new Rect(1217*Screen.width/2048, 1280*Screen.height/1536, 300*Screen.width/1024, 66*Screen.height/768), "", moreGamesButtonStyle)) {
	    		AudioSource.PlayClipAtPoint(clickSound, this.transform.position);
				AppLovin.ShowInterstitial();
	    	}
	    	
	    	// A missing "mute" key counts as unmuted, so the first press mutes; the choice is
	    	// saved so that Start restores it on the next launch.
	    	if(GUI.Button(new Rect(Screen.width-132f*Screen.width/2048, 7.8f*Screen.height/1536, 120*Screen.width/2048, 156*Screen.height/1536), "", musicToggleButtonStyle)) {
		    	if(PlayerPrefs.HasKey("mute") && PlayerPrefs.GetInt("mute") == 1) {
		    		PlayerPrefs.SetInt("mute", 0);
		    		PlayerPrefs.Save();
					((AudioSource)GetComponent(typeof(AudioSource))).Play();
				}else if (PlayerPrefs.HasKey("mute") && PlayerPrefs.GetInt("mute") == 0 || !PlayerPrefs.HasKey("mute")){
					PlayerPrefs.SetInt("mute", 1);
					PlayerPrefs.Save();
					((AudioSource)GetComponent(typeof(AudioSource))).Pause();
				}
			}
		}
		
		if(gameState == "gameover") {
			
			GUI.Box (new Rect(0, 0, Screen.width, Screen.height), "", gameOverStyle);
			


			// Blinks with displayLabel, while the high score below stays steady.
			if(displayLabel) GUI.Label(new Rect(656*Screen.width/1024, 498*Screen.height/768, 200*Screen.width/1024f, 60*Screen.width/1024f), " "+score, customScoreLabel);
			
			GUI.Label(new Rect(656*Screen.width/1024, 368*Screen.height/768, 200*Screen.width/1024f, 60*Screen.width/1024f), " "+highScore, customScoreLabel);
			
			
			if(GUI.Button(new Rect(Screen.width*0.6f, Screen.height*0.78f, 400*Screen.width/1024, 100*Screen.width/1024), "", customPlayAgainButton)) {
				ResetGame();
				AudioSource.PlayClipAtPoint(clickSound, this.transform.position);
			}
			
			if(GUI.Button(new Rect(Screen.width*0.2f, Screen.height*0.78f, 400*Screen.width/1024, 100*Screen.width/1024), "", customFreeGamesButton)) {
				AppLovin.ShowInterstitial();
				AudioSource.PlayClipAtPoint(clickSound, this.transform.position);
			}
			
			// Returns to the title without calling ResetGame, since ActualEndGame already cleared
			// the world.
			if(GUI.Button(new Rect(Screen.width*0.05f, Screen.height*0.75f, 128*Screen.width/1024, 128*Screen.width/1024), "", customHomeButton)) {
				gameState = "title";
				AppLovin.ShowInterstitial();
				AudioSource.PlayClipAtPoint(clickSound, this.transform.position);
			}
		}
	}
}

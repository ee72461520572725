/*
 * Chases the player at speed units per second and reports each collision to the GameController,
 * both found by name in Start. Stunned halts the chase for stunTime seconds, zeroing velocity at
 * the end, and a stunned enemy's touch does not count as hitting the player.
 */
using UnityEngine;

public class EnemyControl : MonoBehaviour {
	
	public float speed = 2;
	public float stunTime = 1;
	
	 float stunTimer;
	 Transform player;
	 GameController gameController;
	
	public void Start () {
		player = GameObject.Find("Player").transform;
		gameController = (GameController)GameObject.Find("GameController").GetComponent(typeof(GameController));
	}
	
	public void Update () {
		if(transform.position.y < -10) gameController.RemoveEnemy(transform); //fell off the level
		
		if(stunTimer > 0) {
			stunTimer -= Time.deltaTime;
			if(stunTimer <= 0) rigidbody.velocity = Vector3.zero; //stop sliding from the knock back
			return;
		}
		
		transform.LookAt(player.position); //chase the player
		transform.Translate(Vector3.forward * speed * Time.deltaTime);
	}
	
	public void Stunned () {
		stunTimer = stunTime;
	}
	
	public void OnCollisionEnter (Collision collision) {
		gameController.EnemyHitSomething(transform, collision.transform);
		if(collision.transform.tag == "Player" && stunTimer <= 0) gameController.EnemyHitPlayer();
	}
}

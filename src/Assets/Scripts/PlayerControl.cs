/*
 * Moves and turns the player along the Horizontal and Vertical axes, acts on Fire1 and Fire2
 * pressed this frame, and hands every trigger touch to the GameController found in Start. With
 * hasGun set, Fire1 fires a bullet copy one unit ahead at bulletSpeed along the facing; otherwise
 * it starts a half-second punch, and Fire2 starts a half-second kick. The punch and kick timers
 * keep counting down after Death, which blocks input until ResetGame.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {
	
	public bool hasGun;
	public float kickTime;
	public float punchTime;
	public float speed = 5;
	public float bulletSpeed = 20;
	public Transform bulletPrefab;
	
	 bool dead;
	 GameController gameController;
	
	public void Start () {
		gameController = (GameController)GameObject.Find("GameController").GetComponent(typeof(GameController));
	}
	
	public void Update () {
		if(punchTime > 0) punchTime -= Time.deltaTime;
		if(kickTime > 0) kickTime -= Time.deltaTime;
		if(dead) return;
		
		Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		if(move.x != 0 || move.z != 0) {
			transform.LookAt(transform.position + move); //face the way it moves
			transform.position += move * speed * Time.deltaTime;
		}
		
		Vector3 forward = transform.rotation * Vector3.forward;
		if(Input.GetButtonDown("Fire1")) {
			if(hasGun) {
				Transform bullet = (Transform)Instantiate(bulletPrefab, transform.position + forward, transform.rotation);
				bullet.rigidbody.velocity = forward * bulletSpeed;
			}else punchTime = 0.5f;
		}
		if(Input.GetButtonDown("Fire2")) kickTime = 0.5f;
	}
	
	public void OnTriggerEnter (Collider other) {
		gameController.PickedUpItem(other.transform);
	}
	
	public void Death () {
		dead = true;
		punchTime = 0;
		kickTime = 0;
	}
	
	public void ResetGame () {
		dead = false;
		punchTime = 0;
		kickTime = 0;
		hasGun = false;
		gameController.playerGun.active = false;
	}
}

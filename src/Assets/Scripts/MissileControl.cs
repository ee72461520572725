/*
 * Flies a missile straight at a fixed target point and explodes there. The GameController takes a
 * life when the player is within 3 units of the blast.
 */
using UnityEngine;

public class MissileControl : MonoBehaviour {
	
	public Vector3 target;
	public float speed = 6;
	public Transform explosionPrefab;
	
	public AudioClip explosionSound;
	
	 Transform player;
	
	public void Start () {
		player = GameObject.Find("Player").transform;
	}
		
	public void Update () {
		transform.LookAt(target);
		transform.Translate(Vector3.forward * speed * Time.deltaTime);
		
		// The missile explodes once it is within 0.5 units of the target.
		if(Vector3.Distance(target, this.transform.position) < 0.5f) {
			Instantiate(explosionPrefab, target, this.transform.rotation);
			if(Vector3.Distance(player.position, this.transform.position) < 3) ((GameController)GameObject.Find("GameController").GetComponent(typeof(GameController))).EnemyHitPlayer();
			AudioSource.PlayClipAtPoint(explosionSound, this.transform.position);
			Destroy(this.gameObject);
		}
	}
}

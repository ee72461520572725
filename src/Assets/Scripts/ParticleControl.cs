/*
 * Destroys its own object three seconds after Start, so spawned effects remove themselves.
 */
using UnityEngine;

public class ParticleControl : MonoBehaviour {

	 float deathTimer;

	public void Start () {
		deathTimer = 3;
	}
	
	public void Update () {
		deathTimer -= Time.deltaTime;
		if (deathTimer <= 0) Destroy(this.gameObject);
	}
	
}

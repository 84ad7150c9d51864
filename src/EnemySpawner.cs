/*
 * Spawns a copy of the enemy prefab each time the fixed-step counter passes spawnTime. The new
 * FlyingEnemy gets this spawner's parent, its position and the position of the child named target.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour {

	public float spawnTime = 1.0f;
	public GameObject spawnedEnemy;
	public float spawnTimeOffset;
	
	private float counter;
	
	private Vector3 posTarget;
	
	void Start () {
		counter = spawnTimeOffset;
		posTarget = transform.FindChild("target").position;
	}
	
	void FixedUpdate () {
		counter += Time.fixedDeltaTime;
		if(counter > spawnTime) {
			// Subtracting instead of zeroing keeps the overshoot: with spawnTime 1 and counter
			// 1.02, the next cycle starts at 0.02.
			counter -= spawnTime;
			
			GameObject obj = (GameObject)Object.Instantiate(spawnedEnemy);
			FlyingEnemy enemy = (FlyingEnemy)obj.GetComponent(typeof(FlyingEnemy));
			if(enemy) {
				enemy.OnSpawn(transform.parent, transform.position, posTarget);
			}
		}
	}
}

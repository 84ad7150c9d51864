/*
 * A collectible pickup, used only when level data exists. On start it registers its type with
 * Game. Diamonds and keys without an id get one built from the level id and their position. A
 * pickup whose id was already collected registers as collected and removes itself. On player
 * contact it spawns the optional particle prefab under the level and marks itself for destruction.
 */
using UnityEngine;

public class Powerup : ICollisionCallback {
	
	public enum Type {
		ENERGY,
		HEALTH,
		LIFE,
		WEAPON_STD,
		OBJECTIVE,
		MIRROR,
		ITEM,
		DIAMOND,
		KEY,
		numTypes
	}

	public Type type;
	public float amount;
	public string id;
	
	public GameObject prefabParticleOnCollect;

	void Start () {
		if(Game.GetLevelData() != null) {
			InitCollision(this);
			
			if(type == Type.DIAMOND) {
				if(id == null || id.Length == 0) {
					// Position parts are cast to int, which truncates toward zero. Level 3 at
					// (12.7, -4.2) gives diamond_3_12_-4, so two diamonds in the same unit cell
					// share an id.
					id = "diamond_" + Game.GetLevelData().id.ToString() + "_"  + ((int)(transform.position.x)).ToString() + "_" + ((int)(transform.position.y)).ToString();
				}
			}
			if(type == Type.KEY) {
				if(id == null || id.Length == 0) {
					id = "key_" + Game.GetLevelData().id.ToString() + "_"  + ((int)(transform.position.x)).ToString() + "_" + ((int)(transform.position.y)).ToString();
				}
			}

			// The type is still registered when the item was collected, with the extra flag set.
			if(id != null && id.Length > 0 && Game.WasItemCollected(id)) {
				Game.AddPowerupType(type, true);
				MarkToDestroy();
			}
			else {
				Game.AddPowerupType(type);
			}
		}
	}

	public override bool OnCollision(CollisionShape _collider) {
		if(_collider != null) {
			
			CollisionObject colObj = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
			if(colObj == null) { return true; }

			if(colObj.objectType == CollisionObject.ObjectType.PLAYER) {
				if(prefabParticleOnCollect != null) {
					GameObject part = (GameObject)GameObject.Instantiate(prefabParticleOnCollect);
					part.transform.parent = Game.GetLevelData().transform;
					part.transform.position = transform.position;
				}
				MarkToDestroy();
			}
		}
		// Every contact that gets this far returns false, whether or not it was the player.
		return false;
	}

	public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector) {
		return true;
	}

    public override Vector3 OnSetEvadePosition(Vector3 _newPosition) { return _newPosition; }
}

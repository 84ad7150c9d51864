/*
 * Serializable inspector settings pairing a prefab with a speed, an animation name and a position
 * offset.
 */
using UnityEngine;

[System.Serializable]
public class MenuEntitys 
{
	public GameObject prefab;
	public float speed;
	public string animation;
	public Vector3 offset = Vector3.zero;
}

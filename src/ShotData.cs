/*
 * Serializable settings for one shot type: its prefab, sound, cost and delay.
 */
using UnityEngine;


[System.Serializable]
public class ShotData
{
    public Shot.Type type;
    public GameObject prefab;
    public AudioClip sound;
    public float costs;
    public float delay;
}

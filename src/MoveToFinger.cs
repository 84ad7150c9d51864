/*
 * While enabled, moves the object to the point under each finger-down position, seen from the main
 * camera.
 */
using UnityEngine;

public class MoveToFinger: MonoBehaviour
{
    void OnEnable()
    {
        FingerGestures.OnFingerDown += OnFingerDown;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDown -= OnFingerDown;
    }

    void OnFingerDown( int fingerIndex, Vector2 fingerPos ) 
    {
        transform.position = GetWorldPos(fingerPos);
    }   

    Vector3 GetWorldPos(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        // Depth is the z distance between object and camera, e.g. object z 0 and camera z -10 give
        // 10, so the object keeps its distance from a camera looking along z.
        return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Mathf.Abs(transform.position.z - cam.transform.position.z)));
    }    
}

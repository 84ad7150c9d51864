/*
 * Base component for objects notified by animations, with empty default handlers that subclasses
 * override, plus Show, which enables or disables every Renderer collected from the object.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class IAnimationCallback : MonoBehaviour
{
    public virtual void OnAnimationFinished(string _animation)
    {}

    public virtual void OnAnimationEvent(string _animation, AnimationEvent _event)
    {}

    public void Show(bool _show)
    {
        // Einsammeln der alten Meshes: Renderer
        List<Renderer> plateMeshes = ToolFunctions.CollectChildObjects<Renderer>(gameObject);

        // Die alten Meshes
        foreach (Renderer renderer in plateMeshes)
        {
            renderer.enabled = _show;
        }
    }
}

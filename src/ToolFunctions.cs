using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tool functions class implements general purpose tool functions which may be needed
/// from time to time
/// </summary>
public class ToolFunctions
{
    private const int CIRCLE_SEGMENTS = 32;
    /// <summary>
    /// One segment spans 2π/32 radians, about 11.25 degrees.
    /// </summary>
    private const float CIRCLE_STEP = (2.0f*Mathf.PI) / (float)CIRCLE_SEGMENTS;
        
    /// <summary>
    /// Find components of the specified type in child objects
    /// </summary>
    /// <typeparam name="T">Component type</typeparam>
    /// <param name="parent">Parent</param>
    /// <returns>List of components</returns>
    public static List<T> CollectChildObjects<T>(GameObject parent)
        where T : Component
    {
        List<T> componentList = new List<T>();
        if (parent.transform != null)
        {
            CollectObjects<T>(componentList, parent.transform);
        }

        return componentList;
    }

    /// <summary>
    /// Find objects in a hierarchy
    /// </summary>
    /// <typeparam name="T">Component type</typeparam>
    /// <param name="objectList">Components</param>
    /// <param name="transform">Root Transform</param>
    private static void CollectObjects<T>(List<T> objectList, Transform transform)
        where T : Component
    {
        T[] components = transform.GetComponents<T>();
        if (components != null && components.Length > 0)
        {
            objectList.AddRange(components);
        }

        int childCount = transform.GetChildCount();
        for (int i = 0; i < childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            CollectObjects<T>(objectList, child);
        }
    }

    /// <summary>
    /// Find an object of type T with the specified name. Use FindSceneObjectsOfType, and compare
    /// the name by hand.
    /// </summary>
    /// <returns>Object</returns>
    /// <typeparam name="T">Component type</typeparam>
    /// <param name="name">Name</param>
    public static T FindComponent<T>(string name)
        where T : Component
    {
        T[] scripts = (T[])GameObject.FindSceneObjectsOfType(typeof(T));

        foreach (T t in scripts)
        {
            if (t.name.CompareTo(name) == 0)
                return t;
        }

        return null;        
    }

    /// <summary>
    /// Find a child component of type T with the specified name.
    /// </summary>
    /// <returns>Object</returns>
    /// <typeparam name="T">Component type</typeparam>
    /// <param name="parent">Parent component</param>
    /// <param name="name">Name</param>
    public static T FindComponent<T>(Component parent, string name)
        where T : Component
    {
        T[] components = parent.GetComponentsInChildren<T>();

        foreach (T t in components)
        {
            if (t.name.CompareTo(name) == 0)
                return t;
        }

        return null;
    }

    /// <summary>
    /// Tries to find a parent component of type T.
    /// </summary>
    /// <param name="transform">Transform</param>
    /// <typeparam name="T">Component type</typeparam>
    /// <returns>Component of type T or null</returns>
    public static T FindParentComponent<T>(Transform transform)
        where T : Component
    {
        T result = transform.GetComponent<T>();
        if (result == null && transform.parent != null)
        {
            result = FindParentComponent<T>(transform.parent);
        }

        return result;
    }

    /// <summary>
    /// Draw a rectangle aligned to the horizontal plane.
    /// </summary>
    /// <param name="center">Rectangle center.</param>
    /// <param name="size">Rectangle size.</param>
    /// <param name="rotation">Rotation as degree angle.</param>
    public static void DrawRectXZ(Vector3 center, Vector2 size, float rotation)
    {
        Vector3[] corners = new Vector3[4];
        for (int i=0; i<corners.Length; ++i)
        {
            corners[i] = Vector3.zero;
        }

        corners[0].x -= 0.5f * size.x;
        corners[0].z -= 0.5f * size.y;

        corners[1].x += 0.5f * size.x;
        corners[1].z -= 0.5f * size.y;
        
        corners[2].x += 0.5f * size.x;
        corners[2].z += 0.5f * size.y;

        corners[3].x -= 0.5f * size.x;
        corners[3].z += 0.5f * size.y;

        // With zero rotation the trig is skipped and the corners are only shifted by the center.
        if (rotation != 0.0f)
        {
            float sin = Mathf.Sin(Mathf.Deg2Rad * rotation);
            float cos = Mathf.Cos(Mathf.Deg2Rad * rotation);

            Vector3 rotated = Vector3.zero;

            for (int i=0; i<corners.Length; ++i)
            {
                // Standard 2D rotation in the x/z plane; at 90 degrees a corner (-0.5, -0.5)
                // becomes (0.5, -0.5) before the center is added.
                rotated.x = center.x + cos * corners[i].x - sin * corners[i].z;
                // Every corner takes the center's height, so the rectangle stays flat.
                rotated.y = center.y;
                rotated.z = center.z + sin * corners[i].x + cos * corners[i].z;

                corners[i] = rotated;
            }
        }
        else
        {
            for (int i=0; i<corners.Length; ++i)
            {
                corners[i] += center;
            }
        }

        Gizmos.DrawLine(corners[0], corners[1]);
        Gizmos.DrawLine(corners[1], corners[2]);
        Gizmos.DrawLine(corners[2], corners[3]);
        Gizmos.DrawLine(corners[3], corners[0]);
    }

    /// <summary>
    /// Draw a rectangle aligned to the horizontal plane.
    /// </summary>
    /// <param name="rect">Rectangle.</param>
    /// <param name="rotation">Rotation as degree angle.</param>
    public static void DrawRectXZ(Rect rect, float height, float rotation)
    {
        Vector3 center = new Vector3(rect.center.x, height, rect.center.y);
        Vector2 size = new Vector2(rect.width, rect.height);

        DrawRectXZ(center, size, rotation);
    }

    /// <summary>
    /// Draw a rectangle aligned to the xy plane.
    /// </summary>
    /// <param name="center">Rectangle center.</param>
    /// <param name="size">Rectangle size.</param>
    /// <param name="rotation">Rotation as degree angle.</param>
    public static void DrawRectXY(Vector3 center, Vector2 size, float rotation)
    {
        Vector3[] corners = new Vector3[4];
        for (int i=0; i<corners.Length; ++i)
        {
            corners[i] = Vector3.zero;
        }

        corners[0].x -= 0.5f * size.x;
        corners[0].y -= 0.5f * size.y;

        corners[1].x += 0.5f * size.x;
        corners[1].y -= 0.5f * size.y;
        
        corners[2].x += 0.5f * size.x;
        corners[2].y += 0.5f * size.y;

        corners[3].x -= 0.5f * size.x;
        corners[3].y += 0.5f * size.y;

        // Same scheme as DrawRectXZ, but rotating in the x/y plane with z taken from the center.
        if (rotation != 0.0f)
        {
            float sin = Mathf.Sin(Mathf.Deg2Rad * rotation);
            float cos = Mathf.Cos(Mathf.Deg2Rad * rotation);

            Vector3 rotated = Vector3.zero;

            for (int i=0; i<corners.Length; ++i)
            {
                rotated.x = center.x + cos * corners[i].x - sin * corners[i].y;
                rotated.y = center.y + sin * corners[i].x + cos * corners[i].y;
                rotated.z = center.z;

                corners[i] = rotated;
            }
        }
        else
        {
            for (int i=0; i<corners.Length; ++i)
            {
                corners[i] += center;
            }
        }

        Gizmos.DrawLine(corners[0], corners[1]);
        Gizmos.DrawLine(corners[1], corners[2]);
        Gizmos.DrawLine(corners[2], corners[3]);
        Gizmos.DrawLine(corners[3], corners[0]);
    }

    /// <summary>
    /// Draw a rectangle aligned to the xy plane.
    /// </summary>
    /// <param name="rect">Rectangle.</param>
    /// <param name="rotation">Rotation as degree angle.</param>
    public static void DrawRectXY(Rect rect, float height, float rotation)
    {
        Vector3 center = new Vector3(rect.center.x, rect.center.y, height);
        Vector2 size = new Vector2(rect.width, rect.height);
        
        DrawRectXY(center, size, rotation);    
    }

    /// <summary>
    /// Draws a circle in the xz plane
    /// </summary>
    public static void DrawCircleXZ(Vector3 center, float radius)
    {
        Vector3 v0 = center;
        Vector3 v1 = center;

        float theta = 0.0f;
        // The first point is at angle zero, on the +x side of the center.
        v0.x = center.x + radius * Mathf.Cos(theta);
        v0.z = center.z + radius * Mathf.Sin(theta);

        for (int i = 0; i < CIRCLE_SEGMENTS; ++i)
        {
            theta += CIRCLE_STEP;
            v1.x = center.x + radius * Mathf.Cos(theta);
            v1.z = center.z + radius * Mathf.Sin(theta);

            Gizmos.DrawLine(v0, v1);
            v0 = v1;
        }
    }

    /// <summary>
    /// Draws a circle in the xy plane
    /// </summary>
    public static void DrawCircleXY(Vector3 center, float radius)
    {
        Vector3 v0 = center;
        Vector3 v1 = center;

        float theta = 0.0f;
        v0.x = center.x + radius * Mathf.Cos(theta);
        v0.y = center.y + radius * Mathf.Sin(theta);

        for (int i = 0; i < CIRCLE_SEGMENTS; ++i)
        {
            theta += CIRCLE_STEP;
            v1.x = center.x + radius * Mathf.Cos(theta);
            v1.y = center.y + radius * Mathf.Sin(theta);

            Gizmos.DrawLine(v0, v1);
            v0 = v1;
        }
    }

     /// <summary>
     /// Merges two rects storing the result in the first.
     /// </summary>
     /// <param name="result">Result, must not be null.</param>
     /// <param name="rect">Rect</param>
    public static void MergeRect(ref Rect result, Rect rect)
    {
        result.xMin = Mathf.Min(result.xMin, rect.xMin);
        result.yMin = Mathf.Min(result.yMin, rect.yMin);
        result.xMax = Mathf.Max(result.xMax, rect.xMax);
        result.yMax = Mathf.Max(result.yMax, rect.yMax);
    }

    /// <summary>
    /// Checks whether two rectangles intersect.
    /// </summary>
    /// <returns><c>true</c>, if rectangles intersect, <c>false</c> otherwise.</returns>
    /// <param name="rect0">Rectangle zero.</param>
    /// <param name="rect1">Rectangle one.</param>
    public static bool Intersects(Rect rect0, Rect rect1)
    {
        // Edges that only touch count as intersecting, because the comparisons are strict.
        return !(rect0.xMin > rect1.xMax || rect0.xMax < rect1.xMin ||
               rect0.yMin > rect1.yMax || rect0.yMax < rect1.yMin);
    }

    /// <summary>
    /// True when rect0 lies wholly inside rect1, edges included; the argument order matters.
    /// </summary>
    public static bool Contains(Rect rect0, Rect rect1)
    {
        return rect0.xMin >= rect1.xMin && rect0.xMax <= rect1.xMax &&
             rect0.yMin >= rect1.yMin && rect0.yMax <= rect1.yMax;
    }

    /// <summary>
    /// Sphere vs Ray intersection test. If the ray intersects at a negative distance, we still return false, because
    /// the intersection point is behind the ray origin.
    /// </summary>
    /// <param name="ray">The ray.</param>
    /// <param name="center">Sphere center.</param>
    /// <param name="radius">Sphere radius.</param>
    /// <param name="distance">Intersection distance if the method returns true, otherwise -1.0.</param>
    public static bool RaySphereIntersection(Ray ray, Vector3 center, float radius, out float distance)
    {
        // Assumes ray.direction has unit length; Unity's Ray normalizes it.
        Vector3 m = ray.origin - center;
        float b = -Vector3.Dot(m, ray.direction);
        // c is the discriminant: a negative value means the ray's line misses the sphere.
        float c = (b * b) - Vector3.Dot(m, m) + (radius * radius);
        if (c < 0.0f)
        {
            distance = -1.0f;
            return false;
        }
        
        c = Mathf.Sqrt(c);
        
        // d0 and d1 are the near and far hits along the line.
        float d0 = b - c;
        float d1 = b + c;

        // Ignore negative intersection distances
        if (d1 < 0.0f)
        {
            distance = -1.0f;
            return false;
        }
    
        // An origin inside the sphere gives a negative d0, which is clamped to distance 0.
        if (d0 < 0.0f) 
            d0 = 0.0f;
        
        if (d0 < d1) 
            distance = d0;
        else         
            distance = d1;
        
        return true;
    }
}

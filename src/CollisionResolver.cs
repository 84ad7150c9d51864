/*
 * Keeps collision shapes under one or more location objects apart from each other.
 * CollectStaticCollisionShapes builds a quad tree per location from its STATIC shapes and puts the
 * other shapes into two dynamic lists, which AddDynamicCollisionShape and
 * RemoveDynamicCollisionShape also change. Each ResolveCollisions call clears old collision info,
 * then tests moving DYNAMIC shapes against the static trees and against the other non-static
 * shapes. Accepted overlaps become entries in ContactPair's shared contact list.
 * ResolveContactPairs then gives every DYNAMIC shape in a contact an evade vector and resolves
 * each such shape once.
 */
using System.Collections.Generic;
using Navigation;
using UnityEngine;

public class CollisionResolver: MonoBehaviour
{
    /// <summary>
    /// Bounds the detect-and-resolve passes per ResolveCollisions call; with 1, each call runs a
    /// single pass.
    /// </summary>
    private const int MAX_ITERATIONS = 1;

    public enum WorkPlane
    {
        XZ,
        XY,
    }

    /// <summary>
    /// Static, so every resolver and both draw helpers share one plane choice; any value other than
    /// XZ draws in XY.
    /// </summary>
    public static WorkPlane WP = WorkPlane.XY;

    /// <summary>
    /// Read once, when the class is first initialized, and set to true by each ResolveCollisions
    /// call.
    /// </summary>
    public static bool appIsPlaying = Application.isPlaying;

	/// <summary>
	/// Used as a set: a shape maps to itself, so a shape in several contacts is resolved only once
	/// per pass.
	/// </summary>
	Dictionary<CollisionShape, CollisionShape> resolveList;
	List<CollisionShape> hitShapes;
    /// <summary>
    /// Holds only DYNAMIC shapes; these are the shapes that start tests.
    /// </summary>
    List<CollisionShape> dynamicCollisionShapes;
    /// <summary>
    /// Holds every non-STATIC shape, which includes DYNAMIC ones; these are the shapes that can be
    /// hit by a DYNAMIC shape.
    /// </summary>
    List<CollisionShape> dynamicCollisionShapesAll;
    Dictionary<GameObject, ShapeQuadTree> staticShapeTrees;

    List<CollisionShape> collisionContacts = null;
    public bool showStatistics = true;

    public bool showStaticShapeTree = false;
    public bool showStaticTreeShapes = false;

    void OnDestroy()
    {
        Reset();
    }

    /// <summary>
    /// Drops all lists and trees and clears ContactPair's shared state; collection must run again
    /// before resolving.
    /// </summary>
    public void Reset()
    {
        resolveList = null;
        hitShapes = null;
        dynamicCollisionShapes = null;
        dynamicCollisionShapesAll = null;
        staticShapeTrees = null;
        ContactPair.Deinitialize();
    }

    /// <summary>
    /// Creates the shared lists on first use, so this or AddDynamicCollisionShape must run before
    /// the other methods. Collecting the same location twice throws, because Dictionary.Add rejects
    /// a key that is already there.
    /// </summary>
    public ShapeQuadTree CollectStaticCollisionShapes(GameObject location)
    {
        if(staticShapeTrees == null)
            staticShapeTrees = new Dictionary<GameObject, ShapeQuadTree>();

        if(dynamicCollisionShapes == null)
            dynamicCollisionShapes = new List<CollisionShape>();

        if (dynamicCollisionShapesAll == null)
            dynamicCollisionShapesAll = new List<CollisionShape>();

        if (hitShapes == null)
            hitShapes = new List<CollisionShape>();

        if (resolveList == null)
            resolveList = new Dictionary<CollisionShape, CollisionShape>();

        float s1 = Time.realtimeSinceStartup;

        var collShapes = ToolFunctions.CollectChildObjects<CollisionShape>(location.gameObject);
        Debug.Log("Static Collisionshapes on "  + this.gameObject + " = " + collShapes.Count);

        // Walks backwards so that RemoveAt does not shift an element that is still to be visited;
        // after the loop collShapes holds only STATIC shapes.
        for(int i = collShapes.Count - 1; i >= 0; i--)
        {
            if(collShapes[i].collisionType != CollisionShape.CollisionType.STATIC)
            {
                dynamicCollisionShapesAll.Add(collShapes[i]);
                if(collShapes[i].collisionType == CollisionShape.CollisionType.DYNAMIC)
                    dynamicCollisionShapes.Add(collShapes[i]);
                collShapes.RemoveAt(i);
            }
        }

        foreach(var shape in collShapes)
        {
            // Static rects are frozen before the tree is built from them.
            shape.FreezeBoundingRect();
        }

        var rootNode = ShapeQuadTree.Create(collShapes);

        staticShapeTrees.Add(location, rootNode);

        var s2 = Time.realtimeSinceStartup - s1;
        Debug.Log("Collision Shapes construction: " + s2.ToString());

        return rootNode;
    }

    public void AddDynamicCollisionShape(CollisionShape shape)
    {
        if(dynamicCollisionShapes == null)
            dynamicCollisionShapes = new List<CollisionShape>();

        if (dynamicCollisionShapesAll == null)
            dynamicCollisionShapesAll = new List<CollisionShape>();

        // The IndexOf checks stop a shape from being listed twice; null and STATIC shapes are
        // ignored.
        if((shape != null) && (shape.collisionType != CollisionShape.CollisionType.STATIC) && (dynamicCollisionShapesAll.IndexOf(shape) == -1))
            this.dynamicCollisionShapesAll.Add(shape);

        if((shape != null) && (shape.collisionType == CollisionShape.CollisionType.DYNAMIC) && (dynamicCollisionShapes.IndexOf(shape) == -1))
            this.dynamicCollisionShapes.Add(shape);
    }

    /// <summary>
    /// Throws if neither collection nor AddDynamicCollisionShape has created the lists yet.
    /// </summary>
    public void RemoveDynamicCollisionShape(CollisionShape shape)
    {
        this.dynamicCollisionShapes.Remove(shape);
        this.dynamicCollisionShapesAll.Remove(shape);
    }

    public void ClearDynamicCollisionShapes()
    {
        this.dynamicCollisionShapes.Clear();
        this.dynamicCollisionShapesAll.Clear();
    }

    /// <summary>
    /// Returns true at the first location whose tree reports an intersection, and false when there
    /// is none or no trees.
    /// </summary>
    public bool IntersectWithStaticTree(Rect rect, float radius)
    {
        foreach(var location in staticShapeTrees.Keys)
        {
            if(IntersectWithStaticTree(location, rect, radius))
                return true;
        }
        return false;
    }

    public bool IntersectWithStaticTree(GameObject location, Rect rect, float radius)
    {
        ShapeQuadTree tree;
        if(this.staticShapeTrees.TryGetValue(location, out tree))
        {
            return tree.Intersect(rect, radius);
        }        
        return false;
    }


    public void ResolveCollisions()
    {
        appIsPlaying = true;

        if ((this.dynamicCollisionShapesAll != null)&&(this.dynamicCollisionShapesAll.Count > 0))
        {
            for (int i = 0; i < dynamicCollisionShapesAll.Count; i++)
            {
                dynamicCollisionShapesAll[i].ResetCollisionInfo();
            }

            if(this.collisionContacts != null)
                this.collisionContacts.Clear();
                
            bool resolveFailed = false;
            int iterations = MAX_ITERATIONS;
            // Stops early when a pass finds no contacts, since UpdateCollisions then returns
            // false.
            while(iterations-- > 0)
            {
                if(!UpdateCollisions())
                {
                    resolveFailed = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Order matters: contacts are cleared first, then both tests fill them, and resolving reads
    /// them. Returns true only if at least one contact was found.
    /// </summary>
    bool UpdateCollisions()
    {
        ContactPair.ClearContacts();

        TestDynamicsVsShapeTree();
        TestDynamicCollisions();
            
        var ret = ResolveContactPairs();

        return ret;
    }

    void TestDynamicsVsShapeTree()
    {
        foreach(var dynShape in dynamicCollisionShapes)
        {
            if(!dynShape.IsActive())
                continue;

            // Shapes that have not moved, and FIXED shapes, never start a static test.
            if(!dynShape.HasMoved)
                continue;

            if(dynShape.collisionType == CollisionShape.CollisionType.FIXED)
                continue;

            hitShapes.Clear();

            // hitShapes gathers hits from every active tree, but CurrentNode is overwritten per
            // tree, so it ends up holding the result from the last active tree.
            foreach(var treeNode in staticShapeTrees)
            {
                if(!treeNode.Key.active)
                    continue;

                var shapeTree = treeNode.Value;
                if(shapeTree != null)
                {
                    dynShape.CurrentNode = shapeTree.TestOverlaps(dynShape, dynShape.WRect, hitShapes);
                }
            }
            foreach(var hitShape in hitShapes)
            {                
                // A contact with static geometry is made only when the shape has a callback and
                // that callback accepts the hit; without a callback, no contact is made.
                if(dynShape.callback != null)
                {
                    bool hit = dynShape.callback.OnCollision(hitShape);
                    if(hit)
                    {
                        ContactPair cp = ContactPair.CreateContact(dynShape, hitShape);
                        if((this.collisionContacts != null) && (cp != null))
                            this.collisionContacts.Add(hitShape);
                    }
                }
            }
        }
    }

    void TestDynamicCollisions()
    {
        // Only DYNAMIC shapes start tests, but any non-STATIC shape can be hit. Two DYNAMIC shapes
        // are met as both (i,j) and (j,i), so CreateContact is called for each order.
        for(int i = 0; i < dynamicCollisionShapes.Count; i++)
        {            
            var dynShapeI = dynamicCollisionShapes[i];
            
            if(!dynShapeI.IsActive())
                continue;

            for(int j = 0; j < dynamicCollisionShapesAll.Count; j++)
            {
                var dynShapeJ = dynamicCollisionShapesAll[j];
                if(dynShapeI == dynShapeJ)
                    continue;
                // Filters on i's active mask against j's passive mask, e.g. masks 0b01 and 0b10
                // give 0, so the pair is skipped.
                if((dynShapeI.colMaskActive & dynShapeJ.colMaskPassive) == 0)
                    continue;
                if(!dynShapeJ.IsActive())
                    continue;
                if(dynShapeI.Overlap(dynShapeJ))
                {
                    bool valid0 = true;
                    bool valid1 = true;

                    // A missing callback counts as accepting; both sides must accept before a
                    // contact is made.
                    if(dynShapeI.callback != null)
                    {
                        valid0 = dynShapeI.callback.OnCollision(dynShapeJ);
                    }
                    if(dynShapeJ.callback != null)
                    {
                        valid1 = dynShapeJ.callback.OnCollision(dynShapeI);
                    }

                    if(valid0 && valid1)
                    {
                        ContactPair cp = ContactPair.CreateContact(dynShapeI, dynShapeJ);
                        if((this.collisionContacts != null) && (cp != null))
                            this.collisionContacts.Add(dynShapeJ);
                    }
                }
            }
        }
    }

    bool ResolveContactPairs()
    {
        bool ret = false;
        var contact = ContactPair.GetFirstContact();
        if(contact != null)
        {
            while(contact != null)
            {
                // Each DYNAMIC side gets an evade vector per contact: a shape touching B and C
                // computes twice but is resolved once below.
                if(contact.shapeA.collisionType == CollisionShape.CollisionType.DYNAMIC)
                {
                    contact.shapeA.CalculateEvadeVector(contact.shapeB);
                    AddToResolveList(contact.shapeA);
                }
                if(contact.shapeB.collisionType == CollisionShape.CollisionType.DYNAMIC)
                {
                    contact.shapeB.CalculateEvadeVector(contact.shapeA);
                    AddToResolveList(contact.shapeB);
                }

                contact = contact.next;
            }

            foreach(var cs in resolveList)
                cs.Value.ResolveCollision();

            // Emptied so the next pass starts with no shapes to resolve.
            resolveList.Clear();
            ret = true;
        }
        return ret;        
    }

    void AddToResolveList(CollisionShape shape)
    {
        if(!resolveList.ContainsKey(shape))
            resolveList.Add(shape, shape);
    }


    public static void DrawRect(Rect rect, float height, float rotation)
    {
        if(WP == WorkPlane.XZ)
            ToolFunctions.DrawRectXZ(rect, height, rotation);
        else
            ToolFunctions.DrawRectXY(rect, height, rotation);
    }

    public static void DrawCircle(Vector3 center, float radius)
    {
        if(WP == WorkPlane.XZ)
            ToolFunctions.DrawCircleXZ(center, radius);
        else
            ToolFunctions.DrawCircleXY(center, radius);
    }
}

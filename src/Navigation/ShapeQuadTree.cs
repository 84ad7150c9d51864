/*
 * Builds a tree over collision shapes' BoundingRects for broad-phase queries. Create sets the root
 * rectangle from those bounds via ToolFunctions.MergeRect. Any node with more than 8 shapes is
 * split into four quadrants, down to depth 16. A shape meeting several quadrants is stored in
 * each, and only leaves hold shapes. Node rectangles are fixed when the tree is built.
 * TestOverlaps gathers shapes that overlap a query shape and returns one matching node. Intersect
 * answers a yes/no circle query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Navigation
{
	public class ShapeQuadTree
	{
		private const int MAX_NODES = 8;

		private const int MAX_DEPTH = 16;

		private Rect rect;

		private CollisionShape[] shapes;

		private ShapeQuadTree[] child = new ShapeQuadTree[4];

		private ShapeQuadTree(List<CollisionShape> shapes, Rect rect, int depth)
		{
			this.rect = rect;
			this.CreateQuadTree(shapes, depth);
		}

		public static ShapeQuadTree Create(List<CollisionShape> shapes)
		{
			// A null or empty list yields a null tree, so callers must check the result.
			if (shapes != null && shapes.Count > 0)
			{
				Rect rect;
				ShapeQuadTree.MergeShapeRects(out rect, shapes);
				return new ShapeQuadTree(shapes, rect, 0);
			}
			return null;
		}

		private static void MergeShapeRects(out Rect rect, IList<CollisionShape> shapes)
		{
			rect = shapes[0].BoundingRect;
			for (int i = 1; i < shapes.Count; i++)
			{
				ToolFunctions.MergeRect(ref rect, shapes[i].BoundingRect);
			}
		}

		private void CreateQuadTree(List<CollisionShape> shapes, int depth)
		{
			// Nine shapes at depth 0 split, and eight stay as a leaf. The depth cap stops endless
			// splitting when many large shapes fall into every quadrant.
			if (shapes.Count <= ShapeQuadTree.MAX_NODES || depth >= ShapeQuadTree.MAX_DEPTH)
			{
				this.shapes = shapes.ToArray();
			}
			else
			{
				this.Insert(shapes, depth);
			}
		}

		private void Insert(IList<CollisionShape> shapes, int depth)
		{
			// The far quadrants take width minus halfWidth and height minus halfHeight, so the
			// four together span the parent exactly.
			float halfWidth = 0.5f * this.rect.width;
			float halfHeight = 0.5f * this.rect.height;
			List<CollisionShape> shapesA = new List<CollisionShape>();
			Rect rectA = new Rect(this.rect.xMin, this.rect.yMin, halfWidth, halfHeight);
			List<CollisionShape> shapesA2 = new List<CollisionShape>();
			Rect rectA2 = new Rect(this.rect.xMin + halfWidth, this.rect.yMin, this.rect.width - halfWidth, halfHeight);
			List<CollisionShape> shapesA3 = new List<CollisionShape>();
			Rect rectA3 = new Rect(this.rect.xMin, this.rect.yMin + halfHeight, halfWidth, this.rect.height - halfHeight);
			List<CollisionShape> shapesA4 = new List<CollisionShape>();
			Rect rectA4 = new Rect(this.rect.xMin + halfWidth, this.rect.yMin + halfHeight, this.rect.width - halfWidth, this.rect.height - halfHeight);
			for (int i = 0; i < shapes.Count; i++)
			{
				Rect boundingRect = shapes[i].BoundingRect;
				if (ToolFunctions.Intersects(rectA, boundingRect))
				{
					shapesA.Add(shapes[i]);
				}
				if (ToolFunctions.Intersects(rectA3, boundingRect))
				{
					shapesA3.Add(shapes[i]);
				}
				if (ToolFunctions.Intersects(rectA2, boundingRect))
				{
					shapesA2.Add(shapes[i]);
				}
				if (ToolFunctions.Intersects(rectA4, boundingRect))
				{
					shapesA4.Add(shapes[i]);
				}
			}
			// Empty quadrants get no child, and queries skip those null slots.
			if (shapesA.Count > 0)
			{
				this.child[0] = new ShapeQuadTree(shapesA, rectA, depth + 1);
			}
			if (shapesA2.Count > 0)
			{
				this.child[1] = new ShapeQuadTree(shapesA2, rectA2, depth + 1);
			}
			if (shapesA3.Count > 0)
			{
				this.child[2] = new ShapeQuadTree(shapesA3, rectA3, depth + 1);
			}
			if (shapesA4.Count > 0)
			{
				this.child[3] = new ShapeQuadTree(shapesA4, rectA4, depth + 1);
			}
		}

		public ShapeQuadTree TestOverlaps(CollisionShape testShape, Rect testShapeRect, List<CollisionShape> hitShapes)
		{
			// A node with zero width or height returns null without testing its shapes or its
			// children.
			if (this.rect.width == 0f || this.rect.height == 0f)
			{
				return null;
			}
			ShapeQuadTree result = null;
			// Children are visited even when this node misses, but each child checks its own
			// rectangle.
			if (ToolFunctions.Intersects(this.rect, testShapeRect))
			{
				result = this;
				if (this.shapes != null)
				{
					// testShape is not excluded, and a shape stored in several leaves is tested in
					// each. hitShapes can therefore contain the query shape and duplicates.
					foreach (CollisionShape collisionShape in this.shapes)
					{
						if (collisionShape.Overlap(testShape))
						{
							hitShapes.Add(collisionShape);
						}
					}
				}
			}
			for (int i = 0; i < this.child.Length; i++)
			{
				if (this.child[i] != null)
				{
					ShapeQuadTree childResult = this.child[i].TestOverlaps(testShape, testShapeRect, hitShapes);
					// A child's non-null result replaces this node. The returned node is the last
					// intersecting one in depth-first order over children 0 to 3.
					if (childResult != null)
					{
						result = childResult;
					}
				}
			}
			return result;
		}

		public bool Intersect(Rect rect, float radius)
		{
			Vector2 center = rect.center;
			// A zero radius falls back to half the larger side of the rectangle, so a 4 by 2
			// rectangle gives 2.
			if (radius == 0f)
			{
				radius = 0.5f * Mathf.Max(rect.width, rect.height);
			}
			return this.Intersect(rect, center, radius);
		}

		private bool Intersect(Rect rect, Vector2 center, float radius)
		{
			// Children are searched before this node's own shapes, and the first hit returns true.
			if (ToolFunctions.Intersects(this.rect, rect))
			{
				for (int i = 0; i < this.child.Length; i++)
				{
					if (this.child[i] != null && this.child[i].Intersect(rect, center, radius))
					{
						return true;
					}
				}
				if (this.shapes != null)
				{
					foreach (CollisionShape collisionShape in this.shapes)
					{
						if (collisionShape.Intersects(center, radius))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}

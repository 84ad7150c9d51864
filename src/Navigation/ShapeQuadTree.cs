using System;
using System.Collections.Generic;
using UnityEngine;

namespace Navigation
{
	/// <summary>
	/// Quad tree of shapes by their bounding rectangles; a shape crossing a split lies in every
	/// child it touches.
	/// </summary>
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
			// Leaves hold at most eight shapes, unless depth 16 is reached, which ends splitting
			// for shapes that overlap heavily.
			if (shapes.Count <= 8 || depth >= 16)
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
			float num = 0.5f * this.rect.width;
			float num2 = 0.5f * this.rect.height;
			List<CollisionShape> list = new List<CollisionShape>();
			Rect rectA = new Rect(this.rect.xMin, this.rect.yMin, num, num2);
			List<CollisionShape> list2 = new List<CollisionShape>();
			// The right and top halves take width minus half, so the four children cover the
			// parent exactly.
			Rect rectA2 = new Rect(this.rect.xMin + num, this.rect.yMin, this.rect.width - num, num2);
			List<CollisionShape> list3 = new List<CollisionShape>();
			Rect rectA3 = new Rect(this.rect.xMin, this.rect.yMin + num2, num, this.rect.height - num2);
			List<CollisionShape> list4 = new List<CollisionShape>();
			Rect rectA4 = new Rect(this.rect.xMin + num, this.rect.yMin + num2, this.rect.width - num, this.rect.height - num2);
			for (int i = 0; i < shapes.Count; i++)
			{
				Rect boundingRect = shapes[i].BoundingRect;
				if (ToolFunctions.Intersects(rectA, boundingRect))
				{
					list.Add(shapes[i]);
				}
				if (ToolFunctions.Intersects(rectA3, boundingRect))
				{
					list3.Add(shapes[i]);
				}
				if (ToolFunctions.Intersects(rectA2, boundingRect))
				{
					list2.Add(shapes[i]);
				}
				if (ToolFunctions.Intersects(rectA4, boundingRect))
				{
					list4.Add(shapes[i]);
				}
			}
			if (list.Count > 0)
			{
				this.child[0] = new ShapeQuadTree(list, rectA, depth + 1);
			}
			if (list2.Count > 0)
			{
				this.child[1] = new ShapeQuadTree(list2, rectA2, depth + 1);
			}
			if (list3.Count > 0)
			{
				this.child[2] = new ShapeQuadTree(list3, rectA3, depth + 1);
			}
			if (list4.Count > 0)
			{
				this.child[3] = new ShapeQuadTree(list4, rectA4, depth + 1);
			}
		}

		/// <summary>
		/// Adds every shape overlapping testShape to hitShapes and returns the deepest node
		/// matched, or null.
		/// </summary>
		public ShapeQuadTree TestOverlaps(CollisionShape testShape, Rect testShapeRect, List<CollisionShape> hitShapes)
		{
			// A degenerate node of zero width or height never reports a hit.
			if (this.rect.width == 0f || this.rect.height == 0f)
			{
				return null;
			}
			ShapeQuadTree result = null;
			if (ToolFunctions.Intersects(this.rect, testShapeRect))
			{
				result = this;
				if (this.shapes != null)
				{
					// Shapes listed in several leaves can be added to hitShapes more than once.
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
					ShapeQuadTree shapeQuadTree = this.child[i].TestOverlaps(testShape, testShapeRect, hitShapes);
					if (shapeQuadTree != null)
					{
						result = shapeQuadTree;
					}
				}
			}
			return result;
		}

		public bool Intersect(Rect rect, float radius)
		{
			Vector2 center = rect.center;
			// A zero radius falls back to half the longer side of the rectangle.
			if (radius == 0f)
			{
				radius = 0.5f * Mathf.Max(rect.width, rect.height);
			}
			return this.Intersect(rect, center, radius);
		}

		private bool Intersect(Rect rect, Vector2 center, float radius)
		{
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

/*
 * Provides static geometry routines for 2D circles and for rectangles given as a Rect with a
 * rotation in degrees about their own centre. Overlap tests return a bool; touching counts as
 * overlapping. The evade routines return a push that separates the shapes, or a zero vector when
 * they are apart; the circle cases add a 0.0001 margin. Rotated rectangle pairs use a separating
 * axis test on shared static corner and axis buffers, so calls must not run concurrently.
 */
using System;
using UnityEngine;

namespace Navigation
{
	internal partial class CollisionTester
	{
		/// <summary>
		/// Overlap tests use &lt;=, so a push of exactly the depth would leave shapes touching and
		/// still overlapping. The margin moves them just past that point.
		/// </summary>
		private const float EVADE_OFFSET = 0.0001f;

		private static Vector2[] box0 = new Vector2[4];

		private static Vector2[] box1 = new Vector2[4];

		private static Vector2[] satAxis = new Vector2[4];

		public static bool OverlapCircleCircle(Vector2 center0, float radius0, Vector2 center1, float radius1)
		{
			float dx = center1.x - center0.x;
			float dy = center1.y - center0.y;
			float distanceSq = dx * dx + dy * dy;
			float radiusSum = radius0 + radius1;
			float radiusSumSq = radiusSum * radiusSum;
			// Squared values avoid a square root. Centres 5 apart with radii 2 and 3 count as
			// overlapping.
			return distanceSq <= radiusSumSq;
		}

		public static bool OverlapRectRect(Rect rect0, float rotation0, Rect rect1, float rotation1)
		{
			if (rotation0 == 0f && rotation1 == 0f)
			{
				return rect0.xMin <= rect1.xMax && rect1.xMin <= rect0.xMax && rect0.yMin <= rect1.yMax && rect1.yMin <= rect0.yMax;
			}
			CollisionTester.GetPoints(CollisionTester.box0, rect0, rotation0);
			CollisionTester.GetPoints(CollisionTester.box1, rect1, rotation1);
			// Each rectangle has only two edge directions, so four candidate axes suffice. The
			// axes are left unnormalised because only the order of projections on each axis is
			// compared.
			CollisionTester.satAxis[0] = CollisionTester.box0[1] - CollisionTester.box0[0];
			CollisionTester.satAxis[1] = CollisionTester.box0[3] - CollisionTester.box0[0];
			CollisionTester.satAxis[2] = CollisionTester.box1[1] - CollisionTester.box1[0];
			CollisionTester.satAxis[3] = CollisionTester.box1[3] - CollisionTester.box1[0];
			for (int i = 0; i < 4; i++)
			{
				float min0 = Vector2.Dot(CollisionTester.box0[0], CollisionTester.satAxis[i]);
				float max0 = min0;
				float min1 = Vector2.Dot(CollisionTester.box1[0], CollisionTester.satAxis[i]);
				float max1 = min1;
				for (int j = 1; j < 4; j++)
				{
					float projection = Vector2.Dot(CollisionTester.box0[j], CollisionTester.satAxis[i]);
					min0 = Mathf.Min(min0, projection);
					max0 = Mathf.Max(max0, projection);
					projection = Vector2.Dot(CollisionTester.box1[j], CollisionTester.satAxis[i]);
					min1 = Mathf.Min(min1, projection);
					max1 = Mathf.Max(max1, projection);
				}
				if (min0 > max1 || min1 > max0)
				{
					return false;
				}
			}
			return true;
		}

		public static bool OverlapRectCircle(Rect rect, float rotation, Vector2 center, float radius)
		{
			if (rotation != 0f)
			{
				// Rotating the circle centre by -rotation about the rectangle's centre turns the
				// test into one against an axis-aligned rectangle.
				CollisionTester.RotatePoint(ref center, rect.center, -rotation);
			}
			// distanceSq collects the squared distance from the centre to the rectangle, zero
			// inside. Centre (5,1) against x 0..3 and y 0..2 gives 4.
			float offset = 0f;
			float distanceSq = 0f;
			if (center.x < rect.xMin)
			{
				offset = center.x - rect.xMin;
				distanceSq += offset * offset;
			}
			else if (center.x > rect.xMax)
			{
				offset = center.x - rect.xMax;
				distanceSq += offset * offset;
			}
			if (center.y < rect.yMin)
			{
				offset = center.y - rect.yMin;
				distanceSq += offset * offset;
			}
			else if (center.y > rect.yMax)
			{
				offset = center.y - rect.yMax;
				distanceSq += offset * offset;
			}
			return distanceSq <= radius * radius;
		}

		public static Vector2 GetEvadeVectorCircleCircle(Vector2 center0, float radius0, Vector2 center1, float radius1)
		{
			Vector2 evade = Vector2.zero;
			float dx = center1.x - center0.x;
			float dy = center1.y - center0.y;
			float distanceSq = dx * dx + dy * dy;
			// Coincident centres give no direction, so they return zero.
			if (distanceSq != 0f)
			{
				float radiusSum = radius0 + radius1;
				float radiusSumSq = radiusSum * radiusSum;
				if (distanceSq <= radiusSumSq)
				{
					// The push points from center1 toward center0 with length depth plus margin.
					// Centres (0,0) and (3,0) with radii 2 and 2 give d=1 and evade (-1.0001,0).
					float d = radiusSum - Mathf.Sqrt(distanceSq);
					evade.x = -dx;
					evade.y = -dy;
					evade.Normalize();
					evade *= CollisionTester.EVADE_OFFSET + d;
				}
			}
			return evade;
		}

		public static Vector2 GetEvadeVectorCircleRect(Vector2 center, float radius, Rect rect, float rotation)
		{
			if (rotation != 0f)
			{
				CollisionTester.RotatePoint(ref center, rect.center, -rotation);
			}
			Vector2 evade = Vector2.zero;
			Vector2 p;
			// When GetClosestPoint returns false, the push runs along centre minus p and has
			// length radius minus that distance plus margin. If p lies beyond the radius, the push
			// is zero.
			if (!CollisionTester.GetClosestPoint(center, rect, rotation, out p))
			{
				evade.x = center.x - p.x;
				evade.y = center.y - p.y;
				float distanceSq = evade.x * evade.x + evade.y * evade.y;
				float radiusSq = radius * radius;
				if (distanceSq <= radiusSq)
				{
					float d = radius - Mathf.Sqrt(distanceSq);
					evade.Normalize();
					evade *= CollisionTester.EVADE_OFFSET + d;
				}
				else
				{
					evade = Vector2.zero;
				}
			}
			else
			{
				evade.x = p.x - center.x;
				evade.y = p.y - center.y;
				// The branch keeps only the smaller-magnitude component of p minus centre and
				// extends it by radius plus margin. With (0.2,-0.5) and radius 1, the result is
				// (1.2001,0).
				if (Mathf.Abs(evade.x) < Mathf.Abs(evade.y))
				{
					if (evade.x > 0f)
					{
						evade.x += CollisionTester.EVADE_OFFSET + radius;
					}
					else
					{
						evade.x -= CollisionTester.EVADE_OFFSET + radius;
					}
					evade.y = 0f;
				}
				else
				{
					evade.x = 0f;
					if (evade.y > 0f)
					{
						evade.y += CollisionTester.EVADE_OFFSET + radius;
					}
					else
					{
						evade.y -= CollisionTester.EVADE_OFFSET + radius;
					}
				}
			}
			// The push was computed in the rectangle's unrotated frame, so it is rotated back by
			// +rotation.
			if (rotation != 0f)
			{
				CollisionTester.RotateDirection(ref evade, rotation);
			}
			return evade;
		}

		public static Vector2 GetEvadeVectorRectRect(Rect rect0, float rotation0, Rect rect1, float rotation1)
		{
			CollisionTester.GetPoints(CollisionTester.box0, rect0, rotation0);
			CollisionTester.GetPoints(CollisionTester.box1, rect1, rotation1);
			// The axes are normalised here, so overlaps are true distances and the chosen push has
			// the right length. No margin is added in this case.
			CollisionTester.satAxis[0] = CollisionTester.box0[1] - CollisionTester.box0[0];
			CollisionTester.satAxis[0].Normalize();
			CollisionTester.satAxis[1] = CollisionTester.box0[3] - CollisionTester.box0[0];
			CollisionTester.satAxis[1].Normalize();
			CollisionTester.satAxis[2] = CollisionTester.box1[1] - CollisionTester.box1[0];
			CollisionTester.satAxis[2].Normalize();
			CollisionTester.satAxis[3] = CollisionTester.box1[3] - CollisionTester.box1[0];
			CollisionTester.satAxis[3].Normalize();
			int bestAxis = -1;
			float minOverlap = float.MaxValue;
			for (int i = 0; i < 4; i++)
			{
				float min0 = Vector2.Dot(CollisionTester.box0[0], CollisionTester.satAxis[i]);
				float max0 = min0;
				float min1 = Vector2.Dot(CollisionTester.box1[0], CollisionTester.satAxis[i]);
				float max1 = min1;
				for (int j = 1; j < 4; j++)
				{
					float projection = Vector2.Dot(CollisionTester.box0[j], CollisionTester.satAxis[i]);
					min0 = Mathf.Min(min0, projection);
					max0 = Mathf.Max(max0, projection);
					projection = Vector2.Dot(CollisionTester.box1[j], CollisionTester.satAxis[i]);
					min1 = Mathf.Min(min1, projection);
					max1 = Mathf.Max(max1, projection);
				}
				if (min0 > max1 || min1 > max0)
				{
					// A separating axis means no overlap.
					return Vector2.zero;
				}
				// The overlap on an axis is the shorter of the two slides that separate the
				// intervals. Intervals 0..4 and 3..6 give min(6-0, 4-3) = 1.
				float overlap0 = max1 - min0;
				float overlap1 = max0 - min1;
				float overlap;
				if (overlap0 < overlap1)
				{
					overlap = overlap0;
				}
				else
				{
					overlap = overlap1;
				}
				if (overlap < minOverlap)
				{
					minOverlap = overlap;
					bestAxis = i;
				}
			}
			if (bestAxis != -1)
			{
				// The push along the axis of least overlap is flipped if needed so it does not
				// point against the offset from rect0's centre to rect1's.
				Vector2 push = CollisionTester.satAxis[bestAxis] * minOverlap;
				Vector2 centerOffset = rect1.center - rect0.center;
				float direction = Vector2.Dot(push, centerOffset);
				if (direction < 0f)
				{
					push = -push;
				}
				return push;
			}
			return Vector2.zero;
		}

		private static Vector2[] GetPoints(Rect rect, float rotation)
		{
			Vector2[] points = new Vector2[4];
			CollisionTester.GetPoints(points, rect, rotation);
			return points;
		}

		/// <summary>
		/// The corners go min-min, max-min, max-max, min-max. p1-p0 and p3-p0 are the two adjacent
		/// edges used as separating axes.
		/// </summary>
		private static void GetPoints(Vector2[] p, Rect rect, float rotation)
		{
			p[0] = new Vector2(rect.xMin, rect.yMin);
			p[1] = new Vector2(rect.xMax, rect.yMin);
			p[2] = new Vector2(rect.xMax, rect.yMax);
			p[3] = new Vector2(rect.xMin, rect.yMax);
			if (rotation != 0f)
			{
				CollisionTester.RotatePoints(p, rect.center, rotation);
			}
		}

		private static void RotatePoint(ref Vector2 point, Vector2 origin, float angle)
		{
			point -= origin;
			CollisionTester.RotateDirection(ref point, angle);
			point += origin;
		}

		/// <summary>
		/// Rotates each point by the angle in degrees about origin. For example, (2,0) rotated by
		/// 90° about (1,0) becomes (1,1).
		/// </summary>
		private static void RotatePoints(Vector2[] point, Vector2 origin, float angle)
		{
			float sin = Mathf.Sin(Mathf.Deg2Rad * angle);
			float cos = Mathf.Cos(Mathf.Deg2Rad * angle);
			for (int i = 0; i < point.Length; i++)
			{
				point[i] -= origin;
				float x = cos * point[i].x - sin * point[i].y;
				float y = sin * point[i].x + cos * point[i].y;
				point[i].x = origin.x + x;
				point[i].y = origin.y + y;
			}
		}

		/// <summary>
		/// Rotates a vector about zero, so it suits directions and pushes. For example, (1,0) by
		/// 90° gives (0,1).
		/// </summary>
		private static void RotateDirection(ref Vector2 point, float angle)
		{
			float sin = Mathf.Sin(Mathf.Deg2Rad * angle);
			float cos = Mathf.Cos(Mathf.Deg2Rad * angle);
			float x = cos * point.x - sin * point.y;
			float y = sin * point.x + cos * point.y;
			point.x = x;
			point.y = y;
		}
	}
}

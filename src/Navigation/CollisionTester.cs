using System;
using UnityEngine;

namespace Navigation
{
	internal partial class CollisionTester
	{
		/// <summary>
		/// Extra push added to every evade vector so the shapes end up just apart instead of
		/// exactly touching.
		/// </summary>
		private const float EVADE_OFFSET = 0.0001f;

		/// <summary>
		/// Shared scratch buffers avoid allocation per test; the methods using them are not
		/// reentrant and not thread safe.
		/// </summary>
		private static Vector2[] box0 = new Vector2[4];

		private static Vector2[] box1 = new Vector2[4];

		private static Vector2[] satAxis = new Vector2[4];

		public static bool OverlapCircleCircle(Vector2 center0, float radius0, Vector2 center1, float radius1)
		{
			float num = center1.x - center0.x;
			float num2 = center1.y - center0.y;
			float num3 = num * num + num2 * num2;
			float num4 = radius0 + radius1;
			float num5 = num4 * num4;
			return num3 <= num5;
		}

		public static bool OverlapRectRect(Rect rect0, float rotation0, Rect rect1, float rotation1)
		{
			// With both rotations zero the plain axis-aligned check is enough and the corner
			// projection is skipped.
			if (rotation0 == 0f && rotation1 == 0f)
			{
				return rect0.xMin <= rect1.xMax && rect1.xMin <= rect0.xMax && rect0.yMin <= rect1.yMax && rect1.yMin <= rect0.yMax;
			}
			CollisionTester.GetPoints(CollisionTester.box0, rect0, rotation0);
			CollisionTester.GetPoints(CollisionTester.box1, rect1, rotation1);
			// Separating axis test: the edge directions of both boxes are the only axes needed;
			// they stay unnormalized because only the order of projections is compared.
			CollisionTester.satAxis[0] = CollisionTester.box0[1] - CollisionTester.box0[0];
			CollisionTester.satAxis[1] = CollisionTester.box0[3] - CollisionTester.box0[0];
			CollisionTester.satAxis[2] = CollisionTester.box1[1] - CollisionTester.box1[0];
			CollisionTester.satAxis[3] = CollisionTester.box1[3] - CollisionTester.box1[0];
			for (int i = 0; i < 4; i++)
			{
				float num = Vector2.Dot(CollisionTester.box0[0], CollisionTester.satAxis[i]);
				float num2 = num;
				float num3 = Vector2.Dot(CollisionTester.box1[0], CollisionTester.satAxis[i]);
				float num4 = num3;
				for (int j = 1; j < 4; j++)
				{
					float num5 = Vector2.Dot(CollisionTester.box0[j], CollisionTester.satAxis[i]);
					num = Mathf.Min(num, num5);
					num2 = Mathf.Max(num2, num5);
					num5 = Vector2.Dot(CollisionTester.box1[j], CollisionTester.satAxis[i]);
					num3 = Mathf.Min(num3, num5);
					num4 = Mathf.Max(num4, num5);
				}
				// A gap on any one axis proves the boxes are apart.
				if (num > num4 || num3 > num2)
				{
					return false;
				}
			}
			return true;
		}

		public static bool OverlapRectCircle(Rect rect, float rotation, Vector2 center, float radius)
		{
			// Rotates the circle centre into the rectangle's unrotated frame so an axis-aligned
			// distance test applies.
			if (rotation != 0f)
			{
				CollisionTester.RotatePoint(ref center, rect.center, -rotation);
			}
			float num = 0f;
			float num2 = 0f;
			if (center.x < rect.xMin)
			{
				num = center.x - rect.xMin;
				num2 += num * num;
			}
			else if (center.x > rect.xMax)
			{
				num = center.x - rect.xMax;
				num2 += num * num;
			}
			if (center.y < rect.yMin)
			{
				num = center.y - rect.yMin;
				num2 += num * num;
			}
			else if (center.y > rect.yMax)
			{
				num = center.y - rect.yMax;
				num2 += num * num;
			}
			// Squared distance from the centre to the nearest rectangle point, zero when the
			// centre is inside, compared without a square root.
			return num2 <= radius * radius;
		}

		public static Vector2 GetEvadeVectorCircleCircle(Vector2 center0, float radius0, Vector2 center1, float radius1)
		{
			Vector2 zero = Vector2.zero;
			float num = center1.x - center0.x;
			float num2 = center1.y - center0.y;
			float num3 = num * num + num2 * num2;
			// Coincident centres give no direction to push along, so a zero vector is returned.
			if (num3 != 0f)
			{
				float num4 = radius0 + radius1;
				float num5 = num4 * num4;
				if (num3 <= num5)
				{
					// Depth is the sum of radii minus the distance, e.g. radii 1 and 1 at distance
					// 1.5 give 0.5 plus the offset.
					float d = num4 - Mathf.Sqrt(num3);
					// Points from the second centre towards the first, so the first shape is
					// pushed away.
					zero.x = -num;
					zero.y = -num2;
					zero.Normalize();
					zero *= 0.0001f + d;
				}
			}
			return zero;
		}

		public static Vector2 GetEvadeVectorCircleRect(Vector2 center, float radius, Rect rect, float rotation)
		{
			if (rotation != 0f)
			{
				CollisionTester.RotatePoint(ref center, rect.center, -rotation);
			}
			Vector2 zero = Vector2.zero;
			Vector2 p;
			// GetClosestPoint is passed the original rotation after the centre was already rotated
			// into the rectangle's frame.
			if (!CollisionTester.GetClosestPoint(center, rect, rotation, out p))
			{
				zero.x = center.x - p.x;
				zero.y = center.y - p.y;
				float num = zero.x * zero.x + zero.y * zero.y;
				float num2 = radius * radius;
				if (num <= num2)
				{
					float d = radius - Mathf.Sqrt(num);
					zero.Normalize();
					zero *= 0.0001f + d;
				}
				else
				{
					zero = Vector2.zero;
				}
			}
			else
			{
				// Centre inside the rectangle: push out along the axis with the smaller offset
				// component, adding the radius so the whole circle clears.
				zero.x = p.x - center.x;
				zero.y = p.y - center.y;
				if (Mathf.Abs(zero.x) < Mathf.Abs(zero.y))
				{
					if (zero.x > 0f)
					{
						zero.x += 0.0001f + radius;
					}
					else
					{
						zero.x -= 0.0001f + radius;
					}
					zero.y = 0f;
				}
				else
				{
					zero.x = 0f;
					if (zero.y > 0f)
					{
						zero.y += 0.0001f + radius;
					}
					else
					{
						zero.y -= 0.0001f + radius;
					}
				}
			}
			if (rotation != 0f)
			{
				// The push was computed in the rectangle's frame and is turned back to world
				// orientation.
				CollisionTester.RotateDirection(ref zero, rotation);
			}
			return zero;
		}

		public static Vector2 GetEvadeVectorRectRect(Rect rect0, float rotation0, Rect rect1, float rotation1)
		{
			CollisionTester.GetPoints(CollisionTester.box0, rect0, rotation0);
			CollisionTester.GetPoints(CollisionTester.box1, rect1, rotation1);
			CollisionTester.satAxis[0] = CollisionTester.box0[1] - CollisionTester.box0[0];
			// Axes are normalized here because the overlap lengths are used as real distances.
			CollisionTester.satAxis[0].Normalize();
			CollisionTester.satAxis[1] = CollisionTester.box0[3] - CollisionTester.box0[0];
			CollisionTester.satAxis[1].Normalize();
			CollisionTester.satAxis[2] = CollisionTester.box1[1] - CollisionTester.box1[0];
			CollisionTester.satAxis[2].Normalize();
			CollisionTester.satAxis[3] = CollisionTester.box1[3] - CollisionTester.box1[0];
			CollisionTester.satAxis[3].Normalize();
			int result = -1;
			float num = 3.40282347E+38f;
			for (int i = 0; i < 4; i++)
			{
				float num2 = Vector2.Dot(CollisionTester.box0[0], CollisionTester.satAxis[i]);
				float num3 = num2;
				float num4 = Vector2.Dot(CollisionTester.box1[0], CollisionTester.satAxis[i]);
				float num5 = num4;
				for (int j = 1; j < 4; j++)
				{
					float num6 = Vector2.Dot(CollisionTester.box0[j], CollisionTester.satAxis[i]);
					num2 = Mathf.Min(num2, num6);
					num3 = Mathf.Max(num3, num6);
					num6 = Vector2.Dot(CollisionTester.box1[j], CollisionTester.satAxis[i]);
					num4 = Mathf.Min(num4, num6);
					num5 = Mathf.Max(num5, num6);
				}
				if (num2 > num5 || num4 > num3)
				{
					// A separating axis means no overlap.
					return Vector2.zero;
				}
				// Overlap on this axis is the smaller of the two one-sided intervals; the least
				// over all axes is the minimum push.
				float num7 = num5 - num2;
				float num8 = num3 - num4;
				float num9;
				if (num7 < num8)
				{
					num9 = num7;
				}
				else
				{
					num9 = num8;
				}
				if (num9 < num)
				{
					num = num9;
					result = i;
				}
			}
			if (result != -1)
			{
				Vector2 vector = CollisionTester.satAxis[result] * num;
				Vector2 vector2 = rect1.center - rect0.center;
				float num10 = Vector2.Dot(vector, vector2);
				// The push is flipped to point from rect0 towards rect1.
				if (num10 < 0f)
				{
					vector = -vector;
				}
				return vector;
			}
			return Vector2.zero;
		}

		private static Vector2[] GetPoints(Rect rect, float rotation)
		{
			Vector2[] array = new Vector2[4];
			CollisionTester.GetPoints(array, rect, rotation);
			return array;
		}

		private static void GetPoints(Vector2[] p, Rect rect, float rotation)
		{
			// Corners in order min-min, max-min, max-max, min-max, so indices 1 and 3 share an
			// edge with 0.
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

		private static void RotatePoints(Vector2[] point, Vector2 origin, float angle)
		{
			// Angles are in degrees; 0.017453292 converts them to radians.
			float num = Mathf.Sin(0.017453292f * angle);
			float num2 = Mathf.Cos(0.017453292f * angle);
			for (int i = 0; i < point.Length; i++)
			{
				point[i] -= origin;
				float num3 = num2 * point[i].x - num * point[i].y;
				float num4 = num * point[i].x + num2 * point[i].y;
				point[i].x = origin.x + num3;
				point[i].y = origin.y + num4;
			}
		}

		private static void RotateDirection(ref Vector2 point, float angle)
		{
			float num = Mathf.Sin(0.017453292f * angle);
			float num2 = Mathf.Cos(0.017453292f * angle);
			float num3 = num2 * point.x - num * point.y;
			float num4 = num * point.x + num2 * point.y;
			point.x = num3;
			point.y = num4;
		}
	}
}

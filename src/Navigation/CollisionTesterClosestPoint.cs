/*
 * For a center point and an axis-aligned rect, gives the clamped nearest point on the rect and
 * false when the center lies outside. When the center lies inside, it gives a corner and true.
 */
using UnityEngine;

namespace Navigation
{
	internal partial class CollisionTester
	{
		public static bool GetClosestPoint(Vector2 _center, Rect _rect, float _rotation, out Vector2 _p)
		{
			// Clamping leaves the point unchanged only when the center is inside or on the border;
			// any change means the center is outside.
			_p = new Vector2(Mathf.Clamp(_center.x, _rect.xMin, _rect.xMax), Mathf.Clamp(_center.y, _rect.yMin, _rect.yMax));
			if (_p.x != _center.x || _p.y != _center.y)
			{
				return false;
			}
			// Inside, x and y each take their nearer edge independently, with ties going to the
			// max side. A center at (1,3) in a rect from (0,0) to (4,10) gives the corner (0,0).
			_p.x = (_center.x - _rect.xMin < _rect.xMax - _center.x) ? _rect.xMin : _rect.xMax;
			_p.y = (_center.y - _rect.yMin < _rect.yMax - _center.y) ? _rect.yMin : _rect.yMax;
			return true;
		}
	}
}

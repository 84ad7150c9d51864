/*
 * Represents a 2D circle or rectangle collider on a transform, working in the XZ or XY plane
 * chosen by CollisionResolver.WP. The world rectangle, centre, radius and axis-aligned bounds come
 * from the transform position plus the local center and size. For STATIC shapes these values are
 * cached once they are computed while CollisionResolver.appIsPlaying is true. Overlap and evade
 * tests double-dispatch: the caller passes its own geometry to the other shape, which picks the
 * CollisionTester routine for the pair of types. ResetCollisionInfo clears the summed push and
 * records movement. CalculateEvadeVector adds one push per contact, and ResolveCollision moves the
 * transform by the total, so they need calling in that order for one pass.
 */
using Navigation;
using UnityEngine;

public class CollisionShape : MonoBehaviour
{
	private const float HALF_SQRT_2 = 0.70710677f;

	public CollisionShape.ShapeType shapeType;

	public CollisionShape.CollisionType collisionType;

	/// <summary>
	/// Rotation in degrees. The tests pass it only for RECT shapes, and only rotated rectangles use
	/// BoundingRect's corner rotation.
	/// </summary>
	public float rotation;

	public Vector2 center;

	/// <summary>
	/// For RECT this is the full width and height. For CIRCLE only size.x is read, as the radius.
	/// </summary>
	public Vector2 size;

	[HideInInspector]
	public ICollisionCallback callback;

	private bool collisionFlag;

	protected Transform trans;

	private Vector2 pos;

	/// <summary>
	/// These flags validate the WRect and Center caches. Only STATIC shapes reuse a cached value,
	/// and only one stored while the application was playing.
	/// </summary>
	private bool worldRectValid;

	private bool worldCenterValid;

	/// <summary>
	/// When set, CalculateRotatedRectSize returns the stored box instead of recomputing it from the
	/// transform.
	/// </summary>
	private bool freezeBoundingRect;

	private Rect worldRect = default(Rect);

	private Vector2 worldCenter = default(Vector2);

	private Rect boundingRect = default(Rect);

	private Vector2 evadeVector = Vector2.zero;

	public ushort colMaskActive { get; protected set; }

	public ushort colMaskPassive { get; protected set; }

	public virtual bool IsActive()
	{
		return true;
	}

	/// <summary>
	/// This is the transform position recorded by the last ResetCollisionInfo that saw a change.
	/// </summary>
	public Vector3 oldPosition { get; protected set; }

	public bool hasMoved { get; protected set; }

	public ShapeQuadTree CurrentNode { get; set; }

	/// <summary>
	/// trans stays null until Start runs, and WRect, Center, IsInside and ResetCollisionInfo all
	/// depend on it.
	/// </summary>
	protected void Start()
	{
		this.trans = base.transform;
	}

	public Rect WRect
	{
		get
		{
			// Non-STATIC shapes recompute on every read, so moving objects always report their
			// current place.
			if (this.collisionType != CollisionShape.CollisionType.STATIC || !this.worldRectValid)
			{
				if (CollisionResolver.WP == CollisionResolver.WorkPlane.XZ)
				{
					this.pos.x = this.trans.position.x + this.center.x;
					this.pos.y = this.trans.position.z + this.center.y;
				}
				else
				{
					this.pos.x = this.trans.position.x + this.center.x;
					this.pos.y = this.trans.position.y + this.center.y;
				}
				// A RECT is centred on pos: pos (10,4) with size (2,6) gives x 9, y 1, width 2,
				// height 6. A CIRCLE gets the square of side 2*size.x around pos.
				if (this.shapeType == CollisionShape.ShapeType.RECT)
				{
					this.worldRect.x = this.pos.x - 0.5f * this.size.x;
					this.worldRect.y = this.pos.y - 0.5f * this.size.y;
					this.worldRect.width = this.size.x;
					this.worldRect.height = this.size.y;
				}
				else
				{
					this.worldRect.x = this.pos.x - this.size.x;
					this.worldRect.y = this.pos.y - this.size.x;
					this.worldRect.width = 2f * this.size.x;
					this.worldRect.height = 2f * this.size.x;
				}
				this.worldRectValid = CollisionResolver.appIsPlaying;
			}
			return this.worldRect;
		}
	}

	public Vector2 Center
	{
		get
		{
			if (this.collisionType != CollisionShape.CollisionType.STATIC || !this.worldCenterValid)
			{
				if (CollisionResolver.WP == CollisionResolver.WorkPlane.XZ)
				{
					this.worldCenter.x = this.trans.position.x + this.center.x;
					this.worldCenter.y = this.trans.position.z + this.center.y;
				}
				else
				{
					this.worldCenter.x = this.trans.position.x + this.center.x;
					this.worldCenter.y = this.trans.position.y + this.center.y;
				}
				// For RECT, half the size is added: pos (10,4) and size (2,6) give (11,7).
				if (this.shapeType == CollisionShape.ShapeType.RECT)
				{
					this.worldCenter.x += 0.5f * this.size.x;
					this.worldCenter.y += 0.5f * this.size.y;
				}
				this.worldCenterValid = CollisionResolver.appIsPlaying;
			}
			return this.worldCenter;
		}
	}

	public float Radius
	{
		get
		{
			if (this.shapeType == CollisionShape.ShapeType.RECT)
			{
				// For a size of (2,6) this gives 0.7071 * 6 ≈ 4.24, half the diagonal of a 6 by 6
				// square.
				return CollisionShape.HALF_SQRT_2 * Mathf.Max(this.size.x, this.size.y);
			}
			return this.size.x;
		}
	}

	public Rect BoundingRect
	{
		get
		{
			// Rotated rectangles need the axis-aligned box around their rotated corners instead of
			// WRect.
			if (this.shapeType == CollisionShape.ShapeType.CIRCLE || this.rotation == 0f)
			{
				return this.WRect;
			}
			return this.CalculateRotatedRectSize();
		}
	}

	private Rect CalculateRotatedRectSize()
	{
		// The box is recomputed unless it is frozen. A frozen box that is still all zero is
		// computed anyway, so freezing early does not pin an empty box.
		if (!this.freezeBoundingRect || (this.boundingRect.width == 0f && this.boundingRect.height == 0f))
		{
			Rect rect = default(Rect);
			float sin = Mathf.Sin(Mathf.Deg2Rad * this.rotation);
			float cos = Mathf.Cos(Mathf.Deg2Rad * this.rotation);
			Vector2[] corners = new Vector2[4];
			corners[0] = new Vector2(-0.5f * this.size.x, -0.5f * this.size.y);
			corners[1] = new Vector2(0.5f * this.size.x, -0.5f * this.size.y);
			corners[2] = new Vector2(-0.5f * this.size.x, 0.5f * this.size.y);
			corners[3] = new Vector2(0.5f * this.size.x, 0.5f * this.size.y);
			// The loop rotates each local corner about the origin and keeps the extremes. For size
			// (2,2) at 45°, the corners land at about ±1.414 on each axis, so the box is 2.83
			// wide.
			for (int i = 0; i < corners.Length; i++)
			{
				float x = cos * corners[i].x - sin * corners[i].y;
				float y = sin * corners[i].x + cos * corners[i].y;
				if (i == 0)
				{
					rect.xMax = x;
					rect.xMin = x;
					rect.yMax = y;
					rect.yMin = y;
				}
				else
				{
					rect.xMin = Mathf.Min(rect.xMin, x);
					rect.yMin = Mathf.Min(rect.yMin, y);
					rect.xMax = Mathf.Max(rect.xMax, x);
					rect.yMax = Mathf.Max(rect.yMax, y);
				}
			}
			// trans is fetched here as well because FreezeBoundingRect can call this before Start.
			// The box is then shifted by the transform position plus center in the working plane.
			this.trans = base.transform;
			rect.x += this.trans.position.x + this.center.x;
			if (CollisionResolver.WP == CollisionResolver.WorkPlane.XZ)
			{
				rect.y += this.trans.position.z + this.center.y;
			}
			else
			{
				rect.y += this.trans.position.y + this.center.y;
			}
			this.boundingRect = rect;
		}
		return this.boundingRect;
	}

	/// <summary>
	/// Computes the box if it has a zero width or height, then pins it. Later BoundingRect reads
	/// skip the trigonometry and ignore movement.
	/// </summary>
	public void FreezeBoundingRect()
	{
		if (this.boundingRect.width == 0f || this.boundingRect.height == 0f)
		{
			this.freezeBoundingRect = false;
			this.CalculateRotatedRectSize();
		}
		this.freezeBoundingRect = true;
	}

	/// <summary>
	/// pos is a copy of the caller's Vector3, so the subtractions below do not change the caller's
	/// point.
	/// </summary>
	public bool IsInside(Vector3 pos)
	{
		if (this.shapeType == CollisionShape.ShapeType.RECT)
		{
			if (this.rotation == 0f)
			{
				pos.x -= this.trans.position.x + this.center.x;
				float localY;
				if (CollisionResolver.WP == CollisionResolver.WorkPlane.XZ)
				{
					pos.z -= this.trans.position.z + this.center.y;
					localY = pos.z;
				}
				else
				{
					pos.y -= this.trans.position.y + this.center.y;
					localY = pos.y;
				}
				// Unrotated rectangles are centred on the transform plus center point, as WRect;
				// rotated ones always return false.
				return Mathf.Abs(pos.x) <= 0.5f * this.size.x && Mathf.Abs(localY) <= 0.5f * this.size.y;
			}
		}
		else
		{
			float dx = pos.x - (this.trans.position.x + this.center.x);
			float dy;
			if (CollisionResolver.WP == CollisionResolver.WorkPlane.XZ)
			{
				dy = pos.z - (this.trans.position.z + this.center.y);
			}
			else
			{
				dy = pos.y - (this.trans.position.y + this.center.y);
			}
			// Circles use size.x as the radius, as Radius and WRect.
			return dx * dx + dy * dy <= this.size.x * this.size.x;
		}
		return false;
	}

	public void ResetCollisionInfo()
	{
		this.evadeVector = Vector2.zero;
		// The first call compares against oldPosition's default zero vector. A shape starting away
		// from the origin therefore reports hasMoved true once.
		if (this.trans.position != this.oldPosition)
		{
			this.oldPosition = this.trans.position;
			this.hasMoved = true;
		}
		else
		{
			this.hasMoved = false;
		}
	}

	public bool Overlap(CollisionShape shape)
	{
		bool result = false;
		// This shape's geometry goes to the other shape, which selects the CollisionTester routine
		// for its own type.
		if (this.shapeType == CollisionShape.ShapeType.RECT)
		{
			result = shape.OverlapRect(this.WRect, this.rotation);
		}
		else if (this.shapeType == CollisionShape.ShapeType.CIRCLE)
		{
			result = shape.OverlapCircle(this.Center, this.Radius);
		}
		return result;
	}

	private bool OverlapCircle(Vector2 center, float radius)
	{
		if (this.shapeType == CollisionShape.ShapeType.RECT)
		{
			return CollisionTester.OverlapRectCircle(this.WRect, this.rotation, center, radius);
		}
		if (this.shapeType == CollisionShape.ShapeType.CIRCLE)
		{
			return CollisionTester.OverlapCircleCircle(this.Center, this.Radius, center, radius);
		}
		return false;
	}

	private bool OverlapRect(Rect rect, float rotation)
	{
		if (this.shapeType == CollisionShape.ShapeType.RECT)
		{
			return CollisionTester.OverlapRectRect(this.WRect, this.rotation, rect, rotation);
		}
		if (this.shapeType == CollisionShape.ShapeType.CIRCLE)
		{
			return CollisionTester.OverlapRectCircle(rect, rotation, this.Center, this.Radius);
		}
		return false;
	}

	public void CalculateEvadeVector(CollisionShape shape)
	{
		Vector2 evade = new Vector2(0f, 0f);
		if (this.shapeType == CollisionShape.ShapeType.RECT)
		{
			evade = shape.CalculateEvadeVectorRect(this.WRect, this.rotation);
		}
		else if (this.shapeType == CollisionShape.ShapeType.CIRCLE)
		{
			evade = shape.CalculateEvadeVectorCircle(this.Center, this.Radius);
		}
		// With no callback the push is always summed. Otherwise OnEvade decides whether it counts.
		// Pushes from several contacts add up, so (0.3,0) and (0,-0.2) give (0.3,-0.2).
		if (this.callback == null || this.callback.OnEvade(shape, evade))
		{
			this.evadeVector += evade;
		}
		this.collisionFlag = true;
	}

	private Vector2 CalculateEvadeVectorRect(Rect rect, float rotation)
	{
		Vector2 result = Vector2.zero;
		if (this.shapeType == CollisionShape.ShapeType.RECT)
		{
			result = CollisionTester.GetEvadeVectorRectRect(this.WRect, this.rotation, rect, rotation);
		}
		else if (this.shapeType == CollisionShape.ShapeType.CIRCLE)
		{
			result = CollisionTester.GetEvadeVectorCircleRect(this.Center, this.Radius, rect, rotation);
		}
		return result;
	}

	private Vector2 CalculateEvadeVectorCircle(Vector3 center, float radius)
	{
		Vector2 result = Vector2.zero;
		if (this.shapeType == CollisionShape.ShapeType.RECT)
		{
			result = CollisionTester.GetEvadeVectorCircleRect(center, radius, this.WRect, this.rotation);
		}
		else if (this.shapeType == CollisionShape.ShapeType.CIRCLE)
		{
			result = CollisionTester.GetEvadeVectorCircleCircle(center, radius, this.Center, this.Radius);
		}
		return result;
	}

	public void ResolveCollision()
	{
		// A zero sum leaves the transform untouched and skips OnSetEvadePosition.
		if (this.evadeVector.x != 0f || this.evadeVector.y != 0f)
		{
			// The 2D push maps back to x plus either z or y, following WP. The callback may
			// replace the final position.
			Vector3 position = this.trans.position;
			position.x += this.evadeVector.x;
			if (CollisionResolver.WP == CollisionResolver.WorkPlane.XZ)
			{
				position.z += this.evadeVector.y;
			}
			else
			{
				position.y += this.evadeVector.y;
			}
			if (this.callback != null)
			{
				this.trans.position = this.callback.OnSetEvadePosition(position);
			}
			else
			{
				this.trans.position = position;
			}
		}
	}

	/// <summary>
	/// ShapeQuadTree uses this to test a circle against each stored shape.
	/// </summary>
	public bool Intersects(Vector2 center, float radius)
	{
		return this.OverlapCircle(center, radius);
	}

	public bool HasMoved
	{
		get
		{
			return this.hasMoved;
		}
	}

	/// <summary>
	/// Only STATIC changes behaviour in this class, by enabling the WRect and Center caches.
	/// </summary>
	public enum CollisionType
	{
		STATIC,
		DYNAMIC,
		FIXED
	}

	public enum ShapeType
	{
		CIRCLE,
		RECT
	}
}

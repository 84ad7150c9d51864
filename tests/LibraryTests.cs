/*
 * Checks library components under Host, which the tests reset, fill through scene builders, feed
 * touches and tilt, and step frame by frame. Scene resets Host, clears the shared log, routes
 * Host.log into it, registers the builder as scene 0 and boots. Steps must follow Scene, because
 * Steps fails the test if any logged line so far contains "Exception". Make builds a named object,
 * parents it, places it and adds one component. Receiver, Callback and Finished are small
 * recorders the tests inspect afterwards. Tests that need no frame loop call Host.Reset directly
 * and step at most once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class LibraryTests
{
	/// <summary>
	/// The log is static and shared by every test; Scene and the score test clear it before use.
	/// </summary>
	static StringBuilder log = new StringBuilder();

	static void Scene(Action _builder)
	{
		Host.Reset();
		log.Clear();
		Host.log = _line => log.AppendLine(_line);
		Host.RegisterScene(0, _builder);
		Host.Boot();
	}

	static void Steps(int _count)
	{
		for(int i = 0; i < _count; i++) {
			Host.Step();
		}
		// The check runs only after all steps, so an exception logged in any of them fails the
		// test.
		Assert.DoesNotContain("Exception", log.ToString());
	}

	static T Make<T>(string _name, Vector3 _position, Transform _parent = null) where T : Component
	{
		GameObject go = new GameObject(_name);
		// The parent is assigned before the position, so _position is applied after parenting
		// rather than being changed by it.
		go.transform.parent = _parent;
		go.transform.position = _position;
		return go.AddComponent<T>();
	}

	public class Receiver : MonoBehaviour
	{
		public List<TBComponent> got = new List<TBComponent>();
		/// <summary>
		/// These private handlers are not subscribed anywhere here. The tap test expects them to be
		/// reached by message dispatch and checks their call order.
		/// </summary>
		void OnTap(TBTap _tap) { got.Add(_tap); }
		void OnLongPress(TBLongPress _press) { got.Add(_press); }
	}

	public class Callback : ICollisionCallback
	{
		public List<CollisionShape> hits = new List<CollisionShape>();
		public List<Vector2> evades = new List<Vector2>();
		/// <summary>
		/// Awake registers this object with InitCollision. Both callbacks record their argument and
		/// return true, and the evade position passes through unchanged.
		/// </summary>
		void Awake() { InitCollision(this); }
		public override bool OnCollision(CollisionShape _collider) { hits.Add(_collider); return true; }
		public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector) { evades.Add(_evadeVector); return true; }
		public override Vector3 OnSetEvadePosition(Vector3 _newPosition) { return _newPosition; }
	}

	public class Finished : IAnimationCallback
	{
		public List<string> sets = new List<string>();
		public override void OnAnimationFinished(string _animation) { sets.Add(_animation); }
	}

	[Fact]
	public void AnimationQueueReportsAFinishOnceAndPassesOverWhatIsMissing()
	{
		AnimationQueue queue = null;
		Finished finished = null;
		// Each name gets a 0.1 s clip and a set holding one instance of weight 1.
		Scene(() => {
			queue = Make<AnimationQueue>("model", Vector3.zero);
			finished = queue.gameObject.AddComponent<Finished>();
			foreach(string name in new string[] { "hit", "idle" }) {
				queue.animation.AddClip(new AnimationClip(name, 0.1f), name);
				AnimationInstance instance = new AnimationInstance();
				instance.animName = name;
				instance.weight = 1;
				queue.anims.Add(new AnimationSet(name, new AnimationInstance[] { instance }));
			}
			queue.SetCallback(finished);
		});
		queue.AddAnimation("hit", false);
		// Twenty steps outlast the short "hit" clip, and the finish must be reported exactly once.
		Steps(20);
		Assert.Equal(new[] { "hit" }, finished.sets);
		// "none" has no set. The queue must pass over it to "idle", and stop plus skip must then
		// leave nothing playing.
		queue.AddAnimation("none", true);
		queue.AddAnimation("idle", true);
		Steps(2);
		queue.StopAnimation();
		queue.SkipAnimation();
		Assert.Null(queue.animation.playing);
	}

	[Fact]
	public void TapAndLongPressRaiseEventAndSendMessage()
	{
		Host.Reset();
		GameObject go = new GameObject("gesture");
		Receiver receiver = go.AddComponent<Receiver>();
		TBTap tap = go.AddComponent<TBTap>();
		TBLongPress press = go.AddComponent<TBLongPress>();
		string seen = "";
		// The handlers record the finger index and one coordinate, so a swapped or dropped
		// argument shows up in the string.
		tap.OnTap += _sender => seen += "tap " + _sender.FingerIndex + " " + _sender.FingerPos.x + ";";
		press.OnLongPress += _sender => seen += "press " + _sender.FingerIndex + " " + _sender.FingerPos.y + ";";
		Assert.True(tap.RaiseTap(1, new Vector2(10f, 20f)));
		Assert.True(press.RaiseLongPress(2, new Vector2(30f, 40f)));
		Assert.Equal("tap 1 10;press 2 40;", seen);
		Assert.Equal(new TBComponent[] { tap, press }, receiver.got);
	}

	[Fact]
	public void MoveToFingerMovesObjectToTouchWorldPoint()
	{
		MoveToFinger mover = null;
		Scene(() => {
			Make<FingerGestures>("gestures", Vector3.zero);
			// The camera is 10 units behind the plane z = 0, which is why depth 10 is used when
			// the expected world point is computed.
			Make<Camera>("camera", new Vector3(0f, 0f, -10f));
			mover = Make<MoveToFinger>("mover", new Vector3(0f, 0f, 0f));
		});
		Steps(1);
		Host.SetTouch(0, TouchPhase.Began, new Vector2(768f, 384f));
		Steps(1);
		Vector3 expected = Camera.main.ScreenToWorldPoint(new Vector3(768f, 384f, 10f));
		// A sizeable expected x ensures that the mover really moved from its start at the origin.
		Assert.True(expected.x > 1f);
		Assert.Equal(expected.x, mover.transform.position.x, 3);
		Assert.Equal(0f, mover.transform.position.y, 3);
		Assert.Equal(0f, mover.transform.position.z, 3);
	}

	[Fact]
	public void GliderMovesAlongXWithTilt()
	{
		Glider glider = null;
		Scene(() => {
			glider = Make<Glider>("glider", new Vector3(1f, 2f, 0f));
			glider.speed = 2f;
		});
		// A y tilt of 0.5 with speed 2 moves x from 1 to -2 over three steps, one unit per step,
		// while y stays at 2.
		Host.SetAcceleration(new Vector3(0f, 0.5f, 0f));
		Steps(3);
		Assert.Equal(-2f, glider.transform.position.x, 4);
		Assert.Equal(2f, glider.transform.position.y, 4);
	}

	[Fact]
	public void CombinedParticlePlayerSwitchesChildEmitters()
	{
		CombinedParticlePlayer player = null;
		ParticleEmitter[] emitters = new ParticleEmitter[2];
		Scene(() => {
			player = Make<CombinedParticlePlayer>("player", Vector3.zero);
			player.oneShot = false;
			emitters[0] = Make<ParticleEmitter>("a", Vector3.zero, player.transform);
			// The second emitter is a grandchild, so the player must reach nested emitters, not
			// only direct children.
			emitters[1] = Make<ParticleEmitter>("b", Vector3.zero, emitters[0].transform);
		});
		Steps(1);
		Assert.All(emitters, _e => Assert.False(_e.emit));
		player.Emit();
		Assert.All(emitters, _e => Assert.True(_e.emit));
		player.Stop();
		Assert.All(emitters, _e => Assert.False(_e.emit));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ParticleInstanceAutoDestroyWaitsForParticles(bool _strokeMode)
	{
		GameObject go = null;
		Scene(() => {
			go = new GameObject("burst");
			ParticleSystem ps = go.AddComponent<ParticleSystem>();
			ps.duration = 0.2f;
			ps.startLifetime = 0.6f;
			go.AddComponent<ParticleInstanceAutoDestroy>().strokeMode = _strokeMode;
		});
		// The object must survive the first 20 steps and be gone within the next 40, whichever
		// strokeMode is used.
		Steps(20);
		Assert.True(go != null);
		Steps(40);
		Assert.True(go == null);
	}

	[Fact]
	public void DeleteWhenEmptyGoesWithLastChild()
	{
		GameObject parent = null, child = null;
		Scene(() => {
			parent = Make<DeleteWhenEmpty>("parent", Vector3.zero).gameObject;
			child = new GameObject("child");
			child.transform.parent = parent.transform;
		});
		Steps(3);
		Assert.True(parent != null);
		// After the last child is destroyed, two steps are enough for the parent to go.
		UnityEngine.Object.Destroy(child);
		Steps(2);
		Assert.True(parent == null);
	}

	[Fact]
	public void ResolverPushesDynamicCircleOutOfStaticRects()
	{
		GameObject level = null;
		CollisionResolver resolver = null;
		Callback callback = null;
		List<CollisionShape> tiles = new List<CollisionShape>();
		Scene(() => {
			resolver = Make<CollisionResolver>("resolver", Vector3.zero);
			level = new GameObject("level");
			// The tiles are 2 wide and 1 high, centered at x = 2i. The ball at x 18 sits over tile
			// 9, which spans 17 to 19 and has its top at 0.5.
			for(int i = 0; i < 12; i++) {
				CollisionShape tile = Make<CollisionShape>("tile" + i, new Vector3(2f * i, 0f, 0f), level.transform);
				tile.shapeType = CollisionShape.ShapeType.RECT;
				tile.collisionType = CollisionShape.CollisionType.STATIC;
				tile.size = new Vector2(2f, 1f);
				tiles.Add(tile);
			}
			CollisionObject ball = Make<CollisionObject>("ball", new Vector3(18f, 0.8f, 0f));
			ball.objectType = CollisionObject.ObjectType.PLAYER;
			ball.shapeType = CollisionShape.ShapeType.CIRCLE;
			ball.collisionType = CollisionShape.CollisionType.DYNAMIC;
			ball.size = new Vector2(0.5f, 0f);
			callback = ball.gameObject.AddComponent<Callback>();
		});
		Steps(1);
		Assert.NotNull(resolver.CollectStaticCollisionShapes(level));
		// The dynamic shape is passed as the ball's CollisionObject component, cast to
		// CollisionShape.
		resolver.AddDynamicCollisionShape((CollisionShape)callback.GetComponent(typeof(CollisionObject)));
		resolver.ResolveCollisions();
		Assert.Equal(new[] { tiles[9] }, callback.hits.Distinct());
		Assert.Single(callback.evades);
		Assert.Equal(18f, callback.transform.position.x, 4);
		// A circle of radius 0.5 at y 0.8 overlaps the top at 0.5. It is pushed up to 0.5 + 0.5 +
		// 0.0001 = 1.0001, with x unchanged.
		Assert.Equal(1.0001f, callback.transform.position.y, 4);
		// The first rect spans x 9.5 to 10.5, inside tile 5 (9 to 11), and meets it in y. The rect
		// at y 3 is above every tile.
		Assert.True(resolver.IntersectWithStaticTree(new Rect(9.5f, 0f, 1f, 1f), 0f));
		Assert.False(resolver.IntersectWithStaticTree(new Rect(9.5f, 3f, 1f, 1f), 0f));
	}

	[Fact]
	public void ToolFunctionsFindComponentsInHierarchy()
	{
		Host.Reset();
		ParticleSystem root = Make<ParticleSystem>("root", Vector3.zero);
		ParticleEmitter a = Make<ParticleEmitter>("a", Vector3.zero, root.transform);
		ParticleEmitter b = Make<ParticleEmitter>("b", Vector3.zero, a.transform);
		ParticleEmitter c = Make<ParticleEmitter>("c", Vector3.zero);
		// Children are found through nested levels, in hierarchy order. The unparented c is left
		// out.
		Assert.Equal(new[] { a, b }, ToolFunctions.CollectChildObjects<ParticleEmitter>(root.gameObject));
		Assert.Same(c, ToolFunctions.FindComponent<ParticleEmitter>("c"));
		Assert.Null(ToolFunctions.FindComponent<ParticleEmitter>("none"));
		// The overload taking a component searches only under it, so c, which lies outside root,
		// gives null.
		Assert.Same(b, ToolFunctions.FindComponent<ParticleEmitter>(root, "b"));
		Assert.Null(ToolFunctions.FindComponent<ParticleEmitter>(root, "c"));
		Assert.Same(root, ToolFunctions.FindParentComponent<ParticleSystem>(b.transform));
		Assert.Null(ToolFunctions.FindParentComponent<ParticleSystem>(c.transform));
	}

	[Fact]
	public void MergeRectEnclosesBoth()
	{
		Rect rect = new Rect(0f, 0f, 2f, 2f);
		// Worked example: min x 0, min y -1, max x 6, max y 2 give width 6 and height 3.
		ToolFunctions.MergeRect(ref rect, new Rect(5f, -1f, 1f, 1f));
		Assert.Equal(new Rect(0f, -1f, 6f, 3f), rect);
	}

	[Theory]
	[InlineData(1f, 1f, 2f, 2f, true, true)]
	[InlineData(5f, 5f, 10f, 10f, true, false)]
	[InlineData(10f, 0f, 5f, 5f, true, false)]
	[InlineData(20f, 20f, 1f, 1f, false, false)]
	public void RectIntersectsAndContains(float _x, float _y, float _width, float _height, bool _intersects, bool _contains)
	{
		// Contains(inner, outer) asks whether inner lies in outer. A rect that only shares the
		// edge x = 10 still counts as intersecting.
		Rect inner = new Rect(_x, _y, _width, _height), outer = new Rect(0f, 0f, 10f, 10f);
		Assert.Equal(_intersects, ToolFunctions.Intersects(inner, outer));
		Assert.Equal(_intersects, ToolFunctions.Intersects(outer, inner));
		Assert.Equal(_contains, ToolFunctions.Contains(inner, outer));
		Assert.False(ToolFunctions.Contains(outer, inner));
	}

	[Theory]
	[InlineData(0f, -10f, true, 8f)]
	[InlineData(0f, 0f, true, 0f)]
	[InlineData(0f, 10f, false, -1f)]
	[InlineData(5f, -10f, false, -1f)]
	public void RaySphereIntersectionDistance(float _y, float _z, bool _hit, float _distance)
	{
		float distance;
		// The ray points along +z at a sphere of radius 2 at the origin. From z -10 it hits at 10
		// - 2 = 8, so the direction's length of 3 does not scale the distance. From inside the
		// sphere the distance is 0, and a miss yields -1.
		Assert.Equal(_hit, ToolFunctions.RaySphereIntersection(new Ray(new Vector3(0f, _y, _z), new Vector3(0f, 0f, 3f)), Vector3.zero, 2f, out distance));
		Assert.Equal(_distance, distance, 4);
	}

	[Theory]
	[InlineData(1f, 5f, -0.5001f, 5f)]
	[InlineData(5f, 9.2f, 5f, 10.5001f)]
	[InlineData(-0.3f, 5f, -0.5001f, 5f)]
	public void CircleIsPushedOutOfRect(float _x, float _y, float _expectedX, float _expectedY)
	{
		Host.Reset();
		// The rect is 10 by 10, centered at (5, 5), so it spans 0 to 10. The circle has radius
		// 0.5.
		CollisionShape rect = Make<CollisionShape>("rect", new Vector3(5f, 5f, 0f));
		rect.shapeType = CollisionShape.ShapeType.RECT;
		rect.size = new Vector2(10f, 10f);
		CollisionShape circle = Make<CollisionShape>("circle", new Vector3(_x, _y, 0f));
		circle.shapeType = CollisionShape.ShapeType.CIRCLE;
		circle.collisionType = CollisionShape.CollisionType.DYNAMIC;
		circle.size = new Vector2(0.5f, 0f);
		Host.Step();
		Assert.True(circle.Overlap(rect));
		circle.CalculateEvadeVector(rect);
		circle.ResolveCollision();
		// The push goes out through the nearest edge plus 0.0001. From x 1 that edge is x 0,
		// giving 0 - 0.5 - 0.0001 = -0.5001. From y 9.2 it is y 10, giving 10.5001.
		Assert.Equal(_expectedX, circle.transform.position.x, 4);
		Assert.Equal(_expectedY, circle.transform.position.y, 4);
	}

	[Fact]
	public void ShapeIsInsideItsWorldRect()
	{
		Host.Reset();
		CollisionShape rect = Make<CollisionShape>("rect", new Vector3(5f, 5f, 0f));
		rect.shapeType = CollisionShape.ShapeType.RECT;
		rect.size = new Vector2(4f, 2f);
		CollisionShape circle = Make<CollisionShape>("circle", Vector3.zero);
		circle.shapeType = CollisionShape.ShapeType.CIRCLE;
		circle.size = new Vector2(2f, 0f);
		Host.Step();
		// The 4 by 2 rect at (5, 5) spans x 3 to 7 and y 4 to 6. The circle has radius 2, so (1.5,
		// 1.5), at about 2.12 from its center, lies outside it.
		Assert.True(rect.IsInside(new Vector3(3.5f, 4.5f, 0f)));
		Assert.False(rect.IsInside(new Vector3(6f, 6.5f, 0f)));
		Assert.True(circle.IsInside(new Vector3(1.5f, 0f, 0f)));
		Assert.False(circle.IsInside(new Vector3(1.5f, 1.5f, 0f)));
	}

	[Theory]
	[InlineData(2.9f, 0f)]
	[InlineData(2.5f, 0.2071f)]
	public void RotatedRectIsPushedOnlyWhenOverlapping(float _center, float _push)
	{
		Host.Reset();
		// Rotated 45°, the 2 by 2 square's lower-left face lies on x + y = 2c - √2. The other
		// square's corner (2, 2) touches that face only when c is below about 2.707.
		CollisionShape rect = Make<CollisionShape>("rect", new Vector3(_center, _center, 0f));
		rect.shapeType = CollisionShape.ShapeType.RECT;
		rect.collisionType = CollisionShape.CollisionType.DYNAMIC;
		rect.rotation = 45f;
		rect.size = new Vector2(2f, 2f);
		CollisionShape other = Make<CollisionShape>("other", new Vector3(1f, 1f, 0f));
		other.shapeType = CollisionShape.ShapeType.RECT;
		other.size = new Vector2(2f, 2f);
		Host.Step();
		Assert.Equal(_push != 0f, rect.Overlap(other));
		rect.CalculateEvadeVector(other);
		rect.ResolveCollision();
		// At c 2.5 the overlap along the face normal is (√2 - 1)/√2. Pushing along that normal
		// gives an x part of (√2 - 1)/2 ≈ 0.2071.
		Assert.Equal(_center + _push, rect.transform.position.x, 3);
	}

	[Fact]
	public void Rc4DecryptGivesBackClearText()
	{
		string text = "Erste Zeile\nzweite Zeile\r\nÄÖÜ ß € 日本";
		RC4Engine encoder = new RC4Engine("geheim");
		encoder.InClearText = text;
		encoder.Encrypt();
		Assert.NotEqual(text, encoder.CryptedText);
		// Ciphertext length is compared in chars with the clear text. A fresh engine with the same
		// key must restore the text exactly, including non-ASCII characters.
		Assert.Equal(text.Length, encoder.CryptedText.Length);
		RC4Engine decoder = new RC4Engine("geheim");
		decoder.CryptedText = encoder.CryptedText;
		decoder.Decrypt();
		Assert.Equal(text, decoder.InClearText);
	}

	[Fact]
	public void SectionScoreKeepsBestHundredHighestFirst()
	{
		log.Clear();
		Host.log = _line => log.AppendLine(_line);
		Start.Boot(Path.Combine(Path.GetTempPath(), "castle-lib-" + Guid.NewGuid().ToString("N")), "http://127.0.0.1:1/", 1);
		Steps(5);
		List<int> all = Game.GetSectionHighscore(0).Select(_e => _e.points).ToList();
		for(int i = 0; i < 120; i++) {
			// Since 37 and 120 share no factor, i from 0 to 119 yields each of 0 to 119 exactly
			// once, scaled to 0 to 1190. For example, i = 4 gives 148 % 120 = 28, which becomes
			// 280.
			int points = (i * 37) % 120 * 10;
			all.Add(points);
			Game.AddSectionScore(0, "p" + i, points);
		}
		List<HighscoreEntry> table = Game.GetSectionHighscore(0);
		Assert.Equal(100, table.Count);
		// The table must keep only the best 100 of the stored and added scores, highest first,
		// with the top score also shown as the text "1190".
		Assert.Equal(all.OrderByDescending(_p => _p).Take(100), table.Select(_e => _e.points));
		Assert.Equal("1190", table[0].sPoints);
	}
}

/*
 * Checks the physics layer on one level object that carries the world, a loading manager, the
 * state manager and the synchronizer. Each test adds bodies through Add, calls Simulate, runs
 * engine frames and then checks body motion, raycast hits, trigger events or ignored pairs. Bodies
 * are added before Simulate, which runs two frames, switches the state manager into simulation
 * mode and asserts that the synchronizer is then running.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PhysicsTests : EngineTest
	{
		readonly FarseerWorld world;
		/// <summary>
		/// The tests read sync.running to confirm that simulation started, and sync.steps to count
		/// physics steps and to stamp trigger events.
		/// </summary>
		readonly PhysicsSynchronizer sync;
		readonly LevelStateManager states;

		public PhysicsTests()
		{
			var level = new GameObject("Level");
			world = level.AddComponent<FarseerWorld>();
			level.AddComponent<LoadingManager>();
			states = level.AddComponent<LevelStateManager>();
			sync = level.AddComponent<PhysicsSynchronizer>();
		}

		// A body object as a level holds it: the rigidbody and one collider, fields set before it wakes.
		static T Add<T>(string name, Vector2 at, BodyType type, string layer = "Default", bool trigger = false, bool ignoreGravity = false) where T : FarseerCollider
		{
			var go = new GameObject(name);
			// Deactivating first holds back the components' wake callbacks until the object is
			// reactivated at the end, so bodyType, ignoreGravity and isTrigger are already set
			// when those callbacks run.
			go.SetActive(false);
			// The layer name has to exist; Unity's NameToLayer gives -1 for an unknown name.
			go.layer = LayerMask.NameToLayer(layer);
			go.transform.position = at;
			var rb = go.AddComponent<FarseerRigidbody>();
			rb.bodyType = type;
			rb.ignoreGravity = ignoreGravity;
			var collider = go.AddComponent<T>();
			collider.isTrigger = trigger;
			go.SetActive(true);
			return collider;
		}

		void Simulate()
		{
			// The two frames let the newly added objects start before the switch to simulation
			// mode.
			EngineHost.RunFrames(2);
			states.SimulationMode(true);
			Assert.True(sync.running);
		}

		[Fact]
		public void DynamicBodyFallsStaticStaysAndBuildModePutsItBack()
		{
			var ball = Add<FarseerCircleCollider>("Ball", new Vector2(0f, 10f), BodyType.Dynamic).farseerRigidbody;
			var ground = Add<FarseerBoxCollider>("Ground", Vector2.zero, BodyType.Static).farseerRigidbody;
			Simulate();
			EngineHost.RunFrames(30);

			// Thirty frames have to yield at least twenty synchronizer steps.
			Assert.True(sync.steps >= 20);
			Assert.True(ball.velocity.y < -2f);
			Assert.True(ball.transform.position.y < 9.5f);
			// The transform follows the body's position to four decimals, so the synchronizer
			// copies body motion onto the transform.
			Assert.Equal(ball.position.y, ball.transform.position.y, 4);
			Assert.Equal(Vector2.zero, ground.position);
			Assert.Equal(Vector3.zero, ground.transform.position);

			// Going back to build mode puts the ball at its start point (0, 10), on both the
			// transform and the body, within ten frames.
			states.BuildMode(true);
			EngineHost.RunFrames(10);
			Assert.True(ball.transform.position == new Vector3(0f, 10f, 0f));
			Assert.True(ball.position == new Vector2(0f, 10f));
		}

		[Fact]
		public void RaycastHitsNearestColliderOfTheMask()
		{
			var far = Add<FarseerBoxCollider>("B far", new Vector2(6f, 0f), BodyType.Static);
			var near = Add<FarseerBoxCollider>("A near", new Vector2(3f, 0f), BodyType.Static, "Vehicle");
			Simulate();

			FarseerRaycastHit hit;
			Assert.True(world.Raycast(Vector2.zero, Vector2.right, out hit, 10f, Category.All));
			Assert.Same(near.fixture, hit.fixture);
			// The near box is centred at x = 3 and is hit on its face at x = 2.5, which gives a
			// distance of 2.5 and a normal pointing back toward the origin.
			Assert.Equal(2.5f, hit.distance, 4);
			Assert.True(hit.normal == Vector2.left);
			Assert.True(hit.point == new Vector2(2.5f, 0f));

			// The mask for layer 0 skips the near box on the Vehicle layer, so the ray reaches the
			// far box's face at 6 - 0.5 = 5.5.
			Assert.True(world.Raycast(Vector2.zero, Vector2.right, out hit, 10f, FarseerCollider.GetCategoryForLayer(0)));
			Assert.Same(far.fixture, hit.fixture);
			Assert.Equal(5.5f, hit.distance, 4);

			// The Water mask matches neither box.
			Assert.False(world.Raycast(Vector2.zero, Vector2.right, out hit, 10f, FarseerCollider.GetCategoryForLayer(LayerMask.NameToLayer("Water"))));
			// A ray 2 long ends before the nearest face at 2.5.
			Assert.False(world.Raycast(Vector2.zero, Vector2.right, out hit, 2f, Category.All));
		}

		[Fact]
		public void TriggerReportsEnterOnceAndExitAsAColliderPassesThrough()
		{
			var gate = Add<FarseerBoxCollider>("Gate", Vector2.zero, BodyType.Static, trigger: true);
			var mover = Add<FarseerCircleCollider>("Mover", new Vector2(-2f, 0f), BodyType.Dynamic, ignoreGravity: true);
			// A second trigger overlaps the gate. The event count of two shows that its
			// OnCollision handler never runs, even though the mover crosses it.
			var otherTrigger = Add<FarseerBoxCollider>("Zone", Vector2.zero, BodyType.Dynamic, trigger: true, ignoreGravity: true);
			var events = new List<string>();
			gate.OnTriggerEntered += (a, b, contact) => events.Add("enter " + sync.steps);
			otherTrigger.OnCollision += (Fixture a, Fixture b, FarseerPhysics.Dynamics.Contacts.Contact c, ref ReturnBool enabled) => events.Add("zone");
			gate.OnTriggerExited += (a, b) => events.Add("exit " + sync.steps);
			Simulate();
			// The velocity is set after the switch to simulation, and the mover starts from x = -2
			// at 10 units per second.
			mover.farseerRigidbody.velocity = new Vector2(10f, 0f);

			EngineHost.RunFrames(30);
			Assert.Equal(2, events.Count);
			Assert.StartsWith("enter", events[0]);
			Assert.StartsWith("exit", events[1]);
			int enter = int.Parse(events[0].Split(' ')[1]), exit = int.Parse(events[1].Split(' ')[1]);
			// Enter is reported once and exit once, and the overlap lasts nine to eleven
			// synchronizer steps.
			Assert.InRange(exit - enter, 9, 11);
			// The mover ends past x = 1.5, so the trigger did not stop it.
			Assert.True(mover.farseerRigidbody.position.x > 1.5f);
		}

		[Fact]
		public void IgnoreCollisionSuppressesThePairUntilLifted()
		{
			var crate = Add<FarseerBoxCollider>("Crate", Vector2.zero, BodyType.Dynamic, ignoreGravity: true);
			var wall = Add<FarseerBoxCollider>("Wall", new Vector2(0.5f, 0f), BodyType.Static);
			int hits = 0;
			crate.farseerRigidbody.OnCollision += (Fixture a, Fixture b, FarseerPhysics.Dynamics.Contacts.Contact c, ref ReturnBool enabled) => hits++;
			Simulate();

			// The crate at x = 0 and the wall at x = 0.5 overlap from the start. While the pair is
			// ignored, the rigidbody's OnCollision handler never runs.
			world.IgnoreCollision(crate, wall, true);
			EngineHost.RunFrames(10);
			Assert.Equal(0, hits);

			// The pair is lifted with its arguments in reversed order, and the handler then runs
			// once over the ten frames.
			world.IgnoreCollision(wall, crate, false);
			EngineHost.RunFrames(10);
			Assert.Equal(1, hits);
		}
	}
}

/*
 * Exercises the gameplay kit on the simulated host: mounts that hold items by their handles with
 * an Inventory listing them, a sensor that lists interactions its sphere reaches, surface helpers
 * on box, sphere and capsule colliders, grindable and climbable edges, and rigidbody actions.
 * Objects are wired while inactive where start-up must see the finished setup, then one Host.Step
 * runs it.
 */
using GardeVik;
using GardeVik.Actions;
using GardeVik.Edges;
using GardeVik.Interactions;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Mounts, sensors and colliders, body actions.</summary>
	public class KitPlayTests : World
	{
		static Mount NewMount(string name, GameObject root, Vector3 position, float turn)
		{
			var mount = new GameObject(name).AddComponent<Mount>();
			mount.transform.SetParent(root.transform, false);
			mount.transform.localPosition = position;
			mount.transform.localRotation = Quaternion.Euler(0, turn, 0);
			return mount;
		}

		/// <summary>An item with its handle below it, turned; built inactive as a scene holds it.</summary>
		static Item NewItem(string name, Transform parent)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(parent, false);
			// The handle sits half a unit below and is rolled 90°, so aligning it with a mount
			// visibly moves and turns the item.
			var handle = new GameObject("Handle").AddComponent<Handle>();
			handle.transform.SetParent(go.transform, false);
			handle.transform.localPosition = new Vector3(0, -0.5f, 0);
			handle.transform.localRotation = Quaternion.Euler(0, 0, 90);
			var item = go.AddComponent<Item>();
			go.SetActive(true);
			return item;
		}

		[Fact]
		public void MountsHoldItemsByTheirHandlesAndTheInventoryTracksThem()
		{
			var player = new GameObject("Player");
			// The player stays inactive until mounts, the sword and the tracked mounts are set, so
			// start-up sees them all.
			player.SetActive(false);
			Mount hand = NewMount("Hand", player, new Vector3(1, 0, 0), 30);
			Mount belt = NewMount("Belt", player, new Vector3(0, -1, 0), 0);
			Item sword = NewItem("Sword", hand.transform);
			var inventory = player.AddComponent<Inventory>();
			// EquippedItems follows this order of mounts, which is why the swap below lists sword
			// before axe.
			inventory.TrackedMounts = new[] { hand, belt };
			int mounted = 0, unmounted = 0;
			sword.OnMounted.AddListener(() => mounted++);
			sword.OnUnmounted.AddListener(() => unmounted++);
			player.SetActive(true);
			Host.Step();

			// Start holds the child item: its handle sits on the mount, turned as the mount
			Assert.Same(sword, hand.Holding);
			Assert.Same(hand, sword.MountedTo);
			Assert.Equal(1, mounted);
			Near(hand.transform.position, sword.Handle.transform.position);
			Assert.True(hand.transform.rotation == sword.Handle.transform.rotation);
			Assert.Same(sword, hand.HoldingAs<Item>());
			Assert.True(hand.HoldingIs<Item>());
			Assert.False(belt.HoldingIs<Mountable>());
			Assert.Equal(new[] { sword }, inventory.EquippedItems);

			// A new holding releases the earlier one
			Item axe = NewItem("Axe", null);
			hand.Holding = axe;
			Assert.Null(sword.MountedTo);
			Assert.False(sword.IsMounted);
			Assert.Equal(1, unmounted);
			// Unmounting also detaches the sword from the hand, leaving it without a parent.
			Assert.Null(sword.transform.parent);
			Assert.Equal(new[] { axe }, inventory.EquippedItems);

			belt.Holding = sword;
			// Swap exchanges what two mounts hold and moves each item's handle onto its new mount.
			hand.Swap(belt);
			Assert.Same(sword, hand.Holding);
			Assert.Same(axe, belt.Holding);
			Near(belt.transform.position, axe.Handle.transform.position);
			Assert.Equal(new[] { sword, axe }, inventory.EquippedItems);
		}

		[Fact]
		public void StoringTakesAnItemOffItsMountAndItemsMountFromTheirOwnSide()
		{
			var player = new GameObject("Player");
			player.SetActive(false);
			Mount back = NewMount("Back", player, new Vector3(0, 1, -1), 0);
			Mount belt = NewMount("Belt", player, new Vector3(0, -1, 0), 0);
			Item sword = NewItem("Sword", back.transform);
			var inventory = player.AddComponent<Inventory>();
			inventory.TrackedMounts = new[] { back, belt };
			int backHolds = 0, beltHolds = 0, unmounted = 0;
			// OnHold is a plain C# event, counted per mount so each hold shows as one call.
			back.OnHold += m => backHolds++;
			belt.OnHold += m => beltHolds++;
			sword.OnUnmounted.AddListener(() => unmounted++);
			player.SetActive(true);
			Host.Step();
			Assert.Equal(1, backHolds);

			// Store unmounts the item, fires OnUnmounted, moves it from EquippedItems to Items and
			// deactivates it.
			inventory.Store(sword);
			Assert.Null(back.Holding);
			Assert.Null(sword.MountedTo);
			Assert.Equal(1, unmounted);
			Assert.Empty(inventory.EquippedItems);
			Assert.Equal(new[] { sword }, inventory.Items);
			Assert.False(sword.gameObject.activeInHierarchy);

			// Back on the same mount, which now lets it go
			inventory.Equip(sword, back);
			Assert.Empty(inventory.Items);
			Assert.True(sword.gameObject.activeInHierarchy);
			Assert.Same(sword, back.Holding);
			Near(back.transform.position, sword.Handle.transform.position);
			// Equipping reactivates the sword, removes it from Items and fires the back mount's
			// OnHold a second time.
			Assert.Equal(2, backHolds);
			Assert.Equal(new[] { sword }, inventory.EquippedItems);

			Item dagger = NewItem("Dagger", null);
			// Setting MountedTo from the item's side also makes the belt hold it and fires the
			// belt's OnHold.
			dagger.MountedTo = belt;
			Assert.Same(dagger, belt.Holding);
			Assert.Equal(1, beltHolds);
			Assert.Equal(new[] { sword, dagger }, inventory.EquippedItems);
		}

		static T Placed<T>(string name, Vector3 position, params System.Type[] colliders) where T : Component
		{
			var go = new GameObject(name, colliders);
			go.transform.position = position;
			return go.AddComponent<T>();
		}

		[Fact]
		public void SensorListsWhatItsSphereTouchesAndInteractionsFire()
		{
			var sensor = new GameObject("Player").AddComponent<InteractionSensor>();
			sensor.Radius = 2;
			sensor.LayerMask = ~(1 << 4);
			var door = Placed<Interaction>("Door", new Vector3(0, 1, 0), typeof(SphereCollider), typeof(BoxCollider));
			var lever = Placed<BasicInteraction>("Lever", new Vector3(1.5f, 0, 0), typeof(SphereCollider));
			var crate = Placed<Interaction>("Crate", new Vector3(0, 2.4f, 0), typeof(BoxCollider));
			Placed<Interaction>("Water", new Vector3(0.5f, 0, 0), typeof(SphereCollider)).gameObject.layer = 4;
			Placed<Interaction>("Hidden", new Vector3(0, 0, 0.5f), typeof(SphereCollider)).gameObject.SetActive(false);
			Placed<Interaction>("Far", new Vector3(4, 0, 0), typeof(SphereCollider));
			Placed<Transform>("Wall", Vector3.zero, typeof(BoxCollider));
			// Default sizes decide the count (sphere radius 0.5, box size 1): door at 1 and lever
			// at 1.5 fall within radius 2, the crate's box bottom reaches 1.9, the far sphere is
			// 3.5 away, Hidden is inactive, Water's layer 4 is masked out and the wall has no
			// Interaction.
			Host.Step();

			// The crate's box reaches into the sphere though its centre is outside; the door's two colliders count once
			Assert.Equal(3, sensor.Touching.Count);
			Assert.Contains(door, sensor.Touching);
			Assert.Contains(lever, sensor.Touching);
			Assert.Contains(crate, sensor.Touching);
			// FindClosest picks the door at distance 1 over the lever at 1.5; the typed version
			// considers only BasicInteraction.
			Assert.Same(door, sensor.FindClosest());
			Assert.Same(lever, sensor.FindClosest<BasicInteraction>());

			lever.transform.position = new Vector3(5, 0, 0);
			Host.Step();
			Assert.DoesNotContain(lever, sensor.Touching);
			Assert.Null(sensor.FindClosest<BasicInteraction>());

			int opened = 0, pulled = 0;
			door.OnInteract.AddListener(() => opened++);
			lever.OnInteract.AddListener(() => pulled++);
			// With SingleInteraction the lever fires once, while the door fires on every call.
			lever.SingleInteraction = true;
			door.Interact();
			door.Interact();
			lever.Interact();
			lever.Interact();
			Assert.Equal(2, opened);
			Assert.Equal(1, pulled);
		}

		[Fact]
		public void ColliderShapesGiveSurfacePointsAndNormals()
		{
			// Box turned a quarter about Y: its local Z (centre 1, half size 2) runs along world X from 9 to 13
			var box = new GameObject("Box").AddComponent<BoxCollider>();
			box.transform.position = new Vector3(10, 0, 0);
			box.transform.rotation = Quaternion.Euler(0, 90, 0);
			box.size = new Vector3(2, 2, 4);
			box.center = new Vector3(0, 0, 1);
			// The local centre (0, 0, 1) turned onto world X gives 10 + 1 = 11.
			Near(new Vector3(11, 0, 0), box.CenterWorld());
			Near(new Vector3(13, 0.5f, 0), box.ClosestPointOnSurface(new Vector3(20, 0.5f, 0)));
			// A point already inside is pushed out to the nearest face at x 13, while
			// ClosestPointInCollider returns it unchanged.
			Near(new Vector3(13, 0.2f, 0), box.ClosestPointOnSurface(new Vector3(12.8f, 0.2f, 0)));
			Near(new Vector3(12.8f, 0.2f, 0), box.ClosestPointInCollider(new Vector3(12.8f, 0.2f, 0)));
			Near(new Vector3(1, 0, 0), box.NormalOfSurfacePoint(new Vector3(13, 0.5f, 0.2f)));

			var sphere = new GameObject("Ball").AddComponent<SphereCollider>();
			sphere.transform.position = new Vector3(0, 5, 0);
			sphere.center = new Vector3(0, 1, 0);
			sphere.radius = 1;
			Near(new Vector3(0, 6, 0), sphere.CenterWorld());
			// Centre (0, 6, 0) with radius 1: the point (3, 6, 0) lies 3 away along +X, so both
			// calls give (1, 6, 0) for an outside point.
			Near(new Vector3(1, 6, 0), sphere.ClosestPointOnSurface(new Vector3(3, 6, 0)));
			Near(new Vector3(1, 6, 0), sphere.ClosestPointInCollider(new Vector3(3, 6, 0)));
			// The normal is the unit direction from the centre, (0.6, 0.8), compared as a
			// direction rather than a position.
			Near(new Vector3(0.6f, 0.8f, 0), sphere.NormalOfSurfacePoint(new Vector3(0.6f, 6.8f, 0)));

			// Capsule raised by its centre: its segment runs from y -5 to -3
			var capsule = new GameObject("Pill").AddComponent<CapsuleCollider>();
			capsule.transform.position = new Vector3(0, -5, 0);
			capsule.center = new Vector3(0, 1, 0);
			capsule.radius = 0.5f;
			capsule.height = 3;
			Near(new Vector3(0, -4, 0), capsule.CenterWorld());
			Near(new Vector3(0.5f, -3.5f, 0), capsule.ClosestPointOnSurface(new Vector3(2, -3.5f, 0)));
			// Half the height less the radius, 1.5 − 0.5, puts the segment ends 1 from the centre;
			// a point above lands on the top cap at −3 + 0.5 = −2.5.
			Near(new Vector3(0, -2.5f, 0), capsule.ClosestPointOnSurface(new Vector3(0, 0, 0)));
			Near(new Vector3(1, 0, 0), capsule.NormalOfSurfacePoint(new Vector3(0.5f, -3.5f, 0)));
		}

		[Fact]
		public void EdgesAreGrindableByTheirUpAxisAndClampToTheirLine()
		{
			var rail = new GameObject("Rail", typeof(BoxCollider)).AddComponent<Edge>();
			rail.transform.position = new Vector3(0, 1, 0);
			rail.transform.rotation = Quaternion.Euler(0, 90, 0);
			// Turned 90° about Y, the 4-long local X runs along world Z from −2 to 2 at height 1,
			// so a far point clamps to z −2.
			rail.Collider.size = new Vector3(4, 0, 0);
			Assert.True(rail.Grindable);
			Assert.False(rail.Climbable);
			Near(new Vector3(0, 1, -2), rail.GetClosestPoint(new Vector3(3, 3, -10)));

			// A ledge stood on its side: its local Y points along world Z
			var ledge = new GameObject("Ledge", typeof(BoxCollider)).AddComponent<Edge>();
			ledge.transform.position = new Vector3(0, 0, 5);
			ledge.transform.rotation = Quaternion.Euler(90, 0, 0);
			ledge.Collider.size = new Vector3(2, 1, 1);
			Assert.True(ledge.Climbable);
			// The point (0, 3, 5) comes back at y 0.5, half the box's local Z depth, which the
			// rotation lays along world Y.
			Near(new Vector3(0, 0.5f, 5), ledge.GetClosestPoint(new Vector3(0, 3, 5)));
		}

		[Fact]
		public void BodyActionsMoveTurnAndCrossFade()
		{
			var platform = new GameObject("Platform").AddComponent<MoveActions>();
			platform.transform.position = new Vector3(1, 0, 0);
			platform.Offset = new Vector3(0, 4, 0);
			platform.Duration = 2;
			var crate = new GameObject("Crate").AddComponent<VelocityActions>();
			var body = crate.GetComponent<Rigidbody>();
			body.constraints = (RigidbodyConstraints)112;
			body.angularVelocity = new Vector3(1, 2, 3);
			var fan = new GameObject("Fan").AddComponent<spin>();
			fan.gameObject.AddComponent<Rigidbody>();
			fan.Speed = 90;
			var climber = new GameObject("Climber").AddComponent<Animator>();
			climber.gameObject.AddComponent<MatchTargetTest>().Animator = climber;
			Host.Step();

			// Eased along its curve: a quarter of the time gives smoothstep(0.25) of the way
			platform.TriggerMove();
			Host.Run(0.5f);
			// smoothstep(0.25) = 3·0.0625 − 2·0.015625 = 0.15625, so 0.5 s into the 2 s move the
			// platform has risen 0.625 of its 4 units.
			Near(new Vector3(1, 4 * 0.15625f, 0), platform.transform.position);
			Host.Run(2);
			Near(new Vector3(1, 4, 0), platform.transform.position);

			crate.gameObject.AddComponent<RigidbodyActions>().RemoveConstraints();
			Assert.Equal(RigidbodyConstraints.None, body.constraints);
			crate.SetAngularVelocityY(5);
			// SetAngularVelocityY replaces the whole vector, dropping the x and z set earlier.
			Near(new Vector3(0, 5, 0), body.angularVelocity);

			Near(new Vector3(0, 90, 0), fan.GetComponent<Rigidbody>().angularVelocity);
			fan.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			Host.Step();
			// The spin is applied again each step, so zeroing the velocity lasts only until the
			// next step; Speed 90 appears as 90 on Y.
			Near(new Vector3(0, 90, 0), fan.GetComponent<Rigidbody>().angularVelocity);

			Assert.Null(climber.CurrentState);
			Input.PressKey(KeyCode.M);
			Host.Step();
			// Pressing M makes the test component put the animator into the "MatchTargetTest"
			// state.
			Assert.Equal("MatchTargetTest", climber.CurrentState);
		}
	}
}

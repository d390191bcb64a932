/*
 * Exercises the value helpers: eased values stepped frame by frame, PlayerPrefs-backed fields, the
 * text form of saved state, change trackers, singletons across a scene load, weighted prefab
 * collections and assorted extensions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GardeVik;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class ValueTests : World
	{
		[Singleton("Keeper", SingletonFlags.Persistent | SingletonFlags.AutoGenerate)]
		class Keeper : Singleton<Keeper> { }
		class Plain : Singleton<Plain> { }

		[Fact]
		public void ValuesSmoothPersistRoundTripAndTrackChanges()
		{
			int done = 0;
			var f = new SmoothFloat(1, null, () => done++);
			var v2 = new SmoothVector2(0.4f);
			var v3 = new SmoothVector3(0.4f);
			var q = new SmoothQuaternion(0.4f);
			f.Value = 10;
			v2.Value = Vector2.one;
			v3.Value = Vector3.one;
			q.Value = Quaternion.Euler(0, 90, 0);
			Action<int> frames = n => { for (int i = 0; i < n; i++) { Host.Step(); f.Value.ToString(); v2.Value.ToString(); v3.Value.ToString(); q.Value.ToString(); } };
			frames(30);
			Assert.Equal(5, f.Value, 3);
			Assert.True(v2.Value == Vector2.one && v3.Value == Vector3.one && q.Value == Quaternion.Euler(0, 90, 0));
			f.SetDuration(2);
			frames(30);
			// At 1/60 s a frame, 30 frames are half a second. The value is 5 of 10 at that
			// midpoint, then 8.4375 thirty frames after the duration doubles, and 10 at the end
			// with a single completion call.
			Assert.Equal(8.4375f, f.Value, 3);
			frames(40);
			Assert.Equal(new[] { 10f, 1 }, new[] { f.Value, done });
			f.Value = 0;
			f.SkipAnimation();
			Assert.True(f.Value == 0 && !f.IsAnimating);
			// A curve of its own: a quarter of the way in a straight line
			var linear = new SmoothFloat(1, AnimationCurve.Linear(0, 0, 1, 1));
			linear.Value = 8;
			// Fifteen frames of 1/60 s are 0.25 s, so 8 × 0.25 = 2.
			for (int i = 0; i < 15; i++) { Host.Step(); linear.Value.ToString(); }
			Assert.Equal(2, linear.Value, 3);

			PlayerPrefs.SetInt("On", 1);
			var on = new PersistentBool("On");
			var count = new PersistentInt("Count", 4);
			var path = new PersistentString("Path");
			Assert.True(on.Value);
			PlayerPrefs.SetInt("On", 0);
			Assert.True(on.Value);
			on.Value = false;
			count.Value = count.Value + 2;
			path.Value = @"C:\new\tab";
			PlayerPrefs.Reload();
			// Reload rereads the store, so the new fields see only what the setters wrote: the
			// stored false beats the default true, and 4 + 2 gives 6.
			Assert.Equal(new object[] { false, 6, @"C:\new\tab" }, new object[] { new PersistentBool("On", true).Value, new PersistentInt("Count").Value, new PersistentString("Path").Value });

			var state = new PersistenceManager.State();
			state.SetBool("sound", true);
			state.SetInt("stage", -3);
			state.SetFloat("volume", 0.1f);
			// The key holds a tab, and the value holds a backslash, an n and a newline, so the
			// round trip shows that these characters survive the separators.
			state.SetString("name\tkey", "line\\n\nnext");
			var read = new PersistenceManager.State();
			Assert.True(read.Deserialize(state.Serialize()));
			Assert.Equal(new object[] { true, -3, 0.1f, "line\\n\nnext" }, new object[] { read.GetBool("sound"), read.GetInt("stage"), read.GetFloat("volume"), read.GetString("name\tkey") });

			var tracker = new ChangeTracker<int>();
			var bools = new ChangeTrackerBool();
			var floats = new ChangeTrackerFloat();
			Assert.Equal(new[] { false, false, true }, new[] { tracker.Changed(5), tracker.Changed(5), tracker.Changed(6) });
			Assert.Equal(new[] { false, true, false, true }, new[] { bools.Changed(true), bools.Changed(false), floats.Changed(1), floats.Changed(2) });
		}

		[Fact]
		public void StateRejectsTextThatIsNotOneAndKeepsWhatItHad()
		{
			var state = new PersistenceManager.State();
			state.SetInt("stage", 7);
			// Each text is malformed in one way: null, a line with no tabs, an int or bool that
			// does not parse, a string line with no value, or an unknown type letter.
			foreach (string bad in new[] { null, "i\tstage\t8\nstage=9", "i\tstage\teight\n", "b\tsound\tyes\n", "s\tname\n", "x\tstage\t8\n" })
				Assert.False(state.Deserialize(bad));
			// A rejected text leaves the earlier contents in place, while an empty text is
			// accepted and clears them.
			Assert.Equal(7, state.GetInt("stage"));
			Assert.True(state.Deserialize(""));
			Assert.False(state.HasKey("stage"));
		}

		[Fact]
		public void PersistentValueSetBeforeItsFirstReadIsKept()
		{
			PlayerPrefs.SetInt("On", 1);
			PlayerPrefs.SetInt("Count", 3);
			PlayerPrefs.SetString("Name", "Ada");
			var on = new PersistentBool("On");
			var count = new PersistentInt("Count");
			var name = new PersistentString("Name");
			on.Value = false;
			count.Value = 0;
			name.Value = "";
			// Values set before any read win and are written through to PlayerPrefs, including
			// false, 0 and "".
			Assert.Equal(new object[] { false, 0, "", 0, 0, "" }, new object[] { on.Value, count.Value, name.Value, PlayerPrefs.GetInt("On"), PlayerPrefs.GetInt("Count"), PlayerPrefs.GetString("Name") });
		}

		[Fact]
		public void SingletonsAreFoundCreatedAndKeptAcrossASceneLoad()
		{
			var first = new GameObject("First").AddComponent<Plain>();
			var second = new GameObject("Second").AddComponent<Plain>();
			var log = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(log);
			try { Assert.Same(first, Plain.Instance); }
			finally { Console.SetOut(stdout); }
			// The extra instance is destroyed, which Unity's null comparison reports, and a
			// warning goes to the console output captured above.
			Assert.True(second == null);
			Assert.Contains("Warning: There is more than one instance", log.ToString());

			Keeper keeper = Keeper.Instance;
			Assert.Equal("[Persistent]", keeper.transform.parent.name);
			SceneManager.AddToBuildSettings(() => new GameObject("Level"));
			SceneManager.LoadScene(0);
			// Plain carries no Singleton attribute, so once its object goes with the old scene
			// nothing replaces it. Keeper, under the "[Persistent]" parent, survives the load.
			Assert.True(first == null);
			Assert.True(Plain.Instance == null);
			Assert.Same(keeper, Keeper.Instance);
			Assert.NotNull(GameObject.Find("Level"));
		}

		[Fact]
		public void CollectionsPickByWeightAndFilterThroughNestedCollections()
		{
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			GameObject[] p = new[] { "A", "B", "C" }.Select(n => { var g = new GameObject(n); g.transform.SetParent(prefabs.transform, false); return g; }).ToArray();
			var inner = ScriptableObject.CreateInstance<GameObjectCollection>();
			inner.ObjectEntries = new[] { new GameObjectEntry { Object = p[1], Chance = 1 }, new GameObjectEntry { Object = p[2], Chance = 1 } };
			var outer = ScriptableObject.CreateInstance<GameObjectCollection>();
			outer.ObjectEntries = new[] { new GameObjectEntry { Collection = inner }, new GameObjectEntry { Object = p[0], Chance = 300 } };

			// The collection entry leaves Chance unset yet accounts for 100 of the 400.
			// CountEntries counts the three leaf entries through the nesting, not the two top
			// ones.
			Assert.Equal(new[] { 400, 3 }, new[] { outer.TotalChance(), outer.CountEntries() });
			Assert.Equal(p, outer.AllPrefabs().OrderBy(g => g.name));
			Assert.Equal(new[] { p[1], p[2] }, outer.AllPrefabsByFilter(e => e.Object != p[0]));
			Assert.Same(p[2], outer.PrefabByFilter(e => e.Object == p[2]));

			UnityEngine.Random.seed = 1;
			// Seeding fixes the draws. A should get 300/400 of 4000, about 3000, while B and C
			// split the inner 100 evenly, about 500 each.
			var picks = Enumerable.Range(0, 4000).Select(i => outer.RandomPrefab()).GroupBy(g => g.name).ToDictionary(g => g.Key, g => g.Count());
			Assert.InRange(picks["A"], 2850, 3150);
			Assert.InRange(picks["B"], 420, 580);
			Assert.InRange(picks["C"], 420, 580);
			outer.ChanceOfNothing = 400;
			// 400 of nothing against 400 of something makes about half of 1000 draws come back
			// null.
			Assert.InRange(Enumerable.Range(0, 1000).Count(i => outer.RandomPrefab() == null), 430, 570);

			GameObject clone = Object.Instantiate(outer.PrefabByFilter());
			Assert.True(clone.name == "A(Clone)" && clone.activeInHierarchy);
		}

		[Fact]
		public void ListExExtensionsAndCurveAssetKeepTheirRules()
		{
			var list = new List<int> { 1, 2, 3, 4 };
			list.RemoveAtFast(1);
			list.RemoveAtFast(3);
			list.RemoveAtFast(-1);
			// RemoveAtFast moves the last item into the gap, so removing index 1 of 1,2,3,4 gives
			// 1,4,3. Indexes 3 and -1 are then out of range and change nothing.
			Assert.Equal(new[] { 1, 4, 3 }, list);

			var go = new GameObject("Body");
			go.transform.rotation = Quaternion.Euler(0, 90, 0);
			var curve = ScriptableObject.CreateInstance<CurveAsset>();
			Assert.True(((LayerMask)(1 << 5)).ContainsLayer(5) && !((LayerMask)(1 << 5)).ContainsLayer(4));
			Assert.True(go.transform.TransformRotation(Quaternion.Euler(0, 90, 0)) == Quaternion.Euler(0, 180, 0));
			Assert.True(new Vector3(1, 2, 3).Multiply(new Vector3(2, 3, 4)) == new Vector3(2, 6, 12));
			Assert.Equal(new[] { go.transform, go.transform, null }, new[] { go.GetTransform(), go.transform.GetTransform(), curve.GetTransform() });
			var quarter = Quaternion.Euler(0, 90, 0);
			var negated = new Quaternion(-quarter.x, -quarter.y, -quarter.z, -quarter.w);
			Assert.True(quarter.ActuallyEquals(Quaternion.Euler(0, 90, 0)) && !quarter.ActuallyEquals(negated));
			Assert.True(new Vector3(1, 2, 3).Approximately(new Vector3(1, 2, 3.0000001f)) && !Vector3.one.Approximately(Vector3.zero));

			float dpi = Screen.dpi;
			try
			{
				Screen.dpi = 254;
				// 254 dpi is 10 pixels per millimetre, so 100 pixels are 10 mm. With dpi 0, 21.6
				// pixels give 2.54 mm, which works out as 216 dpi.
				Assert.Equal(10, new Vector2(100, 0).PixelsToMilimeters().x, 4);
				Screen.dpi = 0;
				Assert.Equal(2.54f, new Vector2(21.6f, 0).PixelsToMilimeters().x, 4);
			}
			finally { Screen.dpi = dpi; }
			Host.Step();
			// A touch delta measured over half a frame is scaled up to a full frame, 2 × 2 = 4;
			// with no deltaTime it is left as is.
			Assert.Equal(4, new Touch { deltaPosition = new Vector2(2, 0), deltaTime = Host.FrameTime / 2 }.CorrectDeltaPosition().x, 4);
			Assert.Equal(2, new Touch { deltaPosition = new Vector2(2, 0) }.CorrectDeltaPosition().x, 4);

			Assert.Equal(new[] { 0.15625f, 0.25f }, new[] { curve.Evaluate(0.25f), ((CurveAsset)null).Evaluate(0.25f) });
			Object.DestroyImmediate(go);
			Object.Destroy(curve);
			// Once destroyed, the asset evaluates like the null one and returns its input.
			Assert.True(go.WasDestroyed() && curve.Evaluate(0.25f) == 0.25f);
		}
	}
}

/*
 * Tests exercise the data sources: values loaded from and saved to PlayerPrefs, filters applied in
 * order, observers and image bindings told of changes, and DataBinding callbacks that report on
 * the next Host.Step. Most objects are built under an inactive root and activated together, so
 * every component starts with its setup complete.
 */
using System;
using System.IO;
using GardeVik.Data;
using GardeVik.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class DataBindingTests : World
	{
		static T Add<T>(GameObject root, string name) where T : Component
		{
			var go = new GameObject(name);
			// Passing false keeps the local placement, and under an inactive root the component
			// waits for the root's activation.
			go.transform.SetParent(root.transform, false);
			return go.AddComponent<T>();
		}

		static UnityEvent Counting(Action count) { var e = new UnityEvent(); e.AddListener(() => count()); return e; }

		[Fact]
		public void SourcesLoadFilterSaveAndReachTheirObserversAndBindings()
		{
			PlayerPrefs.SetInt("Music", 0);
			PlayerPrefs.SetInt("Stage", 12);
			var root = new GameObject("Scene");
			root.SetActive(false);
			var music = Add<BoolDataSource>(root, "Music");
			music._value = true;
			music.gameObject.AddComponent<BoolPersistentPlayerPrefs>().Key = "Music";
			int sourceTrue = 0, observerTrue = 0, observerFalse = 0;
			music.OnTrue.AddListener(() => sourceTrue++);
			var observer = Add<BasicBoolObserver>(root, "Observer");
			observer._DataSource = music;
			observer.OnTrue.AddListener(() => observerTrue++);
			observer.OnFalse.AddListener(() => observerFalse++);
			var bind = Add<BindImageToBool>(root, "Icon");
			bind._DataSource = music;
			bind.TrueSprite = new Sprite();
			bind.FalseSprite = new Sprite();
			var stage = Add<IntDataSource>(root, "Stage");
			stage.gameObject.AddComponent<IntPersistentPlayerPrefs>().Key = "Stage";
			stage.gameObject.AddComponent<IntWrapFilter>().Wrap = 10;
			int three = 0;
			var ints = Add<IntObserver>(root, "Ints");
			ints._DataSource = stage;
			ints.OnValues = new[] { new UnityEvent(), new UnityEvent(), new UnityEvent(), Counting(() => three++) };
			var name = Add<StringDataSource>(root, "Name");
			name.gameObject.AddComponent<StringPersistentPlayerPrefs>().Key = "Name";
			root.SetActive(true);

			// The saved Music value 0 overrides the field set to true, and the saved Stage value
			// 12 wraps at 10 to 2.
			Assert.Equal(1, observerFalse);
			Assert.Same(bind.FalseSprite, bind.GetComponent<Image>().sprite);
			Assert.Equal(2, stage.Value);
			int bound = 0;
			DataBinding.Subscribe(() => bound++, () => stage.Value);
			Host.Step();

			music.Toggle();
			Assert.Equal(new[] { 1, 1 }, new[] { sourceTrue, observerTrue });
			Assert.Same(bind.TrueSprite, bind.GetComponent<Image>().sprite);
			Assert.Equal(1, PlayerPrefs.GetInt("Music"));
			stage.Increment();
			// Increment moves the stage from 2 to 3, which fires slot 3 of OnValues at once, while
			// the binding counts only on the next Host.Step.
			Assert.Equal(1, three);
			Assert.Equal(0, bound);
			Host.Step();
			Assert.Equal(1, bound);
			stage.Decrement();
			stage.Decrement();
			stage.Decrement();
			Assert.Equal(0, stage.Value);
			stage.Decrement();
			// Three decrements take the stage from 3 to 0. The fourth gives -1, which wrapping at
			// 10 turns into 9, and 9 is saved at once.
			Assert.Equal(9, stage.Value);
			Assert.Equal(9, PlayerPrefs.GetInt("Stage"));
			name.Value = "Ada";
			Assert.Equal("Ada", PlayerPrefs.GetString("Name"));
			// Writing the field directly skips saving; DestroyImmediate then saves the field as it
			// stands.
			name._value = "Bo";
			UnityEngine.Object.DestroyImmediate(root);
			Assert.Equal("Bo", PlayerPrefs.GetString("Name"));
		}

		[Fact]
		public void FiltersApplyInOrderAndOnlyRealChangesReport()
		{
			var stage = new GameObject("Stage").AddComponent<IntDataSource>();
			var clamp = stage.gameObject.AddComponent<IntClampFilter>();
			clamp.UseMaximum = true;
			clamp.Maximum = 5;
			stage.gameObject.AddComponent<IntWrapFilter>().Wrap = 4;
			int changes = 0;
			stage.Subscribe(() => changes++, false);
			stage.Value = 7;
			// 7 is clamped to 5 and then wrapped at 4 to 1. -6 meets no minimum and wraps to 2.
			Assert.Equal(1, stage.Value);
			stage.Value = -6;
			Assert.Equal(2, stage.Value);
			stage.Value = -2;
			stage.Value = 2;
			// -2 wraps to 2, and 2 stays 2, so neither changes the value and only the first two
			// sets count.
			Assert.Equal(2, changes);
		}

		[Fact]
		public void PersistedValueIsNotLostBySetOrDestroyBeforeTheFirstRead()
		{
			PlayerPrefs.SetInt("A", 5);
			PlayerPrefs.SetInt("B", 7);
			var a = new GameObject("A").AddComponent<IntDataSource>();
			a.gameObject.AddComponent<IntPersistentPlayerPrefs>().Key = "A";
			var b = new GameObject("B").AddComponent<IntDataSource>();
			b.gameObject.AddComponent<IntPersistentPlayerPrefs>().Key = "B";

			// A set before any read must win over the saved 5, and destroying B unread must not
			// overwrite its saved 7.
			a.Value = 0;
			Assert.Equal(0, a.Value);
			Assert.Equal(0, PlayerPrefs.GetInt("A"));
			UnityEngine.Object.DestroyImmediate(b.gameObject);
			Assert.Equal(7, PlayerPrefs.GetInt("B"));
		}

		[Fact]
		public void BindingsWatchUntilUnsubscribedAndDropACallbackThatThrows()
		{
			var a = new GameObject("A").AddComponent<IntDataSource>();
			var b = new GameObject("B").AddComponent<IntDataSource>();
			int multi = 0, single = 0, thrown = 0;
			DataBinding.ChangeCallback onMulti = () => multi++;
			DataBinding.SubscribeMultiple(onMulti, () => a.Value, () => b.Value);
			var sub = DataBinding.Subscribe(() => single++, () => a.Value);
			DataBinding.Subscribe(() => { thrown++; throw new InvalidOperationException(); }, () => b.Value);
			var log = new StringWriter();
			TextWriter stdout = Console.Out;
			// A callback that throws is dropped with a console message, which is captured here so
			// the test can look for "Removing".
			Console.SetOut(log);
			try
			{
				b.Value = 1;
				Host.Step();
				b.Value = 2;
				a.Value = 1;
				Host.Step();
			}
			finally { Console.SetOut(stdout); }
			// In step one, b changed, so multi and the throwing callback each run once. In step
			// two, a and b both changed, yet multi runs only once more, single runs once, and the
			// dropped callback does not run.
			Assert.Equal(new[] { 2, 1, 1 }, new[] { multi, single, thrown });
			Assert.Contains("Removing", log.ToString());

			DataBinding.Unsubscribe(sub);
			DataBinding.Unsubscribe(onMulti);
			a.Value = 2;
			b.Value = 3;
			Host.Step();
			Assert.Equal(new[] { 2, 1 }, new[] { multi, single });
		}

		[Fact]
		public void ObserversIgnoreValuesWithoutASlotAndStopWhenDestroyed()
		{
			var root = new GameObject("Scene");
			root.SetActive(false);
			var source = Add<IntDataSource>(root, "Source");
			var ints = Add<IntObserver>(root, "Ints");
			ints._DataSource = source;
			int fired = 0;
			ints.OnValues = new[] { Counting(() => fired++), null };
			root.SetActive(true);
			source.Value = 1;
			source.Value = -1;
			source.Value = 2;
			// Only value 0, held when the root is activated, reaches the counting slot. 1 reaches
			// the null slot, and -1 and 2 have no slot.
			Assert.Equal(1, fired);

			UnityEngine.Object.DestroyImmediate(ints.gameObject);
			source.Value = 0;
			Assert.Equal(1, fired);
		}
	}
}

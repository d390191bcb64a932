// Stand-in for the Unity player's frame loop: the world of live objects, their messages (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines, invokes,
// destroys and Instantiate. The host (the example or a test) steps it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Host
	{
		/// <summary>Each frame advances time by this much.</summary>
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static int s_phase;

		class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Next, Rate;
		}

		// Phases of a frame, for coroutines: what they wait for resumes in a later phase.
		const int PhaseFixed = 1, PhaseUpdate = 2, PhaseEndOfFrame = 3;

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
			go.m_activeState = !s_suspended && go.activeInHierarchy;
		}

		internal static IEnumerable<GameObject> AllObjects() { return s_objects.ToArray().Where(g => !g.m_destroyed); }

		internal static IEnumerable<Object> FindActive(Type type)
		{
			foreach (GameObject go in AllObjects())
			{
				if (!go.m_activeState) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		/// <summary>Empties the world: every object is destroyed at once, time and input start again.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			s_objects.Clear();
			s_pendingDestroys.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			ResetRendering();
			ResetPolyglot();
			ResetSocial();
			ResetAnalytics();
		}
		// Each stand-in that keeps state of its own empties it here, in its own file.
		static partial void ResetRendering();
		static partial void ResetPolyglot();
		static partial void ResetSocial();
		static partial void ResetAnalytics();

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.Advance(FrameTime);
			SceneManager.ActivatePending();

			foreach (Behaviour b in LiveBehaviours())
				if (b.m_enabledState && !b.m_started)
				{
					b.m_started = true;
					SendMessage(b, "Start");
				}

			s_phase = PhaseFixed;
			// FixedUpdate runs exactly once a frame, unlike Unity, which runs it zero or more
			// times a frame in steps of its fixed time step.
			Send("FixedUpdate");
			RunCoroutines();

			s_phase = PhaseUpdate;
			Send("Update");
			RunCoroutines();
			RunInvokes();
			Send("LateUpdate");

			UpdateLayout();
			RenderCameras();
			AdvanceAudio();

			s_phase = PhaseEndOfFrame;
			RunCoroutines();
			s_phase = 0;

			// Destroys take effect at the very end of the frame, after rendering and end-of-frame
			// coroutines, unlike Unity, which destroys after the Update loop and before rendering.
			foreach (var p in s_pendingDestroys.ToArray())
				if (p.Value <= Time.time)
				{
					s_pendingDestroys.Remove(p);
					DestroyNow(p.Key);
				}
			Input.EndFrame();
		}

		public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

		/// <summary>Runs frames until that many seconds have passed.</summary>
		public static void Run(float seconds) { Step(Mathf.CeilToInt(seconds / FrameTime - 1e-3f)); }

		// Parts of the frame that the other stand-ins fill in, where they have the work.
		static partial void UpdateLayout();
		static partial void RenderCameras();
		static partial void AdvanceAudio();

		static IEnumerable<Behaviour> LiveBehaviours()
		{
			foreach (GameObject go in s_objects.ToArray())
				foreach (Component c in go.m_components.ToArray())
					if (c is Behaviour && !c.m_destroyed && !go.m_destroyed) yield return (Behaviour)c;
		}

		static void Send(string message)
		{
			foreach (Behaviour b in LiveBehaviours())
				if (b.m_enabledState && b.m_started) SendMessage(b, message);
		}

		//==============================================================================================
		// Messages: found by name on the class and its base classes, private ones included.
		//==============================================================================================

		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			string key = type.FullName + ":" + name + ":" + parameterCount;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
				if (found != null) break;
			}
			s_methods[key] = found;
			return found;
		}

		/// <summary>Calls the message on the object if its class has it; an exception is logged, as the player does.</summary>
		internal static void SendMessage(Object target, string message, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), message, args.Length);
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, args);
				// Any message that returns an IEnumerator runs as a coroutine, Update too, whereas
				// Unity allows this for Start but not for Update.
				if (r is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)r);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		//==============================================================================================
		// Activation
		//==============================================================================================

		static bool s_suspended;

		internal static void RefreshActivation(GameObject go)
		{
			if (s_suspended || go.m_destroyed) return;
			bool now = go.activeInHierarchy;
			if (now != go.m_activeState)
			{
				go.m_activeState = now;
				foreach (Component c in go.m_components.ToArray())
				{
					if (now) Activate(c);
					else Deactivate(c);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
				RefreshActivation(child.gameObject);
		}

		internal static void Activate(Component c)
		{
			var b = c as Behaviour;
			if (b == null || c.m_destroyed) return;
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				SendMessage(b, "Awake");
			}
			if (b.m_enabled && !b.m_enabledState && !c.m_destroyed && c.gameObject.m_activeState)
			{
				b.m_enabledState = true;
				SendMessage(b, "OnEnable");
			}
		}

		internal static void Deactivate(Component c)
		{
			var b = c as Behaviour;
			if (b == null || !b.m_enabledState) return;
			b.m_enabledState = false;
			if (!b.gameObject.m_activeState && b is MonoBehaviour) StopCoroutines((MonoBehaviour)b);
			SendMessage(b, "OnDisable");
		}

		//==============================================================================================
		// Destroy
		//==============================================================================================

		internal static void DestroyLater(Object obj, float delay)
		{
			if (obj is GameObject || obj is Component) s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			else obj.m_destroyed = true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_children.ToArray())
					DestroyNow(child.gameObject);
				DestroyComponents(go.m_components.ToArray().Reverse().ToArray());
				go.m_activeState = false;
				go.m_destroyed = true;
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				s_objects.Remove(go);
				return;
			}
			var comp = obj as Component;
			// A Transform is silently left in place, unlike Unity, which logs an error and asks
			// for the GameObject to be destroyed instead.
			if (comp is Transform) return;
			if (comp != null)
			{
				DestroyComponents(new[] { comp });
				comp.gameObject.m_components.Remove(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		// As the player does, the components of an object all get OnDisable, then all OnDestroy, and
		// only then are they gone: in OnDestroy the other components of the object are still there.
		static void DestroyComponents(Component[] components)
		{
			components = components.Where(c => !c.m_destroyed).ToArray();
			foreach (Component c in components)
				Deactivate(c);
			foreach (Component c in components)
			{
				var b = c as Behaviour;
				if (b != null && b.m_awoken) SendMessage(b, "OnDestroy");
			}
			foreach (Component c in components)
			{
				c.m_destroyed = true;
				s_coroutines.RemoveAll(r => r.m_owner == c);
				s_invokes.RemoveAll(i => i.Owner == c);
			}
		}

		//==============================================================================================
		// Coroutines and invokes
		//==============================================================================================

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { m_owner = owner };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Resume(co);
			return co;
		}

		static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.m_owner == owner)
				{
					co.m_done = true;
					s_coroutines.Remove(co);
				}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.m_wait;
			bool later = Time.frameCount > co.m_waitFrame || (Time.frameCount == co.m_waitFrame && s_phase > co.m_waitPhase);
			if (w is Coroutine) return ((Coroutine)w).m_done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WaitForFixedUpdate) return later && s_phase == PhaseFixed;
			if (w is WaitForEndOfFrame) return later && s_phase == PhaseEndOfFrame;
			if (w is WaitForSeconds) return s_phase == PhaseUpdate && Time.frameCount > co.m_waitFrame && Time.time >= co.m_waitUntil;
			return s_phase == PhaseUpdate && Time.frameCount > co.m_waitFrame;
		}

		static void RunCoroutines()
		{
			bool resumed = true;
			while (resumed)
			{
				resumed = false;
				foreach (Coroutine co in s_coroutines.ToArray())
					if (!co.m_done && !co.m_owner.m_destroyed && Ready(co))
					{
						Resume(co);
						resumed |= co.m_done;
					}
			}
		}

		static void Resume(Coroutine co)
		{
			while (co.m_stack.Count > 0)
			{
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; co.m_stack.Clear(); break; }
				if (!more) { co.m_stack.Pop(); continue; }
				object w = top.Current;
				if (w is IEnumerator) { co.m_stack.Push((IEnumerator)w); continue; }
				co.m_wait = w;
				co.m_waitFrame = Time.frameCount;
				co.m_waitPhase = s_phase;
				if (w is WaitForSeconds) co.m_waitUntil = Time.time + ((WaitForSeconds)w).m_Seconds;
				return;
			}
			co.m_done = true;
			s_coroutines.Remove(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_invokes.Add(new Invocation { Owner = owner, Method = method, Next = Time.time + time, Rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner)
		{
			s_invokes.RemoveAll(i => i.Owner == owner);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				while (s_invokes.Contains(i) && !i.Owner.m_destroyed && Time.time >= i.Next - 1e-4f)
				{
					if (i.Rate > 0) i.Next += i.Rate;
					else s_invokes.Remove(i);
					if (i.Owner.gameObject.m_activeState) SendMessage(i.Owner, i.Method);
				}
			}
		}

		//==============================================================================================
		// Serialized fields and Instantiate
		//==============================================================================================

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && t.Namespace != "UnityEngine")
						yield return f;
		}

		static bool IsSerializableClass(Type t)
		{
			return !typeof(Object).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		/// <summary>As the player's deserialization does: serialized strings, arrays, lists and serializable classes are never null.</summary>
		internal static void InitSerializedFields(object target)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (IsSerializableClass(t)) f.SetValue(target, Activator.CreateInstance(t));
			}
		}

		internal static Object Clone(Object original, Transform parent)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject clone;
			s_suspended = true;
			try
			{
				clone = CloneObject(source, map);
				foreach (var pair in map.ToArray())
				{
					var sc = pair.Key as Component;
					if (sc != null && !(sc is Transform))
						foreach (FieldInfo f in SerializedFields(sc.GetType()))
							f.SetValue(pair.Value, CopyValue(f.GetValue(sc), map));
				}
				clone.name = source.name + "(Clone)";
				if (parent != null) clone.transform.SetParent(parent, false);
			}
			finally { s_suspended = false; }
			RefreshActivation(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.tag = source.tag;
			go.layer = source.layer;
			go.hideFlags = source.hideFlags;
			go.m_activeSelf = source.m_activeSelf;
			go.transform.CopyFrom(source.transform);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				if (c is Behaviour) ((Behaviour)copy).m_enabled = ((Behaviour)c).m_enabled;
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject childClone = CloneObject(child.gameObject, map);
				childClone.transform.m_parent = go.transform;
				go.transform.m_children.Add(childClone.transform);
			}
			return go;
		}

		internal static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			if (value is ICloneableInto) return ((ICloneableInto)value).CloneWith(v => CopyValue(v, map));
			Type t = value.GetType();
			// Delegates are kept by reference, so the clone shares them with the original, whereas
			// Unity does not serialize delegates and its clones do not carry them over.
			if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
			if (value is Array)
			{
				var a = (Array)value;
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object v in (IList)value) copy.Add(CopyValue(v, map));
				return copy;
			}
			if (t.IsSerializable && (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null))
			{
				object copy = t.IsValueType ? value : Activator.CreateInstance(t);
				// Every field of the class is copied, private ones without SerializeField too,
				// whereas Unity copies only the fields it serializes.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, CopyValue(f.GetValue(value), map));
				return copy;
			}
			return value;
		}
	}

	/// <summary>A value that Instantiate copies itself, remapping what it refers to.</summary>
	internal interface ICloneableInto
	{
		object CloneWith(Func<object, object> copy);
	}
}

// Stand-in for UnityEngine.Events: an event whose listeners are set in the inspector (here by the
// scene's builder) or at run time; Instantiate copies the listeners, pointing them into the clone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase : ICloneableInto
	{
		internal List<Delegate> m_listeners = new List<Delegate>();

		protected void InvokeAll(params object[] args)
		{
			foreach (Delegate d in m_listeners.ToArray())
			{
				var o = d.Target as Object;
				if ((object)o != null && o == null) continue;
				d.DynamicInvoke(args);
			}
		}

		object ICloneableInto.CloneWith(Func<object, object> copy)
		{
			var clone = (UnityEventBase)Activator.CreateInstance(GetType());
			// Listeners added by AddListener are copied too, unlike Unity, whose Instantiate
			// carries over only those set in the inspector.
			foreach (Delegate d in m_listeners)
			{
				object target = d.Target is Object ? copy(d.Target) : d.Target;
				clone.m_listeners.Add(target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
			}
			return clone;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
		public void Invoke() { InvokeAll(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
		public void Invoke(T0 arg0) { InvokeAll(arg0); }
	}
}

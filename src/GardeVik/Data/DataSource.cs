/*
 * Holds observable values on components and polls arbitrary value getters for changes. A
 * DataSource stores a raw value and runs it through every DataFilter component on the same
 * GameObject when it is written or read. It loads the value lazily from a DataSourcePersistent
 * component on first access and saves it on each change. Changes go to delegate subscribers, then
 * a UnityEvent, then the subclass hook. DataBinding is a separate singleton whose LateUpdate
 * checks a list of subscriptions, each pairing a change tracker with a callback.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace GardeVik.Data
{
	public class IntClampFilter : DataFilter<int>
	{
		public bool UseMinimum = false;
		public int Minimum = 0;

		public bool UseMaximum = false;
		public int Maximum = 100;
		
		/// <summary>
		/// Applies the minimum before the maximum, so when Minimum exceeds Maximum the result is
		/// Maximum: with Minimum 10 and Maximum 5, an input of 7 becomes 10 and then 5.
		/// </summary>
		public override int FilterValue(int val)
		{
			if (UseMinimum)
				val = Mathf.Max(Minimum, val);
			
			if (UseMaximum)
				val = Mathf.Min(Maximum, val);
			
			return val;
		}
	}
	
	public class IntWrapFilter : DataFilter<int>
	{
		[Range(0, 100000)]
		public int Wrap = 100;
		
		/// <summary>
		/// Maps a value into 0 to Wrap-1. A negative value first gets enough whole multiples of
		/// Wrap added to become non-negative: with Wrap 100, -3 gets 100 added and yields 97, and
		/// -100 gets 200 added, giving 100, which the modulo turns into 0.
		/// </summary>
		public override int FilterValue(int val)
		{
			if (val < 0)
				val += (-val / Wrap + 1) * Wrap;
			val %= Wrap;
			return val;
		}
	}
	
	public class BoolDataSource : DataSource<bool>
	{
		public UnityEngine.Events.UnityEvent OnTrue;
		public UnityEngine.Events.UnityEvent OnFalse;
		
		protected override void _OnChange()
		{
			if (Value && OnTrue != null)
				OnTrue.Invoke();
			else if (!Value && OnFalse != null)
				OnFalse.Invoke();
		}
		
		public void Toggle()
		{
			Value = !Value;
		}
	}
	
	public class IntDataSource : DataSource<int>
	{
		public void Increment()
		{
			// Reads the filtered value before adding one. With a clamp filter at a maximum of 100
			// and a value of 100, the result filters back to 100, compares equal and raises no
			// event.
			Value = Value + 1;
		}
		
		public void Decrement()
		{
			Value = Value - 1;
		}
	}
	
	public class StringDataSource : DataSource<string>
	{		
	}
	
	[Singleton("Data Binding Manager", SingletonFlags.AutoGenerate)] 
	public class DataBinding : Singleton<DataBinding>
	{
		public class Subscription
		{
			public ChangeTracker Tracker;
			public ChangeCallback Callback;
			
			public Subscription(ChangeTracker tracker, ChangeCallback callback)
			{
				Tracker = tracker;
				Callback = callback;
			}
		}
		
		public delegate bool ChangeTracker();
		public delegate void ChangeCallback();
		public delegate T DataValueHandler<T>();
		
		List<Subscription> Subscriptions = new List<Subscription>();
		
		public static Subscription Subscribe<T>(ChangeCallback onChange, DataValueHandler<T> value)
		{
			return Instance._Subscribe(value, onChange);
		}
		
		public static Subscription SubscribeMultiple<T>(ChangeCallback onChange, params DataValueHandler<T>[] values)
		{
			return Instance._SubscribeMultiple(values, onChange);
		}
		
		/// <summary>
		/// Any earlier subscription with the same callback is dropped first, so a callback holds at
		/// most one subscription here, even when this call then returns null. The getter is read
		/// once now to seed the snapshot the tracker compares against, so only later changes fire
		/// the callback.
		/// </summary>
		Subscription _Subscribe<T>(DataValueHandler<T> value, ChangeCallback onChange)
		{
			_Unsubscribe(onChange);
			
			if (value != null && onChange != null)
			{
				T oldValue = value();
				
				Subscription bind = new Subscription(() =>
				                                     {
					var newValue = value();
					// The snapshot is replaced before returning true, so one change fires the
					// callback once rather than every frame.
					if (!EqualityComparer<T>.Default.Equals(newValue, oldValue))
					{
						oldValue = newValue;
						return true;
					}
					return false;
				}, onChange);
				Subscriptions.Add(bind);
				return bind;
			}
			return null;
		}
		
		Subscription _SubscribeMultiple<T>(DataValueHandler<T>[] values, ChangeCallback onChange)
		{
			_Unsubscribe(onChange);

			if (values != null && values.Length > 0 && onChange != null)
			{
				int valueCount = values.Length;
				T[] oldValues = new T[valueCount];
				for (int i = valueCount - 1; i >= 0; i--)
				{
					oldValues[i] = values[i]();
				}
								
				Subscription bind = new Subscription(() =>
				{
					bool valueChanged = false;
					// All getters are read and all changed snapshots updated in one pass with no
					// early exit, so several values changing in the same frame produce a single
					// callback.
					for (int i = valueCount - 1; i >= 0; i--)
					{
						var newValue = values[i]();
						if (!EqualityComparer<T>.Default.Equals(newValue, oldValues[i]))
						{
							oldValues[i] = newValue;
							valueChanged = true;
						}
					}
					return valueChanged;
				}, onChange);
				Subscriptions.Add(bind);
				return bind;
			}
			return null;
		}
		
		/// <summary>
		/// HasExistingInstance goes through Instance, which for this AutoGenerate singleton creates
		/// the manager when none is found.
		/// </summary>
		public static void Unsubscribe(ChangeCallback onChange)
		{
			if (HasExistingInstance)
				Instance._Unsubscribe(onChange);
		}
		
		void _Unsubscribe(ChangeCallback onChange)
		{
			for (int i = Subscriptions.Count - 1; i >= 0; i--)
			{
				var sub = Subscriptions[i];
				if (sub.Callback == onChange)
				{
					Subscriptions.RemoveAt(i);
				}
			}
		}
		
		public static void Unsubscribe(Subscription bind)
		{
			if (HasExistingInstance)
				Instance._Unsubscribe(bind);
		}
		
		void _Unsubscribe(Subscription bind)
		{
			if (bind != null)
			{
				var foundAt = Subscriptions.IndexOf(bind);
				if (foundAt >= 0)
					Subscriptions.RemoveAt(foundAt);
			}
		}

		void LateUpdate()
		{
			// Iterates backwards so removing the current entry on failure does not shift entries
			// still to be visited.
			for (int i = Subscriptions.Count - 1; i >= 0; i--)
			{
				var sub = Subscriptions[i];
				try
				{
					if (sub.Tracker() == true)
					{
						sub.Callback();
					}
				}
				catch
				{
					// An exception from either the tracker or the callback drops the subscription
					// for good instead of repeating every frame.
					Debug.Log("Bind Tracker or Callback is invalid... Removing...");
					Subscriptions.RemoveAt(i);
				}
			}
		}
	}
	
	public class DataFilter<T> : MonoBehaviour
	{
		public virtual T FilterValue(T val)
		{
			return val;
		}
	}
	
	/// <summary>
	/// Data sources holds user data that can be observed and displayed by connected textual bindings
	/// </summary>
	/// <typeparam name="DataType">Any primitive data type is valid: int, bool, string, etc</typeparam>
	public abstract class DataSource<DataType> : MonoBehaviour
	{
		public DataType _value;
		public UnityEngine.Events.UnityEvent OnChange;
		
		CallbackHandler OnChangeDynamic;

		public DataType Value
		{
			get { LoadIfNeeded(); return FilterValue(_value); }
			set { SetValue(value); }
		}

		DataFilter<DataType>[] dataFilters;
		DataFilter<DataType>[] DataFilters
		{
			get {
				if (dataFilters == null)
					dataFilters = GetComponents<DataFilter<DataType>>();
				return dataFilters;
			}
		}

		bool dataLoaded;
		void LoadIfNeeded()
		{
			if (dataLoaded) return;

			var persistence = DataPersistence;
			if (persistence != null)
			{
				_value = persistence.LoadData(_value);
			}

			dataLoaded = true;
		}

		void SaveIfNeeded()
		{
			var persistence = DataPersistence;
			if (persistence != null)
			{
				persistence.SaveData(_value);
			}
		}

		bool dataPersistanceInitiated;
		DataSourcePersistent<DataType> dataPersistence;
		DataSourcePersistent<DataType> DataPersistence
		{
			get {
				// The lookup runs once and a null result is cached too, so a persistence component
				// added afterwards is ignored.
				if (!dataPersistanceInitiated)
				{
					dataPersistence = GetComponent<DataSourcePersistent<DataType>>();
					dataPersistanceInitiated = true;
				}
				return dataPersistence;
			}
		}
		
		protected DataSource()
		{
		}

		DataType FilterValue(DataType val)
		{
			if (DataFilters != null)
			{
				for (int i = 0, l = DataFilters.Length; i < l; i++)
				{
					val = DataFilters[i].FilterValue(val);
				}
			}
			return val;
		}
		
		bool reportingChange;
		/// <summary>
		/// The incoming value is filtered before storing and compared with the previous raw value.
		/// Only a real change notifies listeners and then saves.
		/// </summary>
		public void SetValue(DataType val)
		{
			LoadIfNeeded();
			var oldVal = _value;
			_value = FilterValue(val);
			
			if (!oldVal.Equals(_value))
			{
				ReportChange();
				SaveIfNeeded();
			}
		}
		
		public void Subscribe(CallbackHandler action, bool callImmediately = true)
		{
			OnChangeDynamic += action;
			if (callImmediately)
				action();
		}
		
		public void Unsubscribe(CallbackHandler action)
		{
			OnChangeDynamic -= action;
		}
		
		protected virtual void _OnChange()
		{
		}
		
		/// <summary>
		/// The flag blocks nested reports: a handler that sets Value again still stores the new
		/// value, but raises no further notifications until this report finishes.
		/// </summary>
		protected void ReportChange(bool allowDynamic = true)
		{
			if (reportingChange)
				return;
			reportingChange = true;

			if (allowDynamic && OnChangeDynamic != null)
				OnChangeDynamic();

			if (OnChange != null)
				OnChange.Invoke();

			_OnChange();

			reportingChange = false;
		}

		public virtual void Start()
		{
			// Announces the initial value to the UnityEvent and _OnChange only; delegate
			// subscribers get their first call from Subscribe instead.
			ReportChange(false);
		}

		public virtual void OnDestroy()
		{
			// Loading first means a source that was never read saves the stored value back, rather
			// than overwriting it with the serialized default in _value.
			LoadIfNeeded();
			SaveIfNeeded();
		}
	}
}

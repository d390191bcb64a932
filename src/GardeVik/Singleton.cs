/*
 * Provides one lazily found or created instance per component type, configured by
 * SingletonAttribute flags on the type. The first read of Instance searches the scene, keeps the
 * first match and destroys the GameObjects of any others. With AutoGenerate and no match, it
 * creates a GameObject named from the attribute. Persistent instances are moved under a shared
 * DontDestroyOnLoad container.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace GardeVik
{
	[Flags]
	public enum SingletonFlags { Default = 0, Persistent = 1, AutoGenerate = 2, AvailableInEditMode = 4 }

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class SingletonAttribute : Attribute
    {
        public readonly string Name;
		public readonly SingletonFlags Flags;
        
        public SingletonAttribute(string name, SingletonFlags flags)
        {
            Name = name;
            Flags = flags;
        }

		public SingletonAttribute(string name)
		{
			Name = name;
			Flags = SingletonFlags.Default;
		}
    }

	/// <summary>
	/// Base class for making Unity MonoBehaviours of type Singleton.
	/// This will make sure that only one instance of that component is ever present in the scene.
	/// 
	/// By default, the Singleton GameObject is named "Singleton".
	/// If it needs to persist between level loads or be present in edit mode, use the SingletonAttribute.
	/// </summary>
	/// <typeparam name="T">Any type derived from UnityEngine.MonoBehaviour</typeparam>
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected Singleton()
		{
		}
		
		/// <summary>
		/// Static fields of a generic class are separate for each T, so each singleton type has its
		/// own instance and flag.
		/// </summary>
		private static T _instance = null;
		private static bool _instantiated = false;
		public static bool HasExistingInstance { get { return Instance != null; } }
		public static T Instance
		{
			get
			{
				if (_instantiated)
					return _instance;

				Type type = typeof(T);

				SingletonAttribute attrib = Attribute.GetCustomAttribute(type, typeof(SingletonAttribute)) as SingletonAttribute;
				string name = attrib != null ? attrib.Name : "Singleton";
				SingletonFlags flags = attrib != null ? attrib.Flags : SingletonFlags.Default;
				// Persistence applies only in play mode.
				bool persistent     = (flags & SingletonFlags.Persistent) != 0 && Application.isPlaying;
				bool create			= (flags & SingletonFlags.AutoGenerate) != 0;
				bool editModeExists = (flags & SingletonFlags.AvailableInEditMode) != 0;

				T[] foundInstances = FindObjectsOfType<T>();
				if (foundInstances.Length > 0)
				{
					Instance = foundInstances[0];
					if (foundInstances.Length > 1)
					{
						Debug.LogWarning("There is more than one instance of Singleton of type \"" + type + "\". Keeping the first. Destroying the others.");
						for (int i = 1; i < foundInstances.Length; i++)
							DestroyImmediate(foundInstances[i].gameObject);
					}

					// Destroying the duplicates can run their OnDestroy, which clears this shared
					// flag, so it is set again after the loop.
					_instantiated = true;

					if (persistent)
						MakePersistent(_instance.gameObject);

					return _instance;
				}

				if (create)
				{
					GameObject obj = new GameObject(name);
					Instance = obj.AddComponent<T>();
					_instantiated = true;

					if (persistent)
						MakePersistent(obj);

					return _instance;
				}

				if (persistent && _instance != null)
					MakePersistent(_instance.gameObject);

				return _instance;
			}
			private set
			{
				_instance = value;
				_instantiated = value != null;
			}
		}

		protected virtual void OnDestroy()
		{
			// Clearing the flag makes the next Instance read search the scene again instead of
			// returning a destroyed object.
			_instantiated = false;
		}

		private static Transform GetPersistentParent()
		{
			string persistentContainerName = "[Persistent]";
			GameObject persistentContainerGameObject = GameObject.Find(persistentContainerName);
			if (persistentContainerGameObject == null)
			{
				persistentContainerGameObject = new GameObject(persistentContainerName);
				DontDestroyOnLoad(persistentContainerGameObject);
			}
			else
			{
				// A container found by name is moved to the scene root; DontDestroyOnLoad is
				// called only when this method creates the container.
				persistentContainerGameObject.transform.SetParent(null, false);
			}

			return persistentContainerGameObject.transform;
		}

		private static void MakePersistent(GameObject go)
		{
			// worldPositionStays false keeps the object's local transform values rather than its
			// world pose.
			go.transform.SetParent(GetPersistentParent(), false);
		}
	}
}

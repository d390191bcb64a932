/*
 * Filter asset whose InvokeFilter fits PrefabEntryFilter; by default it accepts every entry.
 */
using UnityEngine;

namespace GardeVik
{
	public class PrefabCollectionFilterBase<T> : ScriptableObject where T : Object
	{
		public virtual bool InvokeFilter(ObjectEntry<T> entry)
		{
			return true;
		}
	}
}

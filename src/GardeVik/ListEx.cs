/*
 * Removes an element in constant time by moving the last element into the gap, so order changes;
 * e.g. [a,b,c,d] at 1 gives [a,d,c].
 */
using System.Collections.Generic;

namespace GardeVik
{
	public static class ListEx
	{
		public static void RemoveAtFast<T>(this List<T> self, int index)
		{
			int last = self.Count - 1;

			if ( index > last || index < 0 )
			{
				return;
			}

			T front = self[last];
			self[index] = front;
			self.RemoveAt( last );
		}
	}
}

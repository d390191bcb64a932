/*
 * Builds bare RectTransform objects: a root of a given size, and children that stretch over an
 * anchor span of their parent.
 */
using UnityEngine;

namespace Tests
{
	/// <summary>Builds UI objects as a scene lays them out.</summary>
	static class Ui
	{
		public static RectTransform Root(string name, float width, float height)
		{
			var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
			rt.sizeDelta = new Vector2(width, height);
			return rt;
		}

		/// <summary>A child spanning its anchors in the parent.</summary>
		public static RectTransform Child(string name, Transform parent, float xMin, float yMin, float xMax, float yMax)
		{
			var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
			rt.SetParent(parent, false);
			rt.anchorMin = new Vector2(xMin, yMin);
			rt.anchorMax = new Vector2(xMax, yMax);
			// A zero sizeDelta makes the child exactly its anchor span: anchors 0,0 to 0.5,1 in a
			// 200 by 100 root give a 100 by 100 child.
			rt.sizeDelta = Vector2.zero;
			return rt;
		}

		public static T Add<T>(Component on, string tag = "Untagged") where T : Component
		{
			on.gameObject.tag = tag;
			return on.gameObject.AddComponent<T>();
		}
	}
}

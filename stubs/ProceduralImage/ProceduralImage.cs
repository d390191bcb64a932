// Stand-in for the ProceduralImage UI package: an Image with a border width, a falloff and a
// modifier component that shapes its corners. Nothing is drawn.


namespace UnityEngine.UI.ProceduralImage
{
	public class ProceduralImage : Image
	{
		public float BorderWidth;
		public float FalloffDistance = 1;

		/// <summary>Setting it puts that modifier on the object, in place of another one.</summary>
		public System.Type ModifierType
		{
			get { var m = GetComponent<ProceduralImageModifier>(); return m != null ? m.GetType() : null; }
			set
			{
				var m = GetComponent<ProceduralImageModifier>();
				if (m != null && m.GetType() == value) return;
				if (m != null) Object.DestroyImmediate(m);
				gameObject.AddComponent(value);
			}
		}
	}

	public abstract class ProceduralImageModifier : MonoBehaviour { }

	public class FreeModifier : ProceduralImageModifier
	{
		public Vector4 Radius;
	}

	public class UniformModifier : ProceduralImageModifier
	{
		public float Radius;
	}

	public class OnlyOneEdgeModifier : ProceduralImageModifier
	{
		public float Radius;
	}
}

/*
 * A wave profile for one cycle, from a shifted sine or the custom Curve. Evaluate builds a
 * 2000-entry lookup table from RawEvaluate on first use and reads it with the input wrapped.
 */
using UnityEngine;

[CreateAssetMenu]
public class WaveShape : ScriptableObject
{
	public enum Shapes
	{
		Custom,
		Sine,
	}
	public Shapes Shape;
	public int MinimumStage;
	[Range(0, 1)]
	public float SmoothAmount;

	public AnimationCurve Curve = AnimationCurve.Linear(0, 0, 1, 1);
	private float RawEvaluate(float time)
	{
		switch (Shape)
		{
			// The quarter-cycle shift puts the minimum 0 at time 0 and the peak 1 at time 0.5.
			case Shapes.Sine: return (Mathf.Sin((time - .25f) * Mathf.PI * 2f) * .5f + .5f);
		}

		return Curve.Evaluate(time);
	}

	#region Evaluation / Caching
	private const int CachedResolution = 2000;
	private float fCachedResolution = 1f;
	private float[] CachedCurve;
	public float Evaluate(float time)
	{
		// The table is built only once, so later changes to Shape or Curve are not seen while
		// CachedCurve stays filled.
		if (CachedCurve == null || CachedCurve.Length != CachedResolution)
		{
			CachedCurve = new float[CachedResolution];
			fCachedResolution = CachedResolution;
			for (int i = 0; i < CachedResolution; i++)
			{
				float pointInCache = i / fCachedResolution;
				CachedCurve[i] = RawEvaluate(pointInCache);
			}
		}

		// Time 1.25 wraps to 0.25 and reads entry 500. The modulo keeps a product that rounds up
		// to 2000 inside the array.
		int normalizedIndex = (int)(Mathf.Repeat(time, 1) * fCachedResolution) % CachedResolution;
		return CachedCurve[normalizedIndex];
	}
	#endregion
}

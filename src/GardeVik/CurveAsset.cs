/*
 * Keeps an easing curve as a shareable asset; the Evaluate extension also accepts a null reference
 * and then returns progress unchanged.
 */
using UnityEngine;

namespace GardeVik
{
    [CreateAssetMenu]
    public class CurveAsset : ScriptableObject
    {
		public AnimationCurve Curve = AnimationCurve.EaseInOut( 0, 0, 1, 1 );
	}

	public static class CurveAssetExtensions
	{
		public static float Evaluate( this CurveAsset self, float progress )
		{
			if ( self != null )
			{
				return self.Curve.Evaluate( progress );
			}
			else
			{
				return progress;
			}
		}
	}
}

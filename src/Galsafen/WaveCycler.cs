/*
 * Each frame, advances the sibling WaveGenerator's Phase by PhaseSpeed cycles per second and wraps
 * it into the 0 to 1 range. A negative speed scrolls the wave the other way.
 */
using UnityEngine;

namespace Galsafen
{
	[RequireComponent(typeof(WaveGenerator))]
	public class WaveCycler : MonoBehaviour
	{
		[Range(-10, 10)]
		public float PhaseSpeed = 1f;

		private WaveGenerator waveGenerator;
		private WaveGenerator WaveGenerator
		{
			get
			{
				if (waveGenerator == null)
				{
					waveGenerator = GetComponent<WaveGenerator>();
				}
				return waveGenerator;
			}
		}

		void Update()
		{
			WaveGenerator.Phase = Mathf.Repeat(WaveGenerator.Phase + PhaseSpeed * Time.deltaTime, 1);
		}
	}
}

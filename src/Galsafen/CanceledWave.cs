/*
 * Averages child waveforms with alternating signs, so equal pairs cancel.
 */
using UnityEngine;

namespace Galsafen
{
    public class CanceledWave : Waveform
    {
        public Waveform[] Waveforms;

        public override float SampleWave(float progress)
        {
            bool invert = false;
            float total = 0;

            if(Waveforms.Length > 0)
            {
                float countRecip = 1f / Waveforms.Length;

                foreach(Waveform waveform in Waveforms)
                {
                    // The first child is added, the second subtracted, and so on; samples 0.8 and
                    // 0.2 give (0.8 - 0.2) / 2 = 0.3.
                    total += (waveform.SampleWave(progress) * ((invert = !invert) ? 1 : -1) * countRecip);
                }
            }

            return total;
        }
    }
}

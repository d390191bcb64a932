/*
 * Composite waveform that averages several child waveforms into one. Point samples sum each
 * child's value scaled by one over the child count, while buffered sampling fills a reused scratch
 * buffer per child and accumulates it into the output before scaling. Any dirty child marks the
 * composite dirty, the difference from another composite with the same child count is the worst
 * child difference, and drags reach the children unless a fade-out or game transition is under
 * way.
 */
using UnityEngine;

namespace Galsafen
{
    public class AdditiveWave : Waveform
    {
        public Waveform[] Waveforms;

        /// <summary>
        /// Scratch buffer kept between calls and obtained through GetBuffer with the output length.
        /// </summary>
        private float[] tempBuffer;

        /// <summary>
        /// True while a fade-out is pending or the game manager is transitioning; drags are ended
        /// during that time.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _FadeOutT != null || GalsafenGameManager.Instance.IsTransitioning;
            }
        }

        public override void CheckNeedsRefresh()
        {
            foreach (Waveform waveform in Waveforms)
            {
                // The first dirty child is enough to dirty the composite; only a hidden child has
                // its flag cleared, and the base check runs only when no child is dirty.
                if (waveform.IsOrWasDirty) {
                    if (waveform.StyleType == StageStyle.LineTypes.Hidden) {
                        waveform.ClearDirty();
                    }
                    SetWaveDirty();
                    return;
                }
            }
            base.CheckNeedsRefresh();
        }

        public override float Difference(Waveform other, bool scaled)
        {
            AdditiveWave otherAdditive = other as AdditiveWave;

            if(otherAdditive != null)
            {
                // Pairwise comparison needs matching child counts, otherwise the base comparison
                // is used.
                if (Waveforms.Length != otherAdditive.Waveforms.Length) return base.Difference(other, scaled);

                float maxVal = 0;
                // The result is the largest child difference, so children differing by 0.1, 0.4
                // and 0.2 give 0.4.
                for(int i = Waveforms.Length - 1; i >= 0; i--)
                {
                    maxVal = Mathf.Max(maxVal, Waveforms[i].Difference(otherAdditive.Waveforms[i], scaled));
                }
                return maxVal;
            }
            else
            {
                return base.Difference(other, scaled);
            }
        }

        public override void MultisampleWave(float startProgress, float endProgress, float[] buffer)
        {
            int count = Waveforms.Length;
            int bufferLen = buffer.Length;

            if(count > 0)
            {
                tempBuffer = GetBuffer(tempBuffer, bufferLen);

                bool first = true;
                foreach (Waveform waveform in Waveforms)
                {
                    waveform.MultisampleWave(startProgress, endProgress, tempBuffer);

                    if (first) {
                        // The first child overwrites the output so earlier contents are not summed
                        // in.
                        CopyBuffer(buffer, tempBuffer);
                        first = false;
                    }
                    else {
                        AddBuffer(buffer, tempBuffer);
                    }
                }

                // Dividing by the count turns the sum into a mean; two children at 0.6 and 0.2
                // give 0.4.
                float countRecip = 1f / count;
                ScaleBuffer(buffer, countRecip);
            }
            else {
                // With no children the output is a flat zero wave.
                ZeroBuffer(buffer);
            }
        }

        public override float SampleWave(float progress)
        {
            float total = 0;

            if(Waveforms.Length > 0)
            {
                float countRecip = 1f / Waveforms.Length;

                foreach(Waveform waveform in Waveforms)
                {
                    total += (waveform.SampleWave(progress) * countRecip);
                }
            }

            return total;
        }

        public override void OnDrag(Vector2 deltaScreen)
        {
            if(IsBusy) {
                EndDrag();
            }
            else {
                foreach (Waveform waveform in Waveforms)
                {
                    waveform.OnDrag(deltaScreen);
                }
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();

            // Completely reset style
            Style = null;

            SetWaveDirty();
        }
    }
}

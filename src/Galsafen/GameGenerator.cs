/*
 * Builds numbered stage objects under this object from prefabs, picking each stage's prefab, color
 * palette and wave count from its index. GenerateStages first destroys existing child stages in
 * the requested number range, instantiates replacements through GenerateStage, which seeds each
 * generator with the stage number, and then reorders all child stages by StageIndex. Wave counts
 * rise in tiers as stage numbers grow, and stages past the last tier are not built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Galsafen
{
    public class GameGenerator : MonoBehaviour
    {
        public GameObject[] StageGeneratorPrefabs;
        public ColorPalette[] ColorPalettes;
        public WaveShapeCollection WaveShapes;
        public string FirstStageName = "Squelch";
        public string StageNameTemplate = "Stage {0}";

        public int SingleWaveStages = 1;
        public int DoubleWaveStages = 10;
        public int TrippleWaveStages = 20;
        public int QuadrupleWaveStages = 40;

        public bool SwitchColorsOnStyleChange = true;
        [Range(1, 10)]
        public int SwitchColorsFrequency = 3;

        private GameObject GetRandomStagePrefab()
        {
            // The integer Random.Range excludes its upper bound, so every prefab has an equal
            // chance.
            return StageGeneratorPrefabs[UnityEngine.Random.Range(0, StageGeneratorPrefabs.Length)];
        }

        private void ClearStages(int stageStart, int stageEnd)
        {
            List<Stage> oldStages = new List<Stage>();
            // Passing true includes inactive stages; both range bounds are inclusive.
            Stage[] oldStageArray = GetComponentsInChildren<Stage>(true);
            foreach (Stage stage in oldStageArray)
            {
                if (stage.StageIndex >= stageStart && stage.StageIndex <= stageEnd)
                {
                    oldStages.Add(stage);
                }
            }

            foreach (Stage stage in oldStages)
            {
                // DestroyImmediate removes the stages at once, so the sort that follows generation
                // does not find them among the children.
                DestroyImmediate(stage.gameObject);
            }
        }

        private void SortStages()
        {
            Stage[] stages = GetComponentsInChildren<Stage>(true);
            Array.Sort(stages, (a, b) =>
            {
                return a.StageIndex.CompareTo(b.StageIndex);
            });

            foreach (Stage stage in stages)
            {
                // Detaching and reattaching each stage in sorted order makes it the last sibling,
                // so sibling order ends up matching StageIndex; false keeps local transform
                // values.
                stage.transform.SetParent(null, false);
                stage.transform.SetParent(transform, false);
            }
        }

        /// <summary>
        /// Tiers are used up in turn: with defaults 1, 10, 20 and 40, index 0 gives 1 wave, 1 to 10
        /// give 2, 11 to 30 give 3, 31 to 70 give 4 and 71 onward give 0.
        /// </summary>
        public int StageWaveformCount(int stageIndex)
        {
            if (stageIndex < SingleWaveStages) return 1;
            stageIndex -= SingleWaveStages;

            if (stageIndex < DoubleWaveStages) return 2;
            stageIndex -= DoubleWaveStages;

            if (stageIndex < TrippleWaveStages) return 3;
            stageIndex -= TrippleWaveStages;

            if (stageIndex < QuadrupleWaveStages) return 4;
            stageIndex -= QuadrupleWaveStages;

            // The level overflew, yikes.
            return 0;
        }

        public GameObject StagePrefab(int index)
        {
            // The prefab changes every five indices, offset by one: indices 0 to 3 use prefab 0, 4
            // to 8 prefab 1, wrapping by the array length.
            return StageGeneratorPrefabs[((index + 1) / 5) % StageGeneratorPrefabs.Length];
        }

        public ColorPalette StageColorPalette(int index)
        {
            if (SwitchColorsOnStyleChange)
            {
                // Uses the same five-index grouping as StagePrefab, so the palette changes at the
                // same indices as the prefab.
                return ColorPalettes[((index + 1) / 5) % ColorPalettes.Length];
            }
            else
            {
                // Otherwise the palette changes every SwitchColorsFrequency indices; with 3,
                // indices 0 to 2 share one.
                return ColorPalettes[(index / SwitchColorsFrequency) % ColorPalettes.Length];
            }
        }

        public void GenerateStages(int stageStart, int stageEnd)
        {
            ClearStages(stageStart, stageEnd);

            for (int i = stageStart - 1; i < stageEnd; ++i)
            {
                // Style, palette and wave count come from index i, and the stage is numbered i + 1,
                // so the numbers stageStart to stageEnd are built.
                GenerateStageIfInRange(stageStart, stageEnd, i + 1, StagePrefab(i), StageColorPalette(i), StageWaveformCount(i));
            }

            SortStages();
        }

        private void GenerateStageIfInRange(int stageStart, int stageEnd, int stageIndex, GameObject prefab, ColorPalette colorPalette, int waveCount = 1)
        {
            // Inclusive on both ends, matching the range ClearStages destroys.
            if (stageIndex >= stageStart && stageIndex <= stageEnd)
            {
                GenerateStage(stageIndex, prefab, colorPalette, waveCount);
            }
        }

        public Stage GenerateStage(int stageIndex, GameObject prefab, ColorPalette colorPalette, int waveCount = 1)
        {
            // A wave count below 1, as returned past the last tier, builds nothing.
            if (waveCount < 1) return null;

            GameObject stageObj = Instantiate(prefab);
            stageObj.transform.SetParent(transform, false);

            Stage stage = stageObj.GetComponent<Stage>();

            if (stage != null)
            {
                // StageIndex receives the one-based stage number given by GenerateStages.
                stage.StageIndex = stageIndex;
                stage.ColorPalette = colorPalette;
            }

            StageGenerator generator = stageObj.GetComponent<StageGenerator>();

            if (generator != null)
            {
                // The template fills in the stage number, so "Stage {0}" with 7 gives "Stage 7";
                // stage 1 takes FirstStageName when it is set.
                stage.name = string.Format(StageNameTemplate, stageIndex);
                if (stageIndex == 1 && !string.IsNullOrEmpty(FirstStageName))
                {
                    stage.name = FirstStageName;
                }
                // The generator gets its seed and wave count before GenerateStage is called on it.
                generator.Seed = stageIndex;
                generator.GeneratedWaveCount = waveCount;
                generator.GenerateStage();

                return stage;
            }

            // Null is returned when the prefab has no StageGenerator, though the instance stays
            // under this object.
            return null;
        }
    }
}

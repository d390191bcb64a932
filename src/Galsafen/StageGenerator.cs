/*
 * Builds a stage's wave hierarchy under this object from a seed: it removes old children, picks
 * wave shapes allowed for the stage, and creates one "Wave n" object per shape holding an inactive
 * correct-state generator plus either an editable input wave or, for hidden waves, the animated
 * correct state itself. Two additive waves under "Result Waves" sum those sets, the output from
 * the player's waves and the solution from the correct states, and are handed to the Stage as its
 * current and correct answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Galsafen
{
	
	[RequireComponent(typeof(Stage))]
	public class StageGenerator : MonoBehaviour
	{
		private StageStyle PuzzleStyle { get { return Stage.Style; } }
		
		[Range(0,100000)] public int Seed;
		public WaveShape[] Waveforms;
		
		public int WaveformCount { get { return Waveforms.Length; } }
		
		Stage stage;
		private Stage Stage {
			get {
				if( stage==null )
					stage = GetComponent<Stage>();
				return stage;
			}
		}
		
		
		private void DestroyStage()
		{
			var children = new List<Transform>();
			// The array includes this transform itself, which is skipped so only descendants are
			// removed.
			foreach( var t in GetComponentsInChildren<Transform>(true) )
			{
				if( t==transform ) continue;
				children.Add(t);
			}
			foreach( var child in children )
			{
				// Destroying a parent also destroys its children, so later entries may already be
				// gone and are skipped.
				if( child!=null )
					DestroyImmediate(child.gameObject);
			}
		}
		
		
		[Header("Generate")]
		[Range(1,4)] public int GeneratedWaveCount = 1;
		
		
		// Returns 'count' numbers evenly distributed between minValue and maxValue with extra space between each value.
		// The 'padding' parameter defines the amount of space added to each value and can include values that fall outside the range.
		private float[] GetNicelySpacedRandomFloats( float minValue, float maxValue, float padding, int count, bool randomizeOrder = false )
		{
			if( count<1 )
				return new float[0];
			
			float[] results = new float[count];
			
			float range = maxValue-minValue;
			float space = range / count;
			// Each value can drift randomly by up to space−padding within its slot, so neighbours
			// stay at least padding apart whenever padding is below space.
			float actualPadding = Mathf.Max(0, space-padding);
			
			var ordered = new List<float>();
			// One shared offset in [0, padding) shifts every slot; when padding exceeds space this
			// can push values past maxValue.
			float offset = UnityEngine.Random.value*padding;
			for( int i = 0; i<count; i++ )
			{
				float valueCenter = minValue + offset + (i*space);
				ordered.Add(valueCenter);
			}
			
			for( int i = 0; i<count; i++ )
			{
				// Without randomizeOrder the values come out in ascending slot order; with it they
				// are drawn from the remaining slots at random.
				int index = randomizeOrder ? UnityEngine.Random.Range(0, ordered.Count) : 0;
				results[i] = ordered[index] + actualPadding*UnityEngine.Random.value;
				ordered.RemoveAt(index);
			}
			
			return results;
		}
		
		public void GenerateStage()
		{
			DestroyStage();
			
			var generator = GetComponentInParent<GameGenerator>();
			if( generator==null )
				return;
			
			// Fill Waveforms
			UnityEngine.Random.seed = Seed;
			Waveforms = new WaveShape[GeneratedWaveCount];
			var allowed = generator.WaveShapes.AllowedForStage(Stage.StageIndex);
			for( int i = 0; i<GeneratedWaveCount; i++ )
			{
				Waveforms[i] = allowed[ UnityEngine.Random.Range(0,allowed.Length) ];
			}
			
			var resultGo = new GameObject( "Result Waves", typeof(RectTransform) );
			resultGo.tag = "Result";
			ConfigureRectTransform( resultGo );
			
			var solutionGo = new GameObject( "Solution Wave", typeof(RectTransform) );
			solutionGo.transform.SetParent( resultGo.transform, false );
			// Move solution wave forward so it displays solid over filled Answer wave
			solutionGo.transform.position += Vector3.forward;
			var solutionWave = solutionGo.AddComponent<AdditiveWave>();
			solutionWave.StyleType = StageStyle.LineTypes.Answer;
			
			var outputGo = new GameObject( "Output Wave", typeof(RectTransform) );
			outputGo.transform.SetParent( resultGo.transform, false );
			var outputWave = outputGo.AddComponent<AdditiveWave>();
			outputWave.StyleType = StageStyle.LineTypes.Output;
			
			var waveforms = new List<Waveform>();
			var solutionWaves = new List<Waveform>();
			
			// Frequencies are spread across 1–13; e.g. 3 waves with difference 2 get slots of 4
			// starting in [1,3), each shifted by up to 2, so values stay at least 2 apart.
			float[] randomFrequencies = GetNicelySpacedRandomFloats(1, 13, GardeVik.Singleton<GalsafenGameManager>.Instance.MinimumFrequencyDifference, WaveformCount, true);
			
			for( int i = 0; i<WaveformCount; i++ )
			{
				// With hidden waves allowed, every wave from index HiddenWaveMinCount−1 onward is
				// hidden, e.g. a count of 2 hides all but wave 0.
				bool hidden = GardeVik.Singleton<GalsafenGameManager>.Instance.AllowHiddenWaves && !(i<GardeVik.Singleton<GalsafenGameManager>.Instance.HiddenWaveMinCount-1);
				float frequency = randomFrequencies[i];
				float phase = UnityEngine.Random.Range( 0.3f, 0.7f );
				
				var waveformGo = new GameObject( string.Format("Wave {0}", i), typeof(RectTransform) );
				waveformGo.transform.SetParent( transform, false );
				waveformGo.tag = hidden ? "Invisible" : "Input";
				
				var waveShape = Waveforms[i];
				
				var solutionWaveGo = new GameObject( "Solution Wave", typeof(RectTransform) );
				solutionWaveGo.SetActive(false);
				solutionWaveGo.transform.SetParent( waveformGo.transform, false );
				ConfigureRectTransform( solutionWaveGo );
				// Each wave's correct state is created inactive; its phase is random between 0.3
				// and 0.7 while the input starts at 0.
				var correctState = solutionWaveGo.AddComponent<WaveGenerator>();
				correctState.StyleType = StageStyle.LineTypes.Hidden;
				correctState.WaveShape = waveShape;
				correctState.Frequency = frequency;
				correctState.Phase = phase;
				
				solutionWaves.Add(correctState);
				
				if( !hidden )
				{
					var inputGo = new GameObject( "Input Wave", typeof(RectTransform) );
					inputGo.transform.SetParent( waveformGo.transform, false );
					ConfigureRectTransform( inputGo );
					WaveGenerator inputWave = inputGo.AddComponent<WaveGenerator>();
					
					inputWave.CorrectState = correctState;
					inputWave.StyleType = StageStyle.LineTypes.Input;
					inputWave.Editable = true;
					inputWave.WaveShape = waveShape;
					inputWave.Frequency = frequency;
					inputWave.Phase = 0;
					
					waveforms.Add(inputWave);
				}
				else
				{
					// A hidden wave's correct state becomes visible and animated, contributes to
					// the output directly, and has its frequency overwritten to 1.
					correctState.Animate = true;
					correctState.Frequency = 1;
					
					solutionWaveGo.SetActive(true);
					
					waveforms.Add(correctState);
				}
			}
			
			// Result Waves is parented only after all wave objects exist, so it comes after them
			// among this object's children.
			resultGo.transform.SetParent( transform, false );
			ConfigureRectTransform( solutionGo );
			ConfigureRectTransform( outputGo );
			
			outputWave.Waveforms = waveforms.ToArray();
			solutionWave.Waveforms = solutionWaves.ToArray();
			
			Stage.CurrentAnswer = outputWave;
			Stage.CorrectAnswer = solutionWave;
		}
		
		private void ConfigureRectTransform( GameObject go )
		{
			ConfigureRectTransform( go.GetComponent<RectTransform>() );
		}
		
		/// <summary>
		/// Stretches the rect to fill its parent exactly with no margins.
		/// </summary>
		private void ConfigureRectTransform( RectTransform t )
		{
			t.anchorMin = Vector2.zero;
			t.anchorMax = Vector2.one;
			t.offsetMin = Vector2.zero;
			t.offsetMax = Vector2.zero;
		}
	}
}

/*
 * Unlocks an achievement once a stage at or beyond StageIndex completes, listening to the game
 * manager's stage-complete event.
 */
using System;
using GardeVik.Platform;
using UnityEngine;
using UnityEngine.Events;


namespace Galsafen
{
	public class StageCompleteAchievement : MonoBehaviour
	{
		public AchievementAsset Achievement;
		
		[Range(1,99)]
		public int StageIndex = 1;
		
		void Start()
		{
			GardeVik.Singleton<GalsafenGameManager>.Instance.OnStageComplete.AddListener( OnStageComplete );
		}
		
		void OnStageComplete()
		{
			if( GardeVik.Singleton<GalsafenGameManager>.Instance.CurrentStageIndex >= StageIndex )
				Achievement.Unlock();
		}
	}
}

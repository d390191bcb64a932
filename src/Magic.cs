/*
 * Spawns a child ring every CircleInterval seconds while enabled, each a radial-filled procedural
 * image with random color, border, fill origin and direction. Each ring's transition draws it in,
 * grows it from the center toward a 10% inset, fades it out and destroys it when complete. Ring
 * lifetimes become more random over ChaosRampTime after enabling, and disabling stops spawning and
 * destroys the rings still alive.
 */
using System;
using System.Collections.Generic;
using GardeVik;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;


public class Magic : MonoBehaviour
{
	float startTime;
	
	public AnimationCurve Curve = AnimationCurve.EaseInOut(0,0,1,1);
	[Range(0.1f,1)] public float CircleInterval = 0.5f;
	[Range(0.1f,10)] public float CircleDuration = 2;
	[Range(0.1f,10)] public float CircleDurationRange = 2;
	[Range(0,1)] public float CircleDrawTimeRatio = 0.5f;
	[Range(0.1f,25)] public float BorderWidth = 5;
	[Range(0,25)] public float BorderWidthRange = 5;
	[Range(0,1)] public float FalloffDistance = 0.5f;
	[Range(0,100)] public float CornerRadiusOffset = 20;
	[Range(0,1)] public float ColorSaturation = 0.5f;
	[Range(0,1)] public float ColorLuminance = 0.5f;
	
	List<ProceduralImage> circles = new List<ProceduralImage>();
	
	[Range(0.01f,20)] public float ChaosRampTime = 10;
	
	void OnEnable()
	{
		startTime = Time.timeSinceLevelLoad;
		
		InvokeRepeating( "NewCircle", CircleInterval, CircleInterval );
	}
	
	void NewCircle()
	{
		var c = new GameObject( "Circle", typeof(RectTransform) );
		RectTransform circleT = c.GetComponent<RectTransform>();
		circleT.SetParent( transform, false );
		
		var circle = c.AddComponent<ProceduralImage>();
		circle.ModifierType = typeof(FreeModifier);
		
		circle.fillMethod = Image.FillMethod.Radial360;
		circle.type = Image.Type.Filled;
		
		FreeModifier modifier = c.GetComponent<FreeModifier>();
		
		circle.fillOrigin = UnityEngine.Random.Range(0,4);
		circle.fillClockwise = UnityEngine.Random.Range(0,2)==0;
		circle.BorderWidth = BorderWidth + UnityEngine.Random.value*BorderWidthRange;
		circle.FalloffDistance = FalloffDistance;
		Color color = Color.HSVToRGB(UnityEngine.Random.value,ColorSaturation,ColorLuminance);
		
		circleT.offsetMin = Vector2.zero;
		circleT.offsetMax = Vector2.zero;
		circle.color = color;
		
		circles.Add(circle);
		
		// Chaos rises linearly from 0 at enable to 1 after ChaosRampTime seconds.
		float chaos = Mathf.Clamp01((Time.timeSinceLevelLoad-startTime)/ChaosRampTime);
		
		circle.BeginTransition( (t) => {
			
			float fillT = Curve.Evaluate(t.Progress);
			// The fill reaches full once the curve value reaches CircleDrawTimeRatio, e.g. halfway
			// with a linear-ish curve and ratio 0.5.
			circle.fillAmount = CircleDrawTimeRatio>0 ? fillT / CircleDrawTimeRatio : 1;
			
			float inset = 0.1f;
			circleT.anchorMin = Vector2.Lerp( new Vector2(0.5f,0.5f), new Vector2(inset,inset), t.Progress );
			circleT.anchorMax = Vector2.Lerp( new Vector2(0.5f,0.5f), new Vector2(1-inset,1-inset), t.Progress );
			
			// Stays opaque for the first half of the transition, then fades linearly to
			// transparent.
			color.a = Mathf.Clamp01((1-t.Progress)*2);
			circle.color = color;
			
			float r = circleT.rect.width/2 - CornerRadiusOffset;
			// Rounds only the first and third corners, by half the current width less the offset.
			modifier.Radius = new Vector4(r,0,r,0);
			
			circleT.anchoredPosition = Vector2.zero;
			
			if( t.IsComplete )
			{
				circles.Remove(circle);
				Destroy( circle.gameObject );
			}
			
		}, CircleDuration + CircleDurationRange - CircleDurationRange*UnityEngine.Random.value * chaos, UpdateModes.Update );
	}
	
	void OnDisable()
	{
		CancelInvoke();
		
		foreach( var circle in circles )
			Destroy( circle.gameObject );
		circles.Clear();
	}
}

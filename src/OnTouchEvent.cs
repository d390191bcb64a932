/*
 * Invokes OnTouch for each touch that begins this frame, ignoring the enable frame and the first
 * DeadTime seconds after enabling.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


public class OnTouchEvent : MonoBehaviour
{
	[Range(0,30)]
	public float DeadTime;
	public UnityEvent OnTouch;
	
	int enableFrame;
	float enableTime;
	
	void OnEnable()
	{
		enableFrame = Time.frameCount;
		enableTime = Time.timeSinceLevelLoad;
	}
	
	void Update()
	{
		// Skipping the enable frame stops a touch that enabled this object from triggering it too.
		if( Time.frameCount==enableFrame || Time.timeSinceLevelLoad-enableTime<DeadTime)
			return;
		
		for( int i = Input.touchCount-1; i>=0; i-- )
		{
			if( Input.GetTouch(i).phase!=TouchPhase.Began )
				continue;
			
			if( OnTouch!=null )
				OnTouch.Invoke();
		}
	}
}
